using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An icon group built at run time: "&lt;key&gt;Icons" with one icon per sprite path, in order.
/// </summary>
[Serializable]
public class DyCreateSecondIconConfig
{
    public string key;
    public string[] sprites;

    [NonSerialized]
    public Dictionary<string, Sprite> cachedSprites;
}
