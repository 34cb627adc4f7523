/*
 * Shows the daily reward as a column of rows, each labelled with a days-in-a-row count and the
 * reward DailyRewardManager returns for that count. The stored streak, which defaults to 2, picks
 * which row is highlighted. Rows before it are dimmed, and rows after it show the counts still to
 * come. Collecting dims the highlighted row, then either bursts coins and offers Continue, or, for
 * a reward that is not positive, hides the UI and raises "UnlockRandomCharacter". In both cases
 * the reward is consumed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardPanelController : MonoBehaviour {
    public GameObject closeButton;
    public GameObject collectButton;
    public GameObject continueButton;

    public GameObject[] rows;
    private int activeRowIndex;

    // Use this for initialization
    void Start() {
        UIManager.Instance.ShowCoinStat();
        collectButton.SetActive(true);
        continueButton.SetActive(false);
        closeButton.SetActive(true);
        InitDaysInARowList();
    }

    private void InitDaysInARowList() {
        // The streak maps to a row index: below 2 gives 0, 2 gives 0, 3 gives 1, and 4 or more
        // gives 2. Each row i is labelled daysInARow + i - activeRowIndex. So a streak of 5 gives
        // labels 3, 4, 5, and a streak of 1 gives 1, 2, 3. A streak of 4 or more needs rows to
        // hold at least three entries.
        var daysInARow = PlayerPrefs.GetInt(Constants.PrefKeyLastDailyRewardDaysInARow, 2);
        if (daysInARow < 2) {
            activeRowIndex = 0;
        }
        else if (2 <= daysInARow && daysInARow < 4) {
            activeRowIndex = daysInARow - 2;
        }
        else {
            activeRowIndex = 2;
        }

        // before row
        for (var i = activeRowIndex - 1; i >= 0; i--) {
            rows[i].GetComponent<RawImage>().color = new Color(0.0627451f, 0.0627451f, 0.0627451f, 0.7529412f);
            rows[i].GetComponent<CanvasGroup>().alpha = 0.3f;
            UpdateRow(rows[i], daysInARow + i - activeRowIndex);
        }

        // active row
        if (activeRowIndex >= 0) {
            rows[activeRowIndex].GetComponent<RawImage>().color =
                new Color(0.9490196f, 0.5019608f, 0.03137255f, 0.9411765f);
            rows[activeRowIndex].GetComponent<CanvasGroup>().alpha = 1.0f;
            UpdateRow(rows[activeRowIndex], daysInARow);
        }

        for (var i = Mathf.Max(activeRowIndex + 1, 0); i < rows.Length; i++) {
            rows[i].GetComponent<RawImage>().color = new Color(0.0627451f, 0.0627451f, 0.0627451f, 0.7529412f);
            rows[i].GetComponent<CanvasGroup>().alpha = 1.0f;
            UpdateRow(rows[i], daysInARow + i - activeRowIndex);
        }
    }


    private void UpdateRow(GameObject row, int daysInARowValue) {
        var rewardValue = GameManager.Instance.GetComponent<DailyRewardManager>()
            .GetDailyRewardValue(daysInARowValue);
        // A negative reward shows "????" and hides the coin icon.
        if (rewardValue < 0) {
            row.transform.Find("RewardValueText").GetComponent<Text>().text = "????";
            row.transform.Find("CoinImage").gameObject.SetActive(false);
        }
        else {
            row.transform.Find("RewardValueText").GetComponent<Text>().text = string.Format("{0}", rewardValue);
            row.transform.Find("CoinImage").gameObject.SetActive(true);
        }

        row.transform.Find("DaysInARowText").GetComponent<Text>().text =
            string.Format("{0} Days in a Row", daysInARowValue);
    }

    public void OnButtonCollectDailyReward() {
        collectButton.SetActive(false);
        closeButton.SetActive(false);
        rows[activeRowIndex].GetComponent<RawImage>().color = new Color(0.0627451f, 0.0627451f, 0.0627451f, 0.7529412f);
        rows[activeRowIndex].GetComponent<CanvasGroup>().alpha = 0.3f;

        // Reads the same key and default as InitDaysInARowList, so the reward matches the
        // highlighted row.
        var daysInARowValue = PlayerPrefs.GetInt(Constants.PrefKeyLastDailyRewardDaysInARow, 2);
        var rewardValue = GameManager.Instance.GetComponent<DailyRewardManager>()
            .GetDailyRewardValue(daysInARowValue);
        // A reward of zero also takes the character-unlock branch, even though UpdateRow shows it
        // as a number.
        if (rewardValue > 0) {
            UIManager.Instance.BurstCoins(rewardValue);
            continueButton.SetActive(true);
        }
        else {
            UIManager.Instance.HideAll();
            EventManager.TriggerEvent("UnlockRandomCharacter");
        }

        // The reward is consumed after either branch has run.
        GameManager.Instance.GetComponent<DailyRewardManager>().ConsumeDailyReward();
        SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonClickSound);
    }

    public void OnButtonContinue() {
        GameManager.Instance.NewGame();
        SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonClickSound);
    }

    public void OnButtonClose() {
        UIManager.Instance.CloseDailyReward();
        // Closing returns the player to the second game-over screen.
        UIManager.Instance.ShowGameOver2();
        SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonClickSound);
    }
}
