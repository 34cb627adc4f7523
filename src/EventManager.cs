/*
 * Routes named events between components through one scene-wide EventManager found on first use.
 * Listeners subscribe by name with StartListening, with no argument or with an int, and
 * TriggerEvent invokes every listener under that name. The two kinds live in separate
 * dictionaries, so one name can mean two unrelated events. The first subscriber to a name creates
 * its event, and triggering a name nobody registered does nothing.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

/// <summary>
/// UnityEvent&lt;int&gt; is abstract, so this concrete subclass exists to be created with new.
/// </summary>
public class OneArgUnityEvent : UnityEvent<int> { }

public class EventManager : MonoBehaviour
{

    private Dictionary<string, UnityEvent> eventDictionary;
    private Dictionary<string, OneArgUnityEvent> OneArgUnityEventDictionary;

    private static EventManager eventManager;

    /// <summary>
    /// Finds the scene's EventManager once and caches it in the static field; if none exists it
    /// logs an error and returns null, so every static method here needs one active EventManager in
    /// the scene.
    /// </summary>
    public static EventManager instance
    {
        get
        {
            if (!eventManager)
            {
                eventManager = FindObjectOfType(typeof(EventManager)) as EventManager;

                if (!eventManager)
                {
                    Debug.LogError("There needs to be one active EventManger script on a GameObject in your scene.");
                }
                else
                {
                    eventManager.Init();
                }
            }

            return eventManager;
        }
    }

    private void Init()
    {
        // The null checks keep existing subscriptions if Init runs again.
        if (eventDictionary == null)
        {
            eventDictionary = new Dictionary<string, UnityEvent>();
        }
        
        if (OneArgUnityEventDictionary == null)
        {
            OneArgUnityEventDictionary = new Dictionary<string, OneArgUnityEvent>();
        }
    }

    public static void StartListening(string eventName, UnityAction listener)
    {
        UnityEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.AddListener(listener);
        }
        else
        {
            thisEvent = new UnityEvent();
            thisEvent.AddListener(listener);
            instance.eventDictionary.Add(eventName, thisEvent);
        }
    }

    public static void StopListening(string eventName, UnityAction listener)
    {
        // Checks the cached field rather than instance, so unsubscribing never starts a scene
        // search and does nothing if no lookup has happened yet.
        if (eventManager == null)
        {
            return;
        }

        UnityEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            // The named entry stays in the dictionary even after its last listener is removed.
            thisEvent.RemoveListener(listener);
        }
    }

    public static void TriggerEvent(string eventName)
    {
        UnityEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.Invoke();
        }
    }
    
    public static void StartListening(string eventName, UnityAction<int> listener)
    {
        OneArgUnityEvent thisEvent = null;
        if (instance.OneArgUnityEventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.AddListener(listener);
        }
        else
        {
            thisEvent = new OneArgUnityEvent ();
            thisEvent.AddListener(listener);
            instance.OneArgUnityEventDictionary.Add(eventName, thisEvent);
        }
    }

    public static void StopListening(string eventName, UnityAction<int> listener)
    {
        if (eventManager == null)
        {
            return;
        }

        OneArgUnityEvent thisEvent = null;
        if (instance.OneArgUnityEventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.RemoveListener(listener);
        }
    }

    public static void TriggerEvent(string eventName, int value)
    {
        OneArgUnityEvent thisEvent = null;
        if (instance.OneArgUnityEventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.Invoke(value);
        }
    }
}
