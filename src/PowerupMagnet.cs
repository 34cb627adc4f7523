/*
 * Gives the player a coin magnet lasting magnetDuration seconds, set on its DestroyByTime before
 * attaching. AddCoinMagnet replaces any magnet already held.
 */
using UnityEngine;

public class PowerupMagnet : Powerup
{
    public GameObject magnetPrefab;
    public float magnetDuration = 10f;

    protected override void OnTriggerEnter (Collider other)
    {
        if (other.tag == "Player")
        {
            GameObject magnet = Instantiate(magnetPrefab);
            magnet.GetComponent<DestroyByTime>().lifetime = magnetDuration;
            other.GetComponent<Player>().AddCoinMagnet(magnet);
        }

        base.OnTriggerEnter(other);
    }
}
