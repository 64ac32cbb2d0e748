/*
 * Plays a click sound for a left or right arrow, then invokes goToTimeEvent with 0 for LEFT or 1
 * for RIGHT shortly before the sound ends. The pause flag is set and the pause event is raised
 * before the sound starts. A second click stops the running coroutine and starts a new one, so
 * only one jump is pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ArrowButton : MonoBehaviour
{
    public enum Direction { LEFT, RIGHT};

    [SerializeField]
    private AudioSource source;
    public Direction direction;

    private void OnEnable()
    {
        SetVolume();
    }

    private void SetVolume()
    {
        source.volume = Settings.sfxVolume;
    }

    Coroutine clickRoutine;

    public void OnPointerClick()
    {
        if (clickRoutine != null)
        {
            StopCoroutine(clickRoutine);
        }
        clickRoutine = StartCoroutine(Click());
    }

    IEnumerator Click()
    {
        Settings.isPaused = true;
        EventManager.pauseEvent.Invoke(0, PauseCaller.ArrowButton);
        source.Play();
        // Waits 0.3 s less than the clip, e.g. a 1.0 s clip leads to the jump after 0.7 s.
        yield return new WaitForSeconds(source.clip.length - 0.3f);

        if(direction == Direction.LEFT)
        {
            EventManager.goToTimeEvent.Invoke(0, GoToNodeCaller.ArrowButton);

        }
        else
        {
            EventManager.goToTimeEvent.Invoke(1, GoToNodeCaller.ArrowButton);

        }
    }
   
}
