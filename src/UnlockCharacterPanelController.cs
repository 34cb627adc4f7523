/*
 * Shows a newly unlocked character. It copies the model from the player prefab into a UI
 * container, sets its name, marks it "new" if it was not unlocked before, saves it as unlocked,
 * then plays fireworks. The buttons either select the character and start a new game, do the same
 * and share, or start a new game while keeping the current selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockCharacterPanelController : MonoBehaviour
{
    public Text characterName;
    public GameObject characterContainer;
    public GameObject newText;
    public GameObject closeButton;
    public GameObject shareButton;
    public GameObject selectButton;

    public int characterToUnlockIndex;
    /// <summary>
    /// characterId, characterNameString and characterDefaultUnlocked are filled only by
    /// GetCharacterModel, so Start must call it before reading them.
    /// </summary>
    string characterId;
    string characterNameString;
    bool characterDefaultUnlocked;


    // Use this for initialization
    void Start()
    {
        GameObject character = GetCharacterModel(characterToUnlockIndex);
        if (character != null)
        {
            // A fixed three-quarter pose, scaled and offset for display inside the UI container.
            character.transform.localRotation = Quaternion.Euler(20, -135, 20);
            character.transform.localScale = new Vector3(150, 150, 150);
            character.transform.localPosition = new Vector3(50, 0, -200);

            int layer = 5; // 5 is UI
            MiscUtil.SetLayer(character, layer, true);

            characterName.text = characterNameString;

            // The stored flag falls back to the prefab's default: a character that is not unlocked
            // by default and was never stored reads 0, so "new" is shown.
            bool unlock = PlayerPrefs.GetInt(characterId, characterDefaultUnlocked ? 1 : 0) == 1 ? true : false;
            if (unlock)
            {
                newText.SetActive(false);
            }
            else
            {
                newText.SetActive(true);
            }
            // Written after the check, so the "new" label reflects the state before this unlock.
            PlayerPrefs.SetInt(characterId, 1); // unlock character
            PlayerPrefs.Save();

            SoundManager.Instance.PlaySfx(SoundManager.Instance.unlockSound);
        }
        GameObject fireworks = Instantiate(UIManager.Instance.fireCrackerParticlePrefab, character.transform.position, Quaternion.identity);
        // Parenting through transform.parent keeps the world position the fireworks were spawned
        // at.
        fireworks.transform.parent = characterContainer.transform;
        SoundManager.Instance.PlaySfx(SoundManager.Instance.fireworksSound);
    }

    GameObject GetCharacterModel(int characterIndex)
    {
        GameObject characterModelCopy = null;


        int totalUnlockableCharacters = GameManager.Instance.playerPrefabs.Length;
        // An out-of-range index returns null and leaves the three fields unset.
        if (characterToUnlockIndex >= 0 && characterToUnlockIndex < totalUnlockableCharacters)
        {
            GameObject characterToUnlock = GameManager.Instance.playerPrefabs[characterIndex];
            // Only the child named Model is copied, not the whole player prefab.
            characterModelCopy = Instantiate(characterToUnlock.transform.Find("Model").gameObject);
            characterModelCopy.transform.SetParent(characterContainer.transform);

            characterNameString = characterToUnlock.GetComponent<Player>().playerName;
            characterId = characterToUnlock.GetComponent<Player>().playerId;
            characterDefaultUnlocked = characterToUnlock.GetComponent<Player>().defaultUnlocked;
        }
        return characterModelCopy;
    }

    public void OnButtonShare()
    {
        PlayerPrefs.SetString(Constants.PrefKeySeletedPlayerId, characterId);
        PlayerPrefs.Save();
        GameManager.Instance.NewGameAndShare();
        SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonClickSound);
    }

    public void OnButtonSelect()
    {
        PlayerPrefs.SetString(Constants.PrefKeySeletedPlayerId, characterId);
        PlayerPrefs.Save();
        GameManager.Instance.NewGame();
        SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonClickSound);
    }

    public void OnButtonClose()
    {
        // Starts a new game without changing the saved selection.
        GameManager.Instance.NewGame();
        SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonClickSound);
    }
}
