/*
 * Holds an object's health, starting at initialHealth. When a bar prefab is given, it creates a
 * HealthBar child sized to that health and refreshes it on each TakeDamage.
 */
using UnityEngine;

public class HittableObject : MonoBehaviour
{
    public int initialHealth;
    public GameObject healthBarPrefab;

    [HideInInspector]
    public int health = 1;

    protected HealthBar healthBar;

    protected virtual void Awake()
    {
        health = initialHealth;
    }

    protected virtual void Start()
    {
        if (healthBarPrefab != null)
        {
            healthBar = Instantiate(healthBarPrefab).GetComponent<HealthBar>();
            healthBar.transform.SetParent(transform);
            healthBar.transform.localPosition = Vector3.zero;
            healthBar.transform.localRotation = Quaternion.identity;
            healthBar.SetMaxHealth(health);
        }
    }

    public virtual void TakeDamage(int damage)
    {
        // There is no lower bound, so health can go below zero; the bar clamps its own display.
        health -= damage;

        if (healthBar)
        {
            healthBar.UpdateHealth(health);
        }
    }
}
