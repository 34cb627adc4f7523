/*
 * Draws health as a column of bar objects, one per barStep points, and dims the bars above the
 * current health. SetMaxHealth rebuilds the column, while UpdateHealth only changes alpha, so it
 * relies on the bars already existing.
 */
using UnityEngine;
using System.Collections.Generic;

public class HealthBar : MonoBehaviour
{
    public GameObject barPrefab;
    public int maxBars;
    public float barSpacing;
    public static int barStep = 10;

    private int currentBar;
    private int currentHealth;
    private List<GameObject> barList = new List<GameObject>();

    protected void Start()
    {
        CreateHealthBar();
    }

    private void DestroyHealthBar()
    {
        for (int i = 0; i < barList.Count; i++)
        {
            Destroy(barList[i]);
        }
        barList.Clear();
    }

    private void CreateHealthBar()
    {
        DestroyHealthBar();

        for (int i = 0; i < maxBars; i++)
        {
            GameObject barObject = Instantiate(barPrefab);
            barObject.transform.SetParent(transform);
            // Bars stack upward in steps of bar width plus spacing, centred near y 1; for example,
            // maxBars 5, width 0.2 and spacing 0.05 place them from 0.5 to 1.5.
            barObject.transform.localPosition = new Vector3(0, 1 + (i - maxBars / 2) * (barObject.transform.localScale.x + barSpacing), 0);
            barObject.transform.localRotation = Quaternion.identity;
            barList.Add(barObject);
        }
    }

    public void SetMaxHealth(int maxHealth)
    {
        // Integer division truncates before rounding, so 95 health gives 9 bars.
        maxBars = Mathf.RoundToInt(maxHealth / barStep);
        CreateHealthBar();
    }

    public void UpdateHealth(int newHealth)
    {
        currentHealth = newHealth;

        currentBar = Mathf.RoundToInt(currentHealth / barStep);
        // Health 37 lights 3 bars; negative health clamps to 0 and dims every bar.
        currentBar = Mathf.Clamp(currentBar, 0, maxBars);

        for (int i = 0; i < barList.Count; i++)
        {
            MeshRenderer barRenderer = barList[i].GetComponent<MeshRenderer>();
            Color color = barRenderer.material.color;

            if (i < currentBar)
            {
                barRenderer.material.color = new Color(color.r, color.g, color.b, 1);
            }
            else
            {
                barRenderer.material.color = new Color(color.r, color.g, color.b, 0.1f);
            }
        }
    }
}
