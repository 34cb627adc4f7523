/*
 * Each frame pulls every spawned coin within attractMaxDistance toward this object at attractSpeed
 * units per second. MoveTowards stops at the magnet instead of overshooting it.
 */
using UnityEngine;

public class CoinMagnet : MonoBehaviour
{
    public float attractSpeed = 5.0f;
    public float attractMaxDistance = 10.0f;

    void Update()
    {
        foreach (var coin in GameManager.Instance.spawnedCoins)
        {
            if (Vector3.Distance(coin.transform.position, transform.position) <= attractMaxDistance)
            {
                coin.transform.position = Vector3.MoveTowards(
                    coin.transform.position, transform.position, Time.deltaTime * attractSpeed);
            }
        }
    }
}
