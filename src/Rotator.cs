/*
 * Spins its object at speed turns a second: about Y from the start, about the chosen axes after
 * StartRotating, and not at all after StopRotating.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    public float speed = 1f;

    private Vector3 axes = Vector3.up;

    public void StartRotating(bool x, bool y, bool z)
    {
        axes = new Vector3(x ? 1f : 0f, y ? 1f : 0f, z ? 1f : 0f);
    }

    public void StopRotating()
    {
        axes = Vector3.zero;
    }

    void Update()
    {
        transform.Rotate(axes * speed * 360f * Time.deltaTime);
    }
}
