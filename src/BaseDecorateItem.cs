/*
 * Holds the inspector references of one decoratable item: its painter, sprites, colour and pattern
 * slots, sticker container and paint area.
 */
using Bone2D;
using UnityEngine;

public class BaseDecorateItem : MonoBehaviour
{
    public RenderTexturePainter mainPaint;
    public SpriteRenderer baseDisplay;
    public Slot colorSlot;
    public Slot patternSlot;
    public SpriteRenderer pattern;
    public Transform stickerContainer;
    public Collider2D paintArea;
}
