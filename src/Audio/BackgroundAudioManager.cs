/*
 * Plays timed background audio from a table of AudioData entries whose start and end times are
 * compared with BaseNodePlayer.PlayTime. SetData loads the table, and Update calls SyncAudioClip
 * every frame; that method asks ShouldFade whether the current entry still applies and, if not,
 * picks a new id and either switches the clip through ChangeClip or fades out. Two child
 * AudioSources take turns through sourceIndex, so CrossFade can raise one while lowering the
 * other. The fade, cross-fade and pitch coroutines share fadeTime, the flags and the source index,
 * and SyncTime seeks non-looping clips to the clock.
 */
using Data;
using Player;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Audio
{
    public class BackgroundAudioManager : MonoBehaviour
    {
        public VolumeType volumeType;
        /// <summary>
        /// Entries keyed by AudioData.id, filled only by SetData; while it is empty, Update and
        /// SyncTime do nothing.
        /// </summary>
        Dictionary<int, AudioData> audioDic = new Dictionary<int, AudioData>();
        /// <summary>
        /// Child sources; CrossFade, ForceCompleteCrossFade and DoMatrix pair index 0 with index 1,
        /// so at least two are needed.
        /// </summary>
        AudioSource[] sources;
        /// <summary>
        /// Index of the source treated as current; CrossFade switches it to the incoming source as
        /// soon as the fade starts.
        /// </summary>
        int sourceIndex = 0;
        /// <summary>
        /// Id of the chosen entry; it keeps its old value when no entry covers the play time, so
        /// readers check ContainsKey first.
        /// </summary>
        int audioDataId;
        /// <summary>
        /// Duration shared by the FadeIn, FadeOut and CrossFade coroutines, set just before they
        /// start.
        /// </summary>
        float fadeTime = 0f;
        Coroutine crossFadeRoutine = null;
        Coroutine fadeOutRoutine = null;
        Coroutine fadeInRoutine = null;
        Coroutine matrixRoutine = null;
        bool isCrossFading = false;
        /// <summary>
        /// Keeps SyncAudioClip from restarting a fade-out every frame; ChangeClip and FadeIn(float)
        /// clear it.
        /// </summary>
        bool isFadingOut = false;

        private void Awake()
        {
            sources = GetComponentsInChildren<AudioSource>();
        }

        private void OnEnable()
        {
            EventManager.onSliderValueChange.AddListener(OnSettingsChange);
        }

        private void OnDisable()
        {
            EventManager.onSliderValueChange.RemoveListener(OnSettingsChange);
        }

        void OnSettingsChange(SliderType slider, float val)
        {
            // CrossFade writes both volumes itself every frame, so slider changes are applied only
            // to a playing source outside a cross-fade.
            if (sources[sourceIndex].isPlaying == false) return;
            if (isCrossFading) return;
            // A slider affects only a manager of the matching type, e.g. the MUSIC slider changes
            // a Music manager but not an SFX one.
            if ((slider == SliderType.SFX && volumeType == VolumeType.SFX) || (slider == SliderType.MUSIC && volumeType == VolumeType.Music))
            {
                sources[sourceIndex].volume = Settings.GetVolume(volumeType);
            }
        }

        /// <summary>
        /// Seeks the current non-looping clip to the clock minus the entry's start, e.g. PlayTime
        /// 12 with startTime 10 gives time 2; when the clip is shorter than that, the position is
        /// held 0.001 seconds before its end so it stays inside the clip.
        /// </summary>
        public void SyncTime()
        {
            if (SliderController.changing) return;
            if (audioDic.Count == 0) return; // do nothing if there's no background music

            #region calculate clip and start time
            SyncAudioClip();
            if (audioDic.ContainsKey(audioDataId) == false) return;
            if (audioDic[audioDataId].isLoop) return;
            if (sources[sourceIndex].clip == null) return;
            float targetTime = BaseNodePlayer.PlayTime - audioDic[audioDataId].startTime;
            if (!Mathf.Approximately(targetTime, sources[sourceIndex].time))
            {
                if (sources[sourceIndex].clip.length > targetTime)
                {
                    // A stopped source is started before seeking, so it resumes at the target
                    // time.
                    if (sources[sourceIndex].isPlaying == false)
                    {
                        sources[sourceIndex].Play();
                    }
                    sources[sourceIndex].time = targetTime;
                }
                else
                {
                    sources[sourceIndex].time = sources[sourceIndex].clip.length - 0.001f;
                }
            }
            #endregion
        }

        /// <summary>
        /// Replaces the table. An id that is already present makes Dictionary.Add throw, and the
        /// empty catch skips that entry, so the first entry with an id is kept. A clip is then
        /// chosen at once instead of on the next Update.
        /// </summary>
        public void SetData(AudioData[] audioData)
        {
            audioDic.Clear();
            for (int i = 0; i < audioData.Length; i++)
            {
                try
                {
                    audioDic.Add(audioData[i].id, audioData[i]);
                }
                catch (Exception)
                {

                }
            }
            SyncAudioClip();
        }

        private void Update()
        {
            if (audioDic.Count == 0) return; // do nothing if there's no background music
            SyncAudioClip();
        }

        void SyncAudioClip()
        {
            // Nothing is reselected while a slider is being dragged.
            if (SliderController.changing) return;

            #region select the clip to use
            if (ShouldFade()) // if current audio clip should not be used
            {
                // Looks for an entry with startTime <= PlayTime < endTime; when several overlap,
                // the last in enumeration order wins.
                foreach (var item in audioDic)
                {
                    if (BaseNodePlayer.PlayTime < item.Value.endTime)
                    {
                        if (BaseNodePlayer.PlayTime >= item.Value.startTime)
                        {
                            audioDataId = item.Key;
                        }
                    }
                }
                if (audioDic.ContainsKey(audioDataId) == false)
                {
                    // With no entry for the chosen id, the music fades out over 3 seconds, started
                    // once rather than every frame.
                    if (!isFadingOut) FadeOut(3f);
                }
                else
                {
                    ChangeClip();
                }
            }
            #endregion
        }

        /// <summary>
        /// Applies the chosen entry's loop flag to the current source, then returns early if the
        /// clip name already matches, so a playing clip is not restarted. Otherwise it cross-fades
        /// over the entry's fadeTime, or switches directly and fades in over whatever fadeTime was
        /// set last.
        /// </summary>
        void ChangeClip()
        {
            isFadingOut = false;
            sources[sourceIndex].loop = audioDic[audioDataId].isLoop;
            if (sources[sourceIndex].clip != null)
            {
                if (audioDic[audioDataId].clip.name == sources[sourceIndex].clip.name) return;
            }
            if (audioDic[audioDataId].crossFade)
            {
                fadeTime = audioDic[audioDataId].fadeTime;
                // A running cross-fade is stopped and, if it is still mid-fade, jumped to its end
                // state, so the new one starts from a single audible source.
                if (crossFadeRoutine != null)
                {
                    StopCoroutine(crossFadeRoutine);
                    if (isCrossFading)
                    {
                        ForceCompleteCrossFade();
                    }
                }
                crossFadeRoutine = StartCoroutine(CrossFade(audioDic[audioDataId].clip));
            }
            else
            {
                sources[sourceIndex].clip = audioDic[audioDataId].clip;
                sources[sourceIndex].Play();
                if (fadeOutRoutine != null) StopCoroutine(fadeOutRoutine);
                if (fadeInRoutine != null) StopCoroutine(fadeInRoutine);
                fadeInRoutine = StartCoroutine(FadeIn());
            }
        }

        /// <summary>
        /// Lowers the current source linearly from its starting volume to zero over fadeTime, e.g.
        /// 0.8 over 2 seconds is 0.4 after 1 second; the volume ends at zero in every case.
        /// </summary>
        IEnumerator FadeOut()
        {
            float curVolume = sources[sourceIndex].volume;
            float timer = 0f;
            if (sources[sourceIndex].isPlaying == true && curVolume > 0f)
            {
                while (timer < fadeTime)
                {
                    if (Settings.isPaused) yield return null;
                    sources[sourceIndex].volume = Mathf.Lerp(curVolume,
                        0f, timer / fadeTime);
                    timer += Time.deltaTime;
                    yield return null;
                }
            }

            sources[sourceIndex].volume = 0f;
        }

        /// <summary>
        /// Raises the current source from zero to the Settings volume, reading the target again
        /// each frame so slider changes are followed.
        /// </summary>
        IEnumerator FadeIn()
        {
            float timer = 0f;
            while (timer < fadeTime)
            {
                sources[sourceIndex].volume = Mathf.Lerp(0f,
                    Settings.GetVolume(volumeType), timer / fadeTime);
                timer += Time.deltaTime;
                yield return null;
            }
            sources[sourceIndex].volume = Settings.GetVolume(volumeType);
        }

        IEnumerator FadeInAndOut()
        {
            yield return null;
        }

        /// <summary>
        /// Points sourceIndex at the other source first, so volume updates and SyncTime act on the
        /// incoming clip during the fade. The new clip starts at time zero and rises while the old
        /// one falls; ForceCompleteCrossFade then stops the old source.
        /// </summary>
        IEnumerator CrossFade(AudioClip newClip)
        {
            isCrossFading = true;
            int otherIndex = sourceIndex == 0 ? 1 : 0;
            int curIndex = sourceIndex;
            sourceIndex = otherIndex;
            float timer = 0f;
            sources[otherIndex].clip = newClip;
            sources[otherIndex].time = 0f;
            sources[otherIndex].Play();
            sources[otherIndex].loop = audioDic[audioDataId].isLoop;
            float curVolume = sources[curIndex].volume;
            while (timer < fadeTime)
            {
                if (Settings.isPaused)
                {
                    if (!audioDic[audioDataId].isLoop) yield return null;
                }
                sources[otherIndex].volume = Mathf.Lerp(0f,
                    Settings.GetVolume(volumeType), timer / fadeTime);
                sources[curIndex].volume = Mathf.Lerp(curVolume,
                    0f, timer / fadeTime);
                timer += Time.deltaTime;
                yield return null;
            }
            ForceCompleteCrossFade();
        }

        /// <summary>
        /// Sets the finished cross-fade state and depends on sourceIndex already naming the
        /// incoming source: that source gets the full Settings volume, and the other is silenced
        /// and stopped.
        /// </summary>
        void ForceCompleteCrossFade()
        {
            int otherIndex = sourceIndex == 0 ? 1 : 0;
            sources[sourceIndex].volume = Settings.GetVolume(volumeType);
            sources[otherIndex].volume = 0f;
            sources[otherIndex].Stop();
            isCrossFading = false;
        }

        /// <summary>
        /// Does nothing unless a clip is playing. It ends any cross-fade immediately and stops the
        /// other fades, so only one coroutine writes the volume.
        /// </summary>
        public void FadeIn(float howLong)
        {
            if (!sources[sourceIndex].isPlaying || sources[sourceIndex].clip == null) return;
            if (crossFadeRoutine != null)
            {
                StopCoroutine(crossFadeRoutine);
                ForceCompleteCrossFade();
            }
            if (fadeOutRoutine != null) StopCoroutine(fadeOutRoutine);
            if (fadeInRoutine != null) StopCoroutine(fadeInRoutine);
            isFadingOut = false;
            fadeTime = howLong;
            fadeInRoutine = StartCoroutine(FadeIn());
        }

        /// <summary>
        /// Has the same guards as FadeIn(float); isFadingOut stays true until ChangeClip or
        /// FadeIn(float) clears it.
        /// </summary>
        public void FadeOut(float howLong)
        {
            if (!sources[sourceIndex].isPlaying || sources[sourceIndex].clip == null) return;
            if (crossFadeRoutine != null)
            {
                StopCoroutine(crossFadeRoutine);
                ForceCompleteCrossFade();
            }
            if (fadeOutRoutine != null) StopCoroutine(fadeOutRoutine);
            if (fadeInRoutine != null) StopCoroutine(fadeInRoutine);
            fadeTime = howLong;
            isFadingOut = true;
            fadeOutRoutine = StartCoroutine(FadeOut());
        }

        /// <summary>
        /// Cancels the pitch ramp and puts both sources back to normal pitch.
        /// </summary>
        public void StopMatrix()
        {
            if (matrixRoutine != null) StopCoroutine(matrixRoutine);
            foreach (var item in sources)
            {
                item.pitch = 1f;
            }
        }

        public void Matrix(float matrixTime, bool isReverse)
        {
            if (matrixRoutine != null) StopCoroutine(matrixRoutine);
            matrixRoutine = StartCoroutine(DoMatrix(matrixTime, isReverse));
        }

        /// <summary>
        /// Moves both sources' pitch together, from 1 toward 0, or from 0 toward 1 when isReverse
        /// is set. Each frame closes deltaTime*3 of the remaining gap (0.05 at 60 fps), so the
        /// pitch eases in and is set exactly to the target at the end.
        /// </summary>
        IEnumerator DoMatrix(float time, bool isReverse)
        {
            float timer = 0f;
            float targetPitch = isReverse ? 1f : 0f;
            int otherIndex = sourceIndex == 0 ? 1 : 0;
            sources[sourceIndex].pitch = isReverse ? 0f : 1f;
            sources[otherIndex].pitch = sources[sourceIndex].pitch;
            while (timer < time)
            {
                sources[sourceIndex].pitch = Mathf.Lerp(sources[sourceIndex].pitch, targetPitch, Time.deltaTime * 3);
                sources[otherIndex].pitch = sources[sourceIndex].pitch;
                timer += Time.deltaTime;
                yield return null;
            }
            sources[sourceIndex].pitch = targetPitch;
            sources[otherIndex].pitch = sources[sourceIndex].pitch;
        }

        /// <summary>
        /// Returns true when the clip should be replaced: there is no clip, there is no entry for
        /// the id, the time falls outside startTime &lt;= PlayTime &lt; endTime, or the source is
        /// stopped. For example, an entry spanning 10 to 20 at PlayTime 20 returns true.
        /// </summary>
        public bool ShouldFade()
        {
            if (sources[sourceIndex].clip == null) return true;
            if (audioDic.ContainsKey(audioDataId))
            {
                if (BaseNodePlayer.PlayTime < audioDic[audioDataId].endTime)
                {
                    if (BaseNodePlayer.PlayTime >= audioDic[audioDataId].startTime)
                    {
                        if (sources[sourceIndex].isPlaying == true)
                        {
                            return false;
                        }
                        else return true;
                    }
                }
                return true;
            }
            else return true;
        }
    }
}
