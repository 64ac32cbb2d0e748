/*
 * Passes messages between game objects in two ways. Static typed UnityEvent fields can be invoked
 * or listened to directly by any code. A string-keyed table of parameterless UnityEvents is
 * reached through StartListening, StopListening and TriggerEvent. The table lives on the single
 * EventManager instance that Awake keeps alive across scene loads, so the string calls do nothing
 * until that Awake has run. Awake also keeps the screen from sleeping and turns on Firebase
 * analytics collection, and the small classes at the end give the typed events their argument
 * lists.
 */
using System.Collections.Generic;
using UnityEngine;
using MenuSystem;
using Player;
using UnityEngine.Events;
using static UnityEngine.UI.CanvasScaler;
using Firebase.Analytics;

public class EventManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first EventManager to wake. Later copies destroy their own game object.
    /// </summary>
    public static EventManager _Instance;
    /// <summary>
    /// The static events are created with the class and outlive scenes, so listeners must remove
    /// themselves, as BaseNodePlayer does in OnDisable.
    /// </summary>
    public static PlayerPauseEvent pauseEvent = new PlayerPauseEvent();
    public static BoolEvent checkPointEvent = new BoolEvent();
    public static BoolEvent settingsEvent = new BoolEvent();
    public static BoolEvent zoomEvent = new BoolEvent();
    public static GoToTimeEvent goToTimeEvent = new GoToTimeEvent();
    public static GoToIdEvent goToIdEvent = new GoToIdEvent();
    public static OnSliderValueChange onSliderValueChange = new OnSliderValueChange();
    public static OnToggleValueChange onToggleValueChange = new OnToggleValueChange();
    public static OnSliderCursorUp onSliderCursorUp = new OnSliderCursorUp();
    public static OnSliderCursorDown onSliderCursorDown = new OnSliderCursorDown();
    public static BoolEvent onBack = new BoolEvent();
    public static ColorEvent backgroundColorChange = new ColorEvent();
    public static ParentalGateEvent parentalGateEvent = new ParentalGateEvent();
    public static ShareEvent shareEvent = new ShareEvent();
	public static ChangePanelEvent changePanel = new ChangePanelEvent();
    public static PopUpEvent popUpEvent = new PopUpEvent();
    public static IntEvent popUpButton = new IntEvent();
    public static StringIntEvent onInitializePopUpButton = new StringIntEvent();
    public static FloatEvent onMatrix = new FloatEvent();
    public static SoundEvent soundEvent = new SoundEvent();
    public static ShowGalleryImageEvent galleryEvent = new ShowGalleryImageEvent();
    public static CharacterSoundEvent characterSoundEvent = new CharacterSoundEvent();
    /// <summary>
    /// Created only in the Awake that claims _Instance.
    /// </summary>
    private Dictionary<string, UnityEvent> eventDictionary;
    

    private void Awake(){
          if( _Instance == null ){
              _Instance = this;
              eventDictionary = new Dictionary<string, UnityEvent>();
              DontDestroyOnLoad(gameObject);
              Screen.sleepTimeout = SleepTimeout.NeverSleep;
              FirebaseAnalytics.SetAnalyticsCollectionEnabled(true); 
          }else{
              Destroy(gameObject);
          }
    }

    /// <summary>
    /// Creates the named event on first use, so listeners can subscribe before anything triggers
    /// it. Calls made before the instance exists are dropped, not queued.
    /// </summary>
    public static void StartListening(string eventName, UnityAction listener){
        if(_Instance == null) return;
        if(_Instance.eventDictionary == null) return;
        UnityEvent thisEvent;
        if(_Instance.eventDictionary.TryGetValue(eventName, out thisEvent)){
            thisEvent.AddListener(listener);
        }else{
            thisEvent = new UnityEvent();
            thisEvent.AddListener(listener);
            _Instance.eventDictionary.Add(eventName, thisEvent);
        }
    }

    public static void StopListening(string eventName, UnityAction listener){
        if(_Instance == null) return;

        UnityEvent thisEvent;
        if(_Instance.eventDictionary.TryGetValue(eventName, out thisEvent)){
            thisEvent.RemoveListener(listener);
        }
    }

    /// <summary>
    /// A name that never had a listener added is ignored.
    /// </summary>
    public static void TriggerEvent(string eventName){
        if(_Instance == null) return;
        UnityEvent thisEvent;
        if(_Instance.eventDictionary.TryGetValue(eventName, out thisEvent)){
            thisEvent.Invoke();
        }
    }
}

public class StringEvent : UnityEvent<string>{}
public class ColorEvent : UnityEvent<Color>{}

public class ShareEvent : UnityEvent<string, Sprite, string, Evmerex.Share.SharePlatform>{}

public class ParentalGateEvent : UnityEvent<bool, ParentalEventType>{}

public class ChangePanelEvent : UnityEvent<Sprite, Sprite>{}

/// <summary>
/// The params overload lets callers list button labels as separate arguments. It hides the base
/// Invoke instead of overriding it, so it applies only through a PopUpEvent reference.
/// </summary>
public class PopUpEvent : UnityEvent<string, Sprite, PopUpType, string[]>{
    public new void Invoke(string message, Sprite image, PopUpType popUpType, params string[] buttons){ base.Invoke(message, image, popUpType, buttons); }
}

public class IntEvent : UnityEvent<int>{}

public class StringIntEvent : UnityEvent<string, int>{}

public class FloatEvent : UnityEvent<float>{}

public class SoundEvent : UnityEvent<string, Audio.VolumeType>{}

public class ShowGalleryImageEvent : UnityEvent<Vector3, Vector2, Sprite>{}

public class CharacterSoundEvent : UnityEvent<string, Data.CharacterLocation>{}
