/*
 * Keeps a scene-wide hub that maps event names to UnityEvents in three separate tables: one for
 * listeners that take a string-to-object dictionary, one for listeners that take a single object,
 * and one for listeners that take nothing. A name in one table is unrelated to the same name in
 * the other two, so a listener and its trigger must use the same variant. The single hub is set in
 * Awake or found by the instance getter, and Init builds the tables plus a ring of ten reusable
 * argument dictionaries that GetPooledDictionary hands out. Triggering a name that has no
 * listeners does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Listener signature used by the one-argument table; the argument arrives as an untyped object.
/// </summary>
public class EventWithArg : UnityEvent<object> {}

/// <summary>
/// Listener signature used by the dictionary table, where arguments travel as named entries.
/// </summary>
public class EventWithArgs : UnityEvent<Dictionary<string, object>> {}

public class EventManager : MonoBehaviour {
    // A number of dictionaries for pooling.
    private const int POOL_SIZE = 10;

    private Dictionary<string, EventWithArgs> eventDictionary;
    // There are often situations when you only what to pass one argument, not a whole dictionary.
    private Dictionary<string, EventWithArg> eventOneArgDictionary;
    // No objects are expected to be passed, not even an object holding a bool is required here.
    private Dictionary<string, UnityEvent> simpleEventDictionary;

    private static EventManager eventManager;

    /// <summary>
    /// Static ring of argument dictionaries that callers may reuse instead of allocating; each Init
    /// call replaces it.
    /// </summary>
    static Dictionary<string, object>[] dictionaryPool;
    /// <summary>
    /// Next slot to hand out; it is wrapped back to zero after each call, so it stays between 0 and
    /// POOL_SIZE - 1.
    /// </summary>
    static int poolIndex;
    static Dictionary<string, object> dictionary;

    public static EventManager instance {
        get {
            // Allows use before Awake has run, or in a scene where the hub's Awake has not
            // happened yet.
            if (eventManager == null) {
                // Found lazily on first access, if it is read before the hub's own Awake.
                eventManager = FindObjectOfType(typeof(EventManager)) as EventManager;
                if (eventManager == null) {
                    Debug.LogError("There needs to be one active EventManager script on a GameObject in your scene.");
                } else {
                    // Init runs here when the hub is found this way. Its own Awake then sees the
                    // field already equal to itself and skips a second Init, which would otherwise
                    // wipe every listener registered in between.
                    eventManager.Init();
                }
            }
            return eventManager;
        }
    }

    void Awake() {
        if (eventManager == null) {
            eventManager = this;
            Init();
        } else if (eventManager != this) {
            // Any later hub removes its whole GameObject, so the first one found or awakened stays
            // the only instance; the return also skips DontDestroyOnLoad for the duplicate.
            DestroyObject(gameObject);
            return;
        }
        // The hub and its listener tables carry over scene loads.
        DontDestroyOnLoad(gameObject);
    }

    void Init() {
        eventOneArgDictionary = new Dictionary<string, EventWithArg>();
        simpleEventDictionary = new Dictionary<string, UnityEvent>();
        eventDictionary = new Dictionary<string, EventWithArgs>();

        dictionaryPool = new Dictionary<string, object>[POOL_SIZE];
        for (int i = 0; i < POOL_SIZE; i++) {
            dictionaryPool[i] = new Dictionary<string, object>();
        }
        poolIndex = 0;
    }

    /// <summary>
    /// The first listener for a name creates that name's event; later listeners are added to the
    /// same event.
    /// </summary>
    public static void StartListening(string eventName, UnityAction<Dictionary<string, object>> listener) {
        EventWithArgs thisEvent = null;
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent)) {
            thisEvent.AddListener(listener);
        } else {
            thisEvent = new EventWithArgs();
            thisEvent.AddListener(listener);
            instance.eventDictionary.Add(eventName, thisEvent);
        }
    }

    public static void StartListeningNoArgs(string eventName, UnityAction listener) {
        UnityEvent thisEvent = null;
        if (instance.simpleEventDictionary.TryGetValue(eventName, out thisEvent)) {
            thisEvent.AddListener(listener);
        } else {
            thisEvent = new UnityEvent();
            thisEvent.AddListener(listener);
            instance.simpleEventDictionary.Add(eventName, thisEvent);
        }
    }

    public static void StartListeningOneArg(string eventName, UnityAction<object> listener) {
        EventWithArg thisEvent = null;
        if (instance.eventOneArgDictionary.TryGetValue(eventName, out thisEvent)) {
            thisEvent.AddListener(listener);
        } else {
            thisEvent = new EventWithArg();
            thisEvent.AddListener(listener);
            instance.eventOneArgDictionary.Add(eventName, thisEvent);
        }
    }

    public static void StopListening(string eventName, UnityAction<Dictionary<string, object>> listener) {
        // The field is checked here rather than the instance getter. A call made after the hub is
        // gone therefore returns quietly instead of searching the scene and logging an error.
        if (eventManager == null) {
            return;
        }
        EventWithArgs thisEvent = null;
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent)) {
            // The event stays in the table even after its last listener is removed.
            thisEvent.RemoveListener(listener);
        }
    }

    public static void StopListeningNoArgs(string eventName, UnityAction listener) {
        if (eventManager == null) {
            return;
        }
        UnityEvent thisEvent = null;
        if (instance.simpleEventDictionary.TryGetValue(eventName, out thisEvent)) {
            thisEvent.RemoveListener(listener);
        }
    }

    public static void StopListeningOneArg(string eventName, UnityAction<object> listener) {
        if (eventManager == null) {
            return;
        }
        EventWithArg thisEvent = null;
        if (instance.eventOneArgDictionary.TryGetValue(eventName, out thisEvent)) {
            thisEvent.RemoveListener(listener);
        }
    }

    /// <summary>
    /// A name that was never registered is ignored, so triggering before anyone listens is
    /// harmless.
    /// </summary>
    public static void TriggerEvent(string eventName, Dictionary<string, object> args) {
        EventWithArgs thisEvent = null;
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent)) {
            thisEvent.Invoke(args);
        }
    }

    public static void TriggerEventNoArgs(string eventName) {
        UnityEvent thisEvent = null;
        if (instance.simpleEventDictionary.TryGetValue(eventName, out thisEvent)) {
            thisEvent.Invoke();
        }
    }

    public static void TriggerEventOneArg(string eventName, object arg) {
        EventWithArg thisEvent = null;
        if (instance.eventOneArgDictionary.TryGetValue(eventName, out thisEvent)) {
            thisEvent.Invoke(arg);
        }
    }

    // # -- Pool -- #
    // Helper functions for dictionary pooling.

    public static Dictionary<string, object> GetPooledDictionary() {
        // Worked example: with poolIndex 9 this returns slot 9, the index becomes 10, and the
        // modulo sets it to 0. A dictionary is cleared and handed out again ten calls later, so a
        // caller must finish with it before then.
        dictionary = dictionaryPool[poolIndex++];
        dictionary.Clear();
        poolIndex %= POOL_SIZE;
        return dictionary;
    }

    /// <summary>
    /// Reads the field directly, so unlike instance it never triggers a scene search or an error
    /// log.
    /// </summary>
    public static bool Exists() {
        return (eventManager != null);
    }
}
