/*
 * Drives the character picker: it creates one list item per GameManager player prefab and tracks
 * which item the horizontal scroll snap has settled on. It enables sharing only for an unlocked
 * character that is not the first one. Child order under scrollSnapContent matches playerPrefabs
 * order, and every index lookup depends on that. Awake builds the list before Start sets the
 * snap's starting page and subscribes to the purchase event, which OnDisable removes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PickCharacterPanelController : MonoBehaviour {

	public GameObject charactersScrollSnap;
	public Transform scrollSnapContent;
	public GameObject characterListItemPrefab;
	public GameObject shareButton;
	public GameObject winPrizeButton;

	private string currentSelectedItemId;

	void Awake () {
		PopulateList ();
	}

	void Start () {
		int selectedPlayerIndex = GameManager.Instance.GetSelectedPlayerIndex ();
		// This works because Awake has already created the children, so the selected index refers
		// to an existing page.
		charactersScrollSnap.GetComponent<UnityEngine.UI.Extensions.HorizontalScrollSnap>().StartingScreen = selectedPlayerIndex;

		if (GameManager.Instance.numCoins >= GameManager.Instance.numCoinsToWinPrize) {
			winPrizeButton.GetComponent<BlinkingButton>().StartBlinking ();
		}	

		GameManager.Instance.HideAdmobBannerAd ();
		GameManager.Instance.GetComponent<Purchaser> ().OnIAPPurchasedUnlockSuccessfully += OnPurchasedUnlockCharacter;
	}

	void OnDisable() {
		// The null check covers the GameManager singleton being gone, for example during shutdown,
		// when this panel is disabled.
		if (GameManager.Instance != null) {
			GameManager.Instance.GetComponent<Purchaser> ().OnIAPPurchasedUnlockSuccessfully -= OnPurchasedUnlockCharacter;
		}
	}

	public void OnItemChanged(int itemIndex) {
		GameObject playerPrefab = GameManager.Instance.playerPrefabs [itemIndex];
		// Unlock state is a PlayerPrefs int keyed by playerId. It falls back to the prefab's
		// defaultUnlocked when no value is saved, and only 1 counts as unlocked.
		bool isUnlocked = PlayerPrefs.GetInt (playerPrefab.GetComponent<Player> ().playerId, playerPrefab.GetComponent<Player> ().defaultUnlocked ? 1 : 0) == 1 ? true : false;
		if (isUnlocked && itemIndex > 0) {
			shareButton.SetActive (true);
		}
		else {
			shareButton.SetActive (false);
		}
			
		for (int i = 0; i < scrollSnapContent.transform.childCount; ++i) {
			Transform child = scrollSnapContent.transform.GetChild (i);
			CharacterListItem characterListItem = child.GetComponent<CharacterListItem> ();
			if (itemIndex == i) {
				characterListItem.SetFocus (true);
			} else {
				characterListItem.SetFocus (false);
			}
		}
	}

	/// <summary>
	/// Records the id of the page the snap settled on. currentSelectedItemId stays null until this
	/// has run at least once.
	/// </summary>
	public void OnItemChangedEnd(int itemIndex) {
		for (int i = 0; i < scrollSnapContent.transform.childCount; ++i) {
			Transform child = scrollSnapContent.transform.GetChild (i);
			CharacterListItem characterListItem = child.GetComponent<CharacterListItem> ();
			if (itemIndex == i) {
				characterListItem.SetKeepRotating (true);
				currentSelectedItemId = characterListItem.playerId;
			} else {
				characterListItem.SetKeepRotating (false);
			}
		}

	}

	private void PopulateList() {
		int numItem = GameManager.Instance.playerPrefabs.Length;
		for (int i = 0; i < numItem; ++i) {
			GameObject playerPrefab = GameManager.Instance.playerPrefabs [i];
			GameObject gi = Instantiate (characterListItemPrefab);
			gi.transform.SetParent (scrollSnapContent.transform);
			CharacterListItem cli = gi.GetComponent<CharacterListItem> ();
			// The scale is reset because SetParent keeps world scale by default, which would
			// otherwise distort the item under a scaled parent.
			cli.transform.localScale = new Vector3 (1f,1f,1f);
			cli.nameText.text = playerPrefab.GetComponent<Player> ().playerName;
			cli.isUnlocked = PlayerPrefs.GetInt (playerPrefab.GetComponent<Player> ().playerId, playerPrefab.GetComponent<Player> ().defaultUnlocked ? 1 : 0) == 1 ? true : false;
			cli.isInAppPurchase = playerPrefab.GetComponent<Player>().isInAppPurchase;
			cli.itemIndex = i;
			cli.playerId = playerPrefab.GetComponent<Player>().playerId;
			cli.playerModel = Instantiate (playerPrefab.transform.Find ("Model").gameObject, Vector3.zero, Quaternion.identity);
			// Passing false keeps the model's local transform relative to modelContainer instead
			// of its world placement.
			cli.playerModel.transform.SetParent (cli.modelContainer, false);
		}
	}

	private void OnPurchasedUnlockCharacter(string playerId) {
	}

	public void UnlockPlayer(string playerId) {
		for (int i = 0; i < scrollSnapContent.transform.childCount; ++i) {
			Transform child = scrollSnapContent.transform.GetChild (i);
			CharacterListItem cli = child.GetComponent<CharacterListItem> ();
			// Every item whose id matches is paged to and unlocked.
			if (string.Equals (cli.GetComponentInChildren<Player> ().playerId, playerId)) {
				charactersScrollSnap.GetComponent<UnityEngine.UI.Extensions.HorizontalScrollSnap>().ChangePage(i);
				cli.Unlock ();
			}
		}
	}

	public void OnButtonClose() {
		UIManager.Instance.ClosePickCharacter ();
		GameManager.Instance.ShowAdmobBannerAd ();
		SoundManager.Instance.PlaySfx (SoundManager.Instance.buttonClickSound);
	}

	public void OnButtonShare() {
		// Saves the id last settled on as the selected player before NewGameAndShare starts the
		// game.
		PlayerPrefs.SetString (Constants.PrefKeySeletedPlayerId, currentSelectedItemId);
		PlayerPrefs.Save ();
		GameManager.Instance.NewGameAndShare ();
	}

	public void OnButtonWinPrize() {
		UIManager.Instance.ClosePickCharacter ();
		UIManager.Instance.ShowWinPrize ();
		SoundManager.Instance.PlaySfx (SoundManager.Instance.buttonClickSound);
	}
}
