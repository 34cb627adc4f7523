/*
 * Alternates a RawImage between two colors while blinking is on. Update picks the color from the
 * time, and StopBlinking leaves the image on the first color.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class BlinkingButton : MonoBehaviour
{
    public bool blinkOnStart = true;
    public Color blinkColor1;
    public Color blinkColor2;
    public float blinkRate = 0.5f;

    RawImage buttonImage;
    bool shouldBlink;

    void Awake()
    {
        buttonImage = GetComponent<RawImage>();
        shouldBlink = blinkOnStart;
    }

    public void StartBlinking()
    {
        shouldBlink = true;
    }

    public void StopBlinking()
    {
        shouldBlink = false;
        buttonImage.color = blinkColor1;
    }

    void Update()
    {
        if (shouldBlink)
        {
            // Time.fixedTime is wrapped to a period of 2 × blinkRate. With 0.5, the first 0.5 s of
            // each second shows color 1 and the next 0.5 s shows color 2.
            if (Mathf.Repeat(Time.fixedTime, 2.0f * blinkRate) < blinkRate)
            {
                buttonImage.color = blinkColor1;
            }
            else
            {
                buttonImage.color = blinkColor2;
            }
        }
    }
}
