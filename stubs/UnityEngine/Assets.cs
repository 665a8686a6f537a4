// Stands in for UnityEngine's assets (Sprite, Texture2D, Material, AudioClip, AnimationClip, RuntimeAnimatorController).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        Color[] px;
        public int width { get; private set; }
        public int height { get; private set; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>
        /// Only PNG data is accepted here, and only its size is read, so the pixels stay default
        /// colors; Unity's LoadImage also takes JPG and decodes the image.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            px = null;
            return true;
        }

        Color[] Px => px ??= new Color[width * height];
        public Color GetPixel(int x, int y) => Px[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) Px[y * width + x] = color; }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        internal Vector2 pivot;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };

        internal Vector2[] Outline()
        {
            const float u = 100;
            float x0 = -pivot.x / u, y0 = -pivot.y / u, x1 = x0 + rect.width / u, y1 = y0 + rect.height / u;
            return new[] { new Vector2(x0, y0), new Vector2(x1, y0), new Vector2(x1, y1), new Vector2(x0, y1) };
        }
    }

    public class Material : Object
    {
        /// <summary>
        /// Does nothing here; Unity sets the named float property on the material.
        /// </summary>
        public void SetFloat(string name, float value) { }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AnimationClip : Object
    {
        internal float length { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        internal AnimationClip[] animationClips { get; set; }
    }
}
