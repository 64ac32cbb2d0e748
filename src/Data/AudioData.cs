using UnityEngine;

namespace Data
{
    /// <summary>
    /// A music or ambience clip for the story time from startTime (inclusive) to endTime
    /// (exclusive).
    /// </summary>
    [System.Serializable]
    public class AudioData
    {
        public int id;
        public AudioClip clip;
        public float startTime;
        public float endTime;
        public bool isLoop;
        public bool crossFade;
        public float fadeTime;
    }
}
