/*
 * Stand-in for the Unity engine, not Unity's code: vectors, colours, maths, assets that hold no
 * pixels or sound, and the attributes that the scripts carry.
 */
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 one { get { return new Vector2(1, 1); } }

        public static Vector2 operator *(Vector2 v, float d)
        {
            return new Vector2(v.x * d, v.y * d);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1, 1, 1, 1); } }
    }

    public struct Rect
    {
        public float width;
        public float height;
    }

    public static class Mathf
    {
        public static float Clamp01(float value)
        {
            return value < 0 ? 0 : value > 1 ? 1 : value;
        }

        public static float Round(float f)
        {
            return (float)Math.Round(f);
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// NextDouble never returns 1, so this value lies in [0, 1), unlike Unity, whose
        /// Random.value can return both 0 and 1.
        /// </summary>
        public static float value
        {
            get { lock (random) return (float)random.NextDouble(); }
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
    }

    public class Texture : Object
    {
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// Every argument is ignored and a new texture with no pixels comes back, unlike Unity,
        /// which hands out a texture of the asked size and format from a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return new RenderTexture();
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public class AudioSource : Behaviour
    {
        public bool mute { get; set; }
    }

    public sealed class ExecuteInEditMode : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
