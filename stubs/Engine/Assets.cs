// Stand-in for the game engine's asset and audio types (not the real engine library): textures,
// sprites, audio clips and an audio source whose play position advances with the frames.
namespace UnityEngine
{
    /// <summary>Base of textures.</summary>
    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public virtual int width
        {
            get { return m_Width; }
        }

        public virtual int height
        {
            get { return m_Height; }
        }
    }

    /// <summary>A texture of a given size; its pixels are not kept.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    /// <summary>An image cut from a texture.</summary>
    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;

        Sprite()
        {
        }

        public Texture2D texture
        {
            get { return m_Texture; }
        }

        public Rect rect
        {
            get { return m_Rect; }
        }

        /// <summary>A sprite showing rect of texture; the pivot is not kept.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.m_Texture = texture;
            s.m_Rect = rect;
            return s;
        }
    }

    /// <summary>Audio data; only its name and length are kept.</summary>
    public sealed class AudioClip : Object
    {
        int m_Samples;
        int m_Frequency;
        float m_Length = -1f;

        AudioClip()
        {
        }

        /// <summary>Length in seconds (samples / frequency).</summary>
        public float length
        {
            get
            {
                if (m_Length >= 0f) return m_Length;
                return m_Frequency <= 0 ? 0f : (float)m_Samples / m_Frequency;
            }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Samples = lengthSamples;
            clip.m_Frequency = frequency;
            return clip;
        }

        /// <summary>A clip of exactly that many seconds, as JsonUtility reads them (44.1 kHz mono).</summary>
        internal static AudioClip CreateWithLength(string name, float seconds)
        {
            const int frequency = 44100;
            AudioClip clip = Create(name, (int)System.Math.Round(seconds * frequency), 1, frequency, false);
            clip.m_Length = seconds;
            return clip;
        }
    }

    /// <summary>
    /// Plays a clip. Nothing is heard; while playing, time advances each frame by deltaTime × pitch
    /// and playback stops at the clip's end unless it loops.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        float m_Time;
        bool m_Playing;
        bool m_Paused;
        float m_Volume = 1f;
        float m_Pitch = 1f;
        float m_PanStereo;

        internal AudioSource()
        {
        }

        public bool loop;

        /// <summary>Setting another clip stops playback and rewinds.</summary>
        public AudioClip clip
        {
            get { return m_Clip; }
            set
            {
                if ((object)m_Clip == (object)value) return;
                m_Clip = value;
                m_Playing = false;
                m_Paused = false;
                m_Time = 0f;
            }
        }

        /// <summary>Play position in seconds, kept within the clip.</summary>
        public float time
        {
            get { return m_Time; }
            set
            {
                if (m_Clip == null)
                {
                    m_Time = 0f;
                    return;
                }
                m_Time = Mathf.Clamp(value, 0f, m_Clip.length);
            }
        }

        public bool isPlaying
        {
            get { return m_Playing; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = Mathf.Clamp(value, -3f, 3f); }
        }

        public float panStereo
        {
            get { return m_PanStereo; }
            set { m_PanStereo = Mathf.Clamp(value, -1f, 1f); }
        }

        /// <summary>
        /// Starts playing from the current time (a set time is kept; a playing source restarts at 0).
        /// Without a clip nothing plays; a disabled source logs a warning.
        /// </summary>
        public void Play()
        {
            if (m_Clip == null) return;
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (m_Playing || m_Time >= m_Clip.length) m_Time = 0f;
            m_Playing = true;
            m_Paused = false;
        }

        public void Pause()
        {
            if (!m_Playing) return;
            m_Playing = false;
            m_Paused = true;
        }

        public void UnPause()
        {
            if (!m_Paused) return;
            m_Paused = false;
            m_Playing = true;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
        }

        internal override void OnEngineDisable()
        {
            Stop();
        }

        /// <summary>Moves the play position on by one frame.</summary>
        internal void Advance(float deltaTime)
        {
            if (!m_Playing || m_Clip == null) return;
            float length = m_Clip.length;
            m_Time += deltaTime * m_Pitch;
            if (m_Time >= length || m_Time < 0f)
            {
                if (loop && length > 0f)
                {
                    m_Time %= length;
                    if (m_Time < 0f) m_Time += length;
                }
                else
                {
                    Stop();
                }
            }
        }
    }
}
