/*
 * Gives a dropped reward box a random look and starts a repeating hop once it first lands. It
 * opens on a tap or on the "ClickedButtonGiftBox" event. Opening plays a shake-and-pop sequence
 * that ends by raising "OpenedGiftBox" with the coin count and destroying the box. The two flags
 * make landing happen once and keep a tap from opening a box that hasn't landed or is already
 * open.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class GiftBox : MonoBehaviour
{
    public GameObject giftBoxModel;
    public Material[] boxMaterials;
    public int numRewardedCoins = 100;

    private bool isTouchedGround;
    private bool isOpened;

    protected void Start()
    {
        Material boxMaterial = boxMaterials[UnityEngine.Random.Range(0, boxMaterials.Length)];
        giftBoxModel.GetComponent<MeshRenderer>().material = boxMaterial;
    }

    void OnEnable()
    {
        EventManager.StartListening("ClickedButtonGiftBox", OpenGiftBox);
    }

    void OnDisable()
    {
        EventManager.StopListening("ClickedButtonGiftBox", OpenGiftBox);
    }

    void OnCollisionEnter(Collision myCollision)
    {
        // The Rigidbody is removed on the first contact, so the box stays where it landed and only
        // the hop tween moves it afterwards.
        Destroy(GetComponent<Rigidbody>());

        if (!isTouchedGround)
        {
            // bounce the gift box
            UIManager.Instance.ShowFreeGift();
            Sequence sequence = DOTween.Sequence();
            // Loops without end: each cycle waits 3 s, hops 1 unit in place over 0.2 s and plays
            // the jump sound.
            sequence.SetLoops(-1);
            sequence.AppendInterval(3); // wait for showing Congratulation UI
            sequence.Append(transform.DOLocalJump(transform.localPosition, 1f, 1, 0.2f));
            sequence.AppendCallback(() => SoundManager.Instance.PlaySfx(SoundManager.Instance.jumpSound));

            isTouchedGround = true;
        }
    }

    void OnMouseDown()
    {
        if (!isOpened && isTouchedGround)
        {
            OpenGiftBox();
        }
    }

    public void OpenGiftBox()
    {        
        // Set on both the tap and the "ClickedButtonGiftBox" paths, so a tap can't open it again.
        isOpened = true;
        // shake and and pop-up then destroy
        Sequence sequence = DOTween.Sequence();
        sequence.AppendCallback(() => EventManager.TriggerEvent("TouchedGiftBox"));
        sequence.AppendCallback(() => SoundManager.Instance.PlaySfx(SoundManager.Instance.shakeSound));
        sequence.Append(transform.DOShakeRotation(2.0f, 20.0f, 60, 10));
        sequence.Append(transform.DOPunchScale(new Vector3(3, 3, 3), 0.1f, 20));
        sequence.AppendCallback(() => {
            SoundManager.Instance.PlaySfx(SoundManager.Instance.fireworksSound);
            EventManager.TriggerEvent("OpenedGiftBox", numRewardedCoins);
        });

        sequence.AppendCallback(() => Destroy(gameObject));            
    }
}
