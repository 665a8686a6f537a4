using UnityEngine;
using UnityEngine.UI;

public static class DyIcons
{
    const float iconSize = 140;

    /// <summary>
    /// Builds a group like a hand-made one: a ToggleGroup whose children, top to bottom, are
    /// toggles (laid out by the group) with a ToolIconButton and an "Icon" image.
    /// </summary>
    public static GameObject CreateIcons(DyCreateSecondIconConfig config, Transform parent)
    {
        var group = NewRect(config.key + "Icons", parent);
        group.sizeDelta = new Vector2(iconSize, iconSize * config.sprites.Length);
        group.gameObject.AddComponent<VerticalLayoutGroup>();
        var toggleGroup = group.gameObject.AddComponent<ToggleGroup>();
        for (int i = 0; i < config.sprites.Length; i++)
        {
            var icon = NewRect(config.key + i, group);
            icon.sizeDelta = new Vector2(iconSize, iconSize);
            icon.gameObject.AddComponent<Image>().color = Color.clear;
            icon.gameObject.AddComponent<Toggle>().group = toggleGroup;
            icon.gameObject.AddComponent<ToolIconButton>();
            var image = NewRect("Icon", icon).gameObject.AddComponent<Image>();
            image.sprite = config.cachedSprites[config.sprites[i]];
            image.raycastTarget = false;
        }
        return group.gameObject;
    }

    static RectTransform NewRect(string name, Transform parent)
    {
        var rect = new GameObject(name).AddComponent<RectTransform>();
        rect.SetParent(parent);
        rect.localScale = Vector3.one;
        rect.localPosition = Vector3.zero;
        return rect;
    }
}
