/*
 * Base for page managers, with empty hooks for subclasses to override.
 */
using System.Collections.Generic;
using UnityEngine;

public class BasePageManager : MonoBehaviour
{
    /// <summary>
    /// Static, so the sprite cache is shared by every page and outlives scene changes.
    /// </summary>
    public static Dictionary<string, Sprite> cachedSprite = new Dictionary<string, Sprite>();

    public bool preLoaded;

    protected virtual void Awake()
    {
    }

    protected virtual void Init()
    {
    }

    protected virtual void PreLoadComplete()
    {
    }

    protected virtual void OnLoadingRemoved()
    {
    }

    protected virtual void OnDestroy()
    {
    }
}
