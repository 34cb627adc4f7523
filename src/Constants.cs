/*
 * Declares an attribute whose only input, a type, is accepted and dropped, and a class of string
 * keys that name the saved player settings and progress entries.
 */
#pragma warning disable 0414 // assigned but its value is never used
public sealed class MonoPInvokeCallbackAttribute : System.Attribute
{
    /// <summary>
    /// The type argument is not stored, so the attribute carries no data and only its presence on a
    /// member can matter.
    /// </summary>
    public MonoPInvokeCallbackAttribute(System.Type type) { }

}
#pragma warning restore 0414 // assigned but its value is never used

/// <summary>
/// Constants
/// </summary>
public class Constants
{
    // Save Data to /Library/Preferences
    public static string PrefKeyIsPremium = "PrefKeyIsPremium";
    /// <summary>
    /// Each key's value equals its field name, so the string written to storage matches the
    /// identifier used in code.
    /// </summary>
    public static string PrefKeyAllTimePlayCount = "PrefKeyAllTimePlayCount";
    public static string PrefKeyBestScore = "PrefKeyBestScore";
    public static string PrefKeyLastPlayDate = "PrefKeyLastPlayDate";
    /// <summary>
    /// The stored string must stay exactly as spelled here, because entries saved earlier are found
    /// only by this same text.
    /// </summary>
    public static string PrefKeySeletedPlayerId = "PrefKeySeletedPlayerId";
    public static string PrefKeyNumCoins = "PrefKeyNumCoins";
    public static string PrefKeyMusic = "PrefKeyMusic";
    public static string PrefKeyNotifications = "PrefKeyNotifications";
    public static string PrefKeyIsNotificationPermissionAsked = "PrefKeyIsNotificationPermissionAsked";
    public static string PrefKeyLastFreeGiftSpanIndex = "PrefKeyLastFreeGiftSpanIndex";
    public static string PrefKeyLastReceivedFreeGiftDate = "PrefKeyLastReceivedFreeGiftDate";
    public static string PrefKeyLastDailyRewardDaysInARow = "PrefKeyLastDailyRewardDaysInARow";
    public static string PrefKeyLastReceivedDailyRewardDate = "PrefKeyLastReceivedDailyRewardDate";
    public static string PrefKeyIsShownDailyRewardTimeLeft = "PrefKeyIsShownDailyRewardTimeLeft";
    public static string PrefKeyIsShownFreeGiftTimeLeft = "PrefKeyIsShownFreeGiftTimeLeft";
    public static string PrefKeyIsRatedGame = "PrefKeyIsRatedGame";
    public static string PrefKeyNumOpenStoreHouseAd = "PrefKeyNumOpenStoreHouseAd";
    public static string PrefKeyNumCloseHouseAd = "PrefKeyNumCloseHouseAd";

    // Tags
    public static string TagPlayer = "Player";
    public static string TagEnemy = "Enemy";
    public static string TagBullet = "Bullet";
    public static string TagMissile = "Missile";
    public static string TagPowerupBox = "PowerupBox";
    public static string TagPowerupItem = "PowerupItem";
    public static string TagCoin = "Coin";
    public static string TagShield = "Shield";
    public static string TagBoundary = "Boundary";
}
