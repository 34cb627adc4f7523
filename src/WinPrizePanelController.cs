/*
 * Prize screen that spends coins to open a prize through named events. The open button checks the
 * balance and sends the player to the shop when short. Coins are deducted when TouchedPokeball
 * arrives, and OpenedPokeball clears the UI and requests a random unlock. Listeners are added on
 * enable and removed on disable.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinPrizePanelController : MonoBehaviour 
{
    public GameObject closeButton;
    public GameObject openPrizeButton;
    public GameObject pokeball;

    public Text numCoinsToWinPrizeText;
	

	// Use this for initialization
	void Start () 
    {

        numCoinsToWinPrizeText.text = string.Format("{0}", GameManager.Instance.numCoinsToWinPrize);
        
        UIManager.Instance.ShowCoinStat();
    }

    void OnEnable()
    {
        // Paired with OnDisable so that a disabled panel does not receive these events.
        EventManager.StartListening("TouchedPokeball", OnTouchedPokeball);
        EventManager.StartListening("OpenedPokeball", OnOpenedPokeball);
    }

    void OnDisable()
    {
        EventManager.StopListening("TouchedPokeball", OnTouchedPokeball);
        EventManager.StopListening("OpenedPokeball", OnOpenedPokeball);
    }

    void OnTouchedPokeball()
    {
        closeButton.SetActive(false);
        openPrizeButton.SetActive(false);

        UIManager.Instance.HideCoinStat();

        // The deduction happens here, not in OnButtonOpenPrize: 250 coins with a 100 cost leaves
        // 150.
        GameManager.Instance.numCoins -= GameManager.Instance.numCoinsToWinPrize;
        UIManager.Instance.UpdateCoinScore();

    }

    void OnOpenedPokeball()
    {
        UIManager.Instance.HideAll();
        EventManager.TriggerEvent("UnlockRandomCharacter");
    }

    public void OnButtonOpenPrize()
    {
        int numCoins = GameManager.Instance.numCoins;
        int numCoinsToWinPrize = GameManager.Instance.numCoinsToWinPrize;
        // An equal count is enough: 100 coins open a 100-coin prize.
        if (numCoins >= numCoinsToWinPrize)
        {
            EventManager.TriggerEvent("ClickedButtonOpenPokeball");
            SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonClickSound);
        }
        else
        {
            UIManager.Instance.ShowShop();
        }
    }


    public void OnButtonClose()
    {
        UIManager.Instance.CloseWinPrize();
        SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonClickSound);
    }
}
