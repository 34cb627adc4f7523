/*
 * Start screen that slides the logo and the side button groups in, loops tapping-hand hints, and
 * decides on entry whether to show the rating panel, a blinking rate button, or a blinking
 * character picker when a prize is affordable. Tapping the screen starts the game. The hint loop
 * begins after one second and is killed when the panel is destroyed.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TutorialPanelController : MonoBehaviour 
{
    public Sprite handImage;
    public Sprite handTapImage;

    public GameObject leftHand;
    public GameObject rightHand;
    public GameObject logo;
    public GameObject leftButtonsGroup;
    public GameObject rightButtonsGroup;
    public GameObject rateButton;
    public GameObject planePickerButton;
    /// <summary>
    /// Looping hand animation, created in RepeatTappingHands and killed in OnDestroy.
    /// </summary>
    Sequence actionsSequence;
    

    // Use this for initialization
    void Start () 
    {
        Invoke("RepeatTappingHands", 1f);

        logo.transform.DOLocalMoveY(640, 0.5f)
            .SetEase(Ease.InOutBack)
            .From()
            .SetDelay(0.5f);

        // The arithmetic is integer up to the 120 offset: at 1080x1920, 640*1080/1920 gives 360,
        // halved to 180, for a start of -300, just off the left edge.
        leftButtonsGroup.transform.DOLocalMoveX(-640 * Screen.width / Screen.height / 2 - 120f, 0.5f)
            .SetEase(Ease.InOutBack)
            .From()
            .SetDelay(0.5f);

        rightButtonsGroup.transform.DOLocalMoveX(640 * Screen.width / Screen.height / 2 + 120f, 0.5f)
            .SetEase(Ease.InOutBack)
            .From()
            .SetDelay(0.5f);




        // Exactly one branch runs. A pending rating request takes priority, then more than one
        // replay shows a blinking rate button; the picker hint blinks only in the last branch.
        if(GameManager.Instance.shouldAskForRating)
        {
            UIManager.Instance.ShowRate();
            rateButton.SetActive(false);
        } 
        else if(GameManager.Instance.sessionReplayCount > 1)
        {
            rateButton.transform.DOLocalMoveY(-700, 0.5f)
                .SetEase(Ease.InOutBack)
                .From()
                .SetDelay(1f);

            rateButton.GetComponent<BlinkingButton>().StartBlinking();
        } 
        else
        {
            rateButton.SetActive(false);
            if (GameManager.Instance.numCoins >= GameManager.Instance.numCoinsToWinPrize)
            {
                planePickerButton.GetComponent<BlinkingButton>().StartBlinking();
            }

        }


    }

    void RepeatTappingHands()
    {
        float duration = .8f;

        // -1 loops forever; each cycle swaps the two hand sprites twice, 0.8 seconds apart, for a
        // 1.6 second period.
        actionsSequence = DOTween.Sequence().SetLoops(-1);

        actionsSequence.AppendCallback(() =>
        {
            leftHand.GetComponent<Image>().sprite = handImage;
            rightHand.GetComponent<Image>().sprite = handTapImage;

        }).AppendInterval(duration).AppendCallback(() =>
        {
            leftHand.GetComponent<Image>().sprite = handTapImage;
            rightHand.GetComponent<Image>().sprite = handImage;

        }).AppendInterval(duration);
    }

    void OnDestroy()
    {
        // Stops the endless loop so it no longer touches the hand images after the panel is gone.
        actionsSequence.Kill(false);
    }

    public void OnButtonPickCharacter()
    {
        UIManager.Instance.ShowPickCharacter();
        SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonClickSound);
    }

    public void OnButtonOptions()
    {
        UIManager.Instance.ShowOptions();
        SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonClickSound);
    }

    public void OnButtonRate()
    {
        GameManager.Instance.RateGame();
    }

    public void OnButtonWinPrize()
    {
        UIManager.Instance.ShowWinPrize();
        SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonClickSound);
    }

    public void OnTapScreen()
    {
        GameManager.Instance.StartGame();
    }
}
