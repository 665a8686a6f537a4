using System;
using System.Collections;
using System.IO;
using UnityEngine;

public static class SpriteLoader
{
    public enum ResourceType
    {
        StreamingAssets,
    }

    /// <summary>
    /// Reads the image under the streaming-assets folder into a sprite on the next frame; a missing
    /// file gives the blank sprite that Resources has for its path.
    /// </summary>
    public static IEnumerator LoadTexture(ResourceType type, string path, Action<Sprite> done)
    {
        yield return null;
        var file = Path.Combine(Application.streamingAssetsPath, path);
        Sprite sprite;
        if (File.Exists(file))
        {
            var texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(file));
            sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
        else
        {
            sprite = Resources.Load<Sprite>(path);
        }
        done(sprite);
    }
}
