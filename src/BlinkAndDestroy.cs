/*
 * Waits, flickers the renderer, then destroys its object. With the defaults it stays steady for 5
 * seconds, blinks until 7 seconds, and is destroyed after that.
 */
using UnityEngine;

public class BlinkAndDestroy : MonoBehaviour
{
    public Renderer meshRenderer;

    public float startWaitDuration = 5;
    public float blinkOnRate = 0.3f;
    public float blinkOffRate = 0.1f;
    public float blinkDuration = 2f;

    float actionDuration = 0;




    // Update is called once per frame
    void Update ()
    {

        if (actionDuration > startWaitDuration && actionDuration <= startWaitDuration + blinkDuration)
        {

            // Uses the global fixed clock: in each 0.3 second window the mesh is hidden for the
            // first 0.1 seconds.
            if (Time.fixedTime % blinkOnRate < blinkOffRate)
            {
                meshRenderer.enabled = false;
            }
            else
            {
                meshRenderer.enabled = true;
            }





        } 
        else if (actionDuration > startWaitDuration + blinkDuration)
        {
            Destroy(this.gameObject);
        }

        actionDuration += Time.deltaTime;

    }
}
