/*
 * Alternates a renderer's material between two colours every rate seconds, so one full cycle takes
 * twice rate, 0.2 seconds by default.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Blink : MonoBehaviour {

    public Renderer renderer2;
    public Color color1;
    public Color color2;
    public float rate = 0.1f;
    private Coroutine blinkCoroutine;

    public void StartBlinking()
    {
        blinkCoroutine = StartCoroutine(DoBlink());
    }

    public void StopBlinking()
    {
        StopCoroutine(blinkCoroutine);
        // Resets to white rather than to a remembered colour.
        renderer2.material.color = Color.white;
    }

    IEnumerator DoBlink()
    {
        while (true)
        {
            renderer2.material.color = color1;
            yield return new WaitForSeconds(rate);
            
            renderer2.material.color = color2;
            yield return new WaitForSeconds(rate);
        }
    }
}
