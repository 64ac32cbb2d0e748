using UnityEngine;

namespace Data
{
    /// <summary>
    /// One row of the story: text, choice, image or ending. Ids are unique across the book;
    /// index is the row's cell in the NodePool.
    /// </summary>
    [System.Serializable]
    public class Node
    {
        public int id;
        public int index;
        public NodeType nodeType;
        public string content;
        public string characterName;
        public bool showCharactername;
        /// <summary>
        /// Story time in seconds at which the row appears.
        /// </summary>
        public float appearTime;
        /// <summary>
        /// One entry per whitespace-separated word of content, in order.
        /// </summary>
        public Word[] words = new Word[0];
        public Path[] paths = new Path[0];
        public ItemRequirement requirement = new ItemRequirement();
        public AudioClip voiceClip;
        public Sprite avatar;
        public Sprite avatarPressed;
        public Sprite frame;
        public Sprite pressedFrame;
        public CharacterLocation location;
        public Color color = Color.black;
        /// <summary>
        /// Sprite width as a share of the short screen side.
        /// </summary>
        public float spriteSize;
        public int unlockImageId;
    }
}
