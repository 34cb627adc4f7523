/*
 * Helpers shared by the game's scripts: destroying children, camera visibility, weighted and
 * random picks, visibility, layers and shaders of a hierarchy, range mapping, currency symbols
 * and loading a PNG file into a texture.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class MiscUtil
{
    public static void DestroyChildren(Transform parent)
    {
        foreach (Transform child in parent)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    public static void DestroyChildrenWithTag(Transform parent, string tag)
    {
        foreach (Transform child in parent)
        {
            if (child.CompareTag(tag))
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }
    }

    public static void DestroyChildrenWithType(Transform parent, Type type)
    {
        foreach (Transform child in parent)
        {
            if (child.GetComponent(type) != null)
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }
    }

    // Destroys the components of that type on the object and below.
    public static void DestroyChildrenComponent(Transform parent, Type type)
    {
        foreach (Component component in parent.GetComponentsInChildren<Component>(true))
        {
            if (type.IsInstanceOfType(component))
            {
                UnityEngine.Object.Destroy(component);
            }
        }
    }

    // Whether an active object has an enabled renderer on it or below inside the view of a camera
    // that draws its layer (a freed pool object is not drawn).
    public static bool IsWithinAnyCameraView(GameObject obj)
    {
        if (!obj.activeInHierarchy)
        {
            return false;
        }
        foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>(false))
        {
            if (!renderer.enabled)
            {
                continue;
            }
            foreach (Camera camera in Camera.allCameras)
            {
                if ((camera.cullingMask & (1 << renderer.gameObject.layer)) == 0)
                {
                    continue;
                }
                Vector3 point = camera.WorldToViewportPoint(renderer.bounds.center);
                if (point.z > 0f && point.x >= 0f && point.x <= 1f && point.y >= 0f && point.y <= 1f)
                {
                    return true;
                }
            }
        }
        return false;
    }

    // Index i with chance weights[i] / sum of weights; -1 when no weight is above zero.
    public static int GetRandomWeightedIndex(int[] weights)
    {
        int sum = 0;
        foreach (int weight in weights)
        {
            sum += Mathf.Max(weight, 0);
        }
        if (sum <= 0)
        {
            return -1;
        }

        int pick = UnityEngine.Random.Range(0, sum);
        for (int i = 0; i < weights.Length; i++)
        {
            if (weights[i] <= 0)
            {
                continue;
            }
            if (pick < weights[i])
            {
                return i;
            }
            pick -= weights[i];
        }
        return -1;
    }

    // A point in the ground plane at a random angle, between min and max away from the origin.
    public static Vector3 RandomPointOnCircleRing(float min, float max)
    {
        float angle = UnityEngine.Random.Range(0f, 2f * Mathf.PI);
        float distance = UnityEngine.Random.Range(min, max);
        return new Vector3(Mathf.Cos(angle) * distance, 0f, Mathf.Sin(angle) * distance);
    }

    // A random point on one of the six faces of the box.
    public static Vector3 RandomPointOnBoxPlanes(Vector3 center, Vector3 size)
    {
        Vector3 offset = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
        float side = UnityEngine.Random.value < 0.5f ? -1f : 1f;
        int axis = UnityEngine.Random.Range(0, 3);
        if (axis == 0)
        {
            offset.x = side;
        }
        else if (axis == 1)
        {
            offset.y = side;
        }
        else
        {
            offset.z = side;
        }
        return center + Vector3.Scale(offset, size * 0.5f);
    }

    public static void SetChildrenVisibility(GameObject obj, bool visible)
    {
        foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>(true))
        {
            renderer.enabled = visible;
        }
    }

    public static float ConvertValueFromRange1ToRange2(float value, float min1, float max1, float min2, float max2)
    {
        return min2 + (value - min1) * (max2 - min2) / (max1 - min1);
    }

    public static void SetLayer(GameObject obj, int layer, bool withChildren)
    {
        obj.layer = layer;
        if (withChildren)
        {
            foreach (Transform child in obj.transform)
            {
                SetLayer(child.gameObject, layer, true);
            }
        }
    }

    public static void SetChildrenShader(GameObject obj, Shader shader)
    {
        foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>(true))
        {
            renderer.material.shader = shader;
        }
    }

    // The symbol of an ISO 4217 currency code, from the regions that use it; the code itself when
    // none is known.
    public static string GetCurrencySymbol(string isoCode)
    {
        foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
        {
            RegionInfo region;
            try
            {
                region = new RegionInfo(culture.Name);
            }
            catch (ArgumentException)
            {
                continue;
            }
            if (region.ISOCurrencySymbol == isoCode)
            {
                return region.CurrencySymbol;
            }
        }
        return isoCode;
    }

    public static Texture2D LoadPNG(string path)
    {
        Texture2D texture = null;
        if (File.Exists(path))
        {
            byte[] data = File.ReadAllBytes(path);
            texture = new Texture2D(2, 2);
            texture.LoadImage(data);
        }
        return texture;
    }
}
