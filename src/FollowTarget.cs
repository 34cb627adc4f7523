/*
 * Keeps its object at a fixed offset from a target, snapping there as soon as Follow is called.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour {
    Transform target;
    bool shouldFollow;

    public Vector3 offset = new Vector3(0f, 7.5f, 0f);

    public void Follow(Transform objToFollow)
    {
        target = objToFollow;
        transform.position = target.position + offset;
        shouldFollow = true;
    }

    public void Unfollow()
    {
        shouldFollow = false;
        target = null;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Running in LateUpdate applies the target's position after this frame's Update moves. A
        // destroyed target compares equal to null, which stops the following.
        if(shouldFollow && target != null)
        {
            transform.position = target.position + offset;
        }
        
    }
}
