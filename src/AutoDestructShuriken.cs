/*
 * Polls the particle system every half second. Once it, and optionally its children, have no live
 * particles, it either deactivates or destroys the object.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Use this on your particle systems to make sure they self-destruct as soon as they're done playing their particles.
/// </summary>
[RequireComponent (typeof(ParticleSystem))]
public class AutoDestructShuriken : MonoBehaviour 
{
    public bool OnlyDeactivate;
    public bool checkChildren = true;

    void OnEnable()
    {
        // Restarted on each enable, so an object that was deactivated and reused begins checking
        // again; deactivation stops the coroutine.
        StartCoroutine("CheckIfAlive");
    }

    System.Collections.IEnumerator CheckIfAlive ()
    {
        while(true) 
        {
            yield return new WaitForSeconds(0.5f);
            if(!GetComponent<ParticleSystem>().IsAlive(checkChildren))
            {
                if(OnlyDeactivate)
                {
                    gameObject.SetActive(false);
                }
                else
                {
                    Destroy(gameObject);                
                }
                break;
            }
        }
    }
}
