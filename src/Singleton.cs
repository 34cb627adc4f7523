/*
 * Gives a script class one instance in the scene. Instance finds the scene's object of T when first
 * asked, or makes one on a new object when the scene has none. Awake records the instance and hands
 * on to AwakeSingleton. Once the instance has been destroyed, as when its scene is torn down,
 * Instance answers null rather than making a new object.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;
    private static bool isDestroyed;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                bool hadInstance = isDestroyed || !ReferenceEquals(instance, null);
                instance = (T)FindObjectOfType(typeof(T));
                if (instance == null && !hadInstance)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        instance = this as T;
        isDestroyed = false;
        AwakeSingleton();
    }

    protected virtual void AwakeSingleton()
    {
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
            isDestroyed = true;
        }
    }
}
