using DG.Tweening;
using UnityEngine;

public class Pokeball : MonoBehaviour
{
    public Transform pokeballModel;

    bool isOpened;

    void Start()
    {
        var jumpSeq = DOTween.Sequence();
        jumpSeq.SetLoops(-1);
        jumpSeq.AppendInterval(3f);
        jumpSeq.Append(pokeballModel.DOLocalJump(pokeballModel.localPosition, 100f, 1, 0.25f));
        jumpSeq.AppendCallback(() => {
            Singleton<SoundManager>.Instance.PlaySfx(Singleton<SoundManager>.Instance.jumpSound);
        });
    }

    void OnEnable()
    {
        EventManager.StartListening("ClickedButtonOpenPokeball", OpenPokeball);
    }

    void OnDisable()
    {
        EventManager.StopListening("ClickedButtonOpenPokeball", OpenPokeball);
    }

    void OnMouseDown()
    {
        int numCoins = Singleton<GameManager>.Instance.numCoins;
        int numCoinsToUnlock = Singleton<GameManager>.Instance.numCoinsToWinPrize;
        if (numCoins >= numCoinsToUnlock)
        {
            OpenPokeball();
        }
        else
        {
            Singleton<UIManager>.Instance.ShowShop();
        }
    }

    public void OpenPokeball()
    {
        if (isOpened)
        {
            return;
        }
        isOpened = true;
        DOTween.KillAll();
        var openSeq = DOTween.Sequence();
        openSeq.AppendCallback(() => {
            EventManager.TriggerEvent("TouchedPokeball");
        });
        openSeq.AppendInterval(1f);
        openSeq.AppendCallback(() => {
            Singleton<SoundManager>.Instance.PlaySfx(Singleton<SoundManager>.Instance.punchSound);
        });
        openSeq.Append(pokeballModel.DOPunchRotation(new Vector3(-10f, 20f, 10f), 0.5f, 10, 1f));
        openSeq.AppendInterval(2f);
        openSeq.AppendCallback(() => {
            Singleton<SoundManager>.Instance.PlaySfx(Singleton<SoundManager>.Instance.punchSound);
        });
        openSeq.Append(pokeballModel.DOPunchRotation(new Vector3(10f, -20f, -10f), 0.5f, 10, 1f));
        openSeq.AppendInterval(2f);
        openSeq.AppendCallback(() => {
            var slash = Instantiate(Singleton<UIManager>.Instance.slashParticlePrefab) as GameObject;
            slash.transform.parent = transform;
            slash.transform.localPosition = new Vector3(0f, 100f, 0f);
            slash.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

            Singleton<SoundManager>.Instance.PlaySfx(Singleton<SoundManager>.Instance.powerUpSound);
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
