/*
 * Idles as a ball that hops every few seconds. Clicking it with enough coins, or the open-button
 * event, plays an opening sequence; otherwise clicking shows the shop. The sequence raises
 * TouchedPokeball at its start and OpenedPokeball just before the object is destroyed.
 */
using DG.Tweening;
using UnityEngine;

public class Pokeball : MonoBehaviour
{
    public Transform pokeballModel;

    bool isOpened;

    void Start()
    {
        var jumpSeq = DOTween.Sequence();
        // Loops forever: a 3 s pause, one 100-unit hop lasting 0.25 s back to the same spot, then
        // the jump sound.
        jumpSeq.SetLoops(-1);
        jumpSeq.AppendInterval(3f);
        jumpSeq.Append(pokeballModel.DOLocalJump(pokeballModel.localPosition, 100f, 1, 0.25f));
        jumpSeq.AppendCallback(() => {
            SoundManager.Instance.PlaySfx(SoundManager.Instance.jumpSound);
        });
    }

    void OnEnable()
    {
        // Subscribing in OnEnable and unsubscribing in OnDisable keeps a disabled or destroyed
        // ball from reacting to the button.
        EventManager.StartListening("ClickedButtonOpenPokeball", OpenPokeball);
    }

    void OnDisable()
    {
        EventManager.StopListening("ClickedButtonOpenPokeball", OpenPokeball);
    }

    void OnMouseDown()
    {
        int numCoins = GameManager.Instance.numCoins;
        int numCoinsToUnlock = GameManager.Instance.numCoinsToWinPrize;
        if (numCoins >= numCoinsToUnlock)
        {
            OpenPokeball();
        }
        else
        {
            UIManager.Instance.ShowShop();
        }
    }

    public void OpenPokeball()
    {
        // Stops the click and the button event from both starting the sequence.
        if (isOpened)
        {
            return;
        }
        isOpened = true;
        // KillAll stops every running tween in the game, including the looping hop.
        DOTween.KillAll();
        // Timing: the first event fires at 0 s and the punches start at 1 s and 3.5 s. The slash
        // and third punch come at 6 s, and the scale punch runs from 8.5 s to 8.6 s, followed by
        // the final event and destruction.
        var openSeq = DOTween.Sequence();
        openSeq.AppendCallback(() => {
            EventManager.TriggerEvent("TouchedPokeball");
        });
        openSeq.AppendInterval(1f);
        openSeq.AppendCallback(() => {
            SoundManager.Instance.PlaySfx(SoundManager.Instance.punchSound);
        });
        openSeq.Append(pokeballModel.DOPunchRotation(new Vector3(-10f, 20f, 10f), 0.5f, 10, 1f));
        openSeq.AppendInterval(2f);
        openSeq.AppendCallback(() => {
            SoundManager.Instance.PlaySfx(SoundManager.Instance.punchSound);
        });
        openSeq.Append(pokeballModel.DOPunchRotation(new Vector3(10f, -20f, -10f), 0.5f, 10, 1f));
        openSeq.AppendInterval(2f);
        openSeq.AppendCallback(() => {
            var slash = Instantiate(UIManager.Instance.slashParticlePrefab);
            slash.transform.parent = transform;
            slash.transform.localPosition = new Vector3(0f, 100f, 0f);
            slash.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

            SoundManager.Instance.PlaySfx(SoundManager.Instance.powerUpSound);
        });
        openSeq.Join(pokeballModel.DOPunchRotation(new Vector3(10f, -20f, -10f), 0.5f, 10, 1f));
        openSeq.AppendInterval(2f);
        openSeq.Append(pokeballModel.DOPunchScale(new Vector3(300f, 300f, 300f), 0.1f, 20, 1f));
        openSeq.AppendCallback(() => {
            EventManager.TriggerEvent("OpenedPokeball");
        });
        openSeq.AppendCallback(() => {
            Destroy(gameObject);
        });
    }
 }
