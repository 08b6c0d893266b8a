// Stand-in for UnityEngine's assets and simple components: Texture/Texture2D/Sprite (blank placeholders with a
// name and size), Resources, AudioClip/AudioSource (no device), Camera, CanvasGroup, Animation, ParticleSystem/Particle.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public int width
        {
            get { return m_Width; }
        }

        public int height
        {
            get { return m_Height; }
        }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public sealed class Sprite : Object
    {
        private Rect m_Rect;

        public Rect rect
        {
            get { return m_Rect; }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { m_Rect = rect, name = texture == null ? string.Empty : texture.name };
        }
    }

    public sealed class AudioClip : Object
    {
    }

    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> s_Loaded = new Dictionary<(string, Type), Object>();

        // A blank placeholder named after the path (the same one for the same path), or null for other kinds.
        public static T Load<T>(string path) where T : Object
        {
            Object o;
            if (!s_Loaded.TryGetValue((path, typeof(T)), out o) || o == null)
            {
                if (typeof(T) == typeof(Sprite))
                    o = Sprite.Create(new Texture2D(1, 1) { name = path }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
                else if (typeof(T) == typeof(Texture2D) || typeof(T) == typeof(Texture))
                    o = new Texture2D(1, 1) { name = path };
                else if (typeof(T) == typeof(AudioClip))
                    o = new AudioClip { name = path };
                else
                    return null;
                s_Loaded[(path, typeof(T))] = o;
            }
            return (T)o;
        }
    }

    public class AudioSource : Behaviour
    {
        private AudioClip m_Clip;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        // There is no sound device: a clip plays nothing.
        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    public class Camera : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float m_Alpha = 1f;
        [SerializeField]
        private bool m_Interactable = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Math.Clamp(value, 0f, 1f); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }

    // Legacy animation: there are no clips, so Play starts nothing (as Unity without a default clip).
    public class Animation : Behaviour
    {
        public bool Play()
        {
            return false;
        }
    }

    public class ParticleSystem : Component
    {
    }

    // The legacy particle struct; src only declares an unused Particle[] field (PopupCardWheelManager.cs:40).
    public struct Particle
    {
    }
}
