/*
 * Plays sound through the attached AudioSource, either at once or from a queue of clips and float
 * silences that Update drains one item at a time whenever nothing is playing and playback is not
 * paused. Volume follows Settings.GetVolume for this manager's volumeType and is refreshed on
 * enable and on every slider change event. Fades, delayed pause and resume, and pitch ramps run as
 * coroutines whose handles are kept, so starting one cancels the running one of its kind. Stop
 * empties the queue and raises OnAudioFinished with the current clip's name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Audio
{
    [RequireComponent (typeof (AudioSource))]
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Non-generic queue holding AudioClip items to play and float items giving seconds of
        /// silence between them.
        /// </summary>
        Queue queue = new Queue();

        public AudioEvent OnAudioFinished = new AudioEvent();
        public AudioEvent OnAudioStart = new AudioEvent();
    [HideInInspector]public VolumeType volumeType;

        /// <summary>
        /// Seconds of queued silence still to wait; it only counts down while Settings.isPaused is
        /// false.
        /// </summary>
        private float pausedTime;
        private bool isLoop;
        /// <summary>
        /// Set by the delayed pause coroutine; while true, Update leaves the queue alone.
        /// </summary>
        private bool isPaused;
        [HideInInspector]public AudioSource audioSource;
        private Coroutine pauseRoutine, resumeRoutine, matrixRoutine, fadeInRoutine, fadeOutRoutine;
        private void Awake() {
            //get the audioSource component
            audioSource = GetComponent<AudioSource>();
        }
        private void OnEnable() {
            EventManager.onSliderValueChange.AddListener(OnSettingsChange);
            // The slider listener is removed while disabled, so changes made meanwhile are picked
            // up here.
            audioSource.volume = Settings.GetVolume(volumeType);
        }
        private void OnDisable() {
            EventManager.onSliderValueChange.RemoveListener(OnSettingsChange);
        }
        /// <summary>
        /// The slider type and value are ignored; volume is re-read for this manager's own
        /// volumeType, so any slider change refreshes it.
        /// </summary>
        void OnSettingsChange(SliderType sliderType, float val) {
            audioSource.volume = Settings.GetVolume(volumeType);
        }
         //plays the target clip
        public void PlayAudio(AudioClip clip) {
            // Stops fade coroutines so they no longer change the volume while the new clip plays.
            // The queue is untouched, so if clip is null, Update carries on with queued items next
            // frame.
            StopFade();
            if (audioSource.isPlaying) 
                audioSource.Stop();
            audioSource.clip = clip;
            if (clip != null) {
                audioSource.time = 0;
                audioSource.Play();
            }
        }

        /// <summary>
        /// Handles at most one queue item per frame. With queue [clipA, 2f, clipB]: A plays; once
        /// it ends, 2 goes into pausedTime and counts down for about two seconds, then B plays.
        /// </summary>
        void Update() {
            //if the audio is still playing or paused, do nothing
            if (audioSource.isPlaying || isPaused) return;
            //if a silence is pending and the game is not paused, count it down and return
            if (pausedTime > 0 && !Settings.isPaused) {
                pausedTime -= Time.deltaTime;
                return;
            }
            //if theres anything in the queue, peek to see if its silence or a clip
            if (queue.Count > 0) {
                if (queue.Peek() is AudioClip) {
                    //if its a clip, play it
                    audioSource.clip = (AudioClip)queue.Dequeue();
                    // A null clip is dequeued but not played, and the next frame moves on.
                    if (audioSource.clip != null) {
                        audioSource.time = 0;
                        audioSource.Play();
                    }
                }
                else if (queue.Peek() is float) {
                    //if its silence just add the pausedtime
                    pausedTime = (float)queue.Dequeue();
                }
                else if (queue.Peek() is string) {

                }
                else {
                    // Items of any other type are dropped.
                    queue.Dequeue();
                }
            }
        }
        public void Stop() {
            if (audioSource.clip != null)
                OnAudioFinished?.Invoke(volumeType, audioSource.clip.name);
            queue.Clear();
            audioSource.Stop();
            
        }

        public AudioClip CurClip() {
            return audioSource.clip;
        }
        /// <summary>
        /// Cancels a pitch ramp and restores normal pitch first. A clip must be assigned because
        /// its length is read; with a 10 s clip, GoTo(12) calls Stop, which clears the queue.
        /// </summary>
        public void GoTo(float time) {
            if (matrixRoutine != null)
                StopCoroutine(matrixRoutine);
            audioSource.pitch = 1;
            if (time < audioSource.clip.length)
            {
                audioSource.time = time;
                if (!audioSource.isPlaying)
                    audioSource.Play();
            }
            else
            {
                Stop();
                return;
            }
        }
        /// <summary>
        /// Stop raises OnAudioFinished for the previous clip; restoring the settings volume undoes
        /// an earlier fade-out, and zeroing pausedTime drops any pending silence.
        /// </summary>
        public void PlayImmediately(AudioClip clip) {

            //clear the queue
            Stop();
            audioSource.volume = Settings.GetVolume(volumeType);
            audioSource.clip = clip;
            audioSource.time = 0;
            pausedTime = 0;
            audioSource.Play();
        }
        public void EnqueueAudio(AudioClip clip) {
            //enqueue the audio clip
            queue.Enqueue(clip);
        }

        /// <summary>
        /// Counts the remaining time of the playing clip plus everything queued, ignoring pitch and
        /// pausedTime. A 10 s clip at 4 s with queue [3 s clip, 1.5f] gives 6 + 3 + 1.5 = 10.5.
        /// </summary>
        public float GetTime() {
            float time = 0;
            if (audioSource.isPlaying) {
                time += audioSource.clip.length;
                time -= audioSource.time;
            }
            foreach (object obj in queue) {
                if (obj is AudioClip) {
                    AudioClip clip = (AudioClip)obj;
                    time += clip.length;
                }
                else if (obj is float) {
                    float silence = (float)obj;
                    time += silence;
                }
            }
            return time;
        }
        /// <summary>
        /// Both routines are cancelled so the latest pause or resume call wins; fadeTime only
        /// delays the pause and leaves volume unchanged.
        /// </summary>
        public void Pause(float fadeTime = 0) {
            if (pauseRoutine != null)
                StopCoroutine(pauseRoutine);
            if (resumeRoutine != null)
                StopCoroutine(resumeRoutine);

            pauseRoutine = StartCoroutine(DelayPause(fadeTime));
        }
        public void Resume(float resumeTime = 0) {
            if (pauseRoutine != null)
                StopCoroutine(pauseRoutine);
            if (resumeRoutine != null)
                StopCoroutine(resumeRoutine);

            resumeRoutine = StartCoroutine(DelayResume(resumeTime));
        }
        IEnumerator DelayPause(float time) {
            yield return new WaitForSeconds(time);
            audioSource.Pause();
            isPaused = true;
        }
        IEnumerator DelayResume(float time) {
            yield return new WaitForSeconds(time);
            isPaused = false;
            if (audioSource.clip != null)
                audioSource.UnPause();
        }

        public void Matrix(float matrixTime, bool isReverse) {
            if (matrixRoutine != null)
                StopCoroutine(matrixRoutine);
            matrixRoutine = StartCoroutine(DoMatrix(matrixTime, isReverse));
        }

        /// <summary>
        /// Each frame pitch moves deltaTime*3 of the remaining gap toward the target, easing out.
        /// Forward at 60 fps over 1 s: about 0.95^60 ≈ 0.046, then snapped to 0.
        /// </summary>
        IEnumerator DoMatrix(float time, bool isReverse) {
            float timer = 0;
            float targetPitch = isReverse ? 1 : 0;
            audioSource.pitch = isReverse ? 0 : 1;
            while (timer < time) {
                audioSource.pitch = Mathf.Lerp(audioSource.pitch, targetPitch, Time.deltaTime * 3);
                timer += Time.deltaTime;
                yield return null;
            }
            audioSource.pitch = targetPitch;
        }

        public void FadeOut(float howLong, bool stopUponComplete) {
            StopFade();
            // A zero duration sets the volume at once; a negative one starts a coroutine whose
            // loop never runs, reaching the same end.
            if (howLong == 0) {
                audioSource.volume = 0;
                if (stopUponComplete)
                    Stop();
                return;
            }

            fadeOutRoutine = StartCoroutine(fadeOut(howLong, stopUponComplete));
        }
        public void FadeIn(float howLong) {
            StopFade();
            if (howLong == 0) {
                audioSource.volume = Settings.GetVolume(volumeType);
                return;
            }
            fadeInRoutine = StartCoroutine(fadeIn(howLong));
        }

        IEnumerator fadeOut(float howLong, bool stopUponComplete) {
            float timer = howLong;
            while (timer > 0) {
                // The start volume is re-read every frame, so a settings change mid-fade is
                // followed. With howLong 2 and timer 1.5, t is 0.25, giving 75% of the settings
                // volume.
                audioSource.volume = Mathf.Lerp(Settings.GetVolume(volumeType), 0, (howLong - timer) / howLong);
                timer -= Time.deltaTime;
                yield return null;
            }
            audioSource.volume = 0;
            if (stopUponComplete)
                Stop();
        }
        IEnumerator fadeIn(float howLong) {
            float timer = howLong;
            while (timer > 0)
            {
                audioSource.volume = Mathf.Lerp(0, Settings.GetVolume(volumeType), (howLong - timer) / howLong);
                timer -= Time.deltaTime;
                yield return null;
            }
            audioSource.volume = Settings.GetVolume(volumeType);
        }
        /// <summary>
        /// The volume stays wherever the stopped fade left it.
        /// </summary>
        public void StopFade() {
            if (fadeInRoutine != null)
                StopCoroutine(fadeInRoutine);
            if (fadeOutRoutine != null)
                StopCoroutine(fadeOutRoutine);
        }

        /// <summary>
        /// Keeps AudioSource.loop in step; while a looping clip plays, isPlaying stays true, so the
        /// queue does not advance.
        /// </summary>
        public bool IsLoop {
            get {
                return isLoop;
            }
            set {
                isLoop = value;
                audioSource.loop = value;
            }
        }
    }
}
