using UnityEngine;

namespace Data
{
    /// <summary>
    /// A chapter's nodes and audio. With no voice track the chapter is read node by node from
    /// each node's voiceClip.
    /// </summary>
    [System.Serializable]
    public class Chapter
    {
        public int id;
        public string name;
        public Node[] nodes = new Node[0];
        public AudioClip voice;
        public AudioClip sfx;
        public AudioData[] ambience = new AudioData[0];
        public AudioData[] music = new AudioData[0];
        /// <summary>
        /// Length of the chapter's story time in seconds.
        /// </summary>
        public float totalPlayTime;
        public bool askRating;
    }
}
