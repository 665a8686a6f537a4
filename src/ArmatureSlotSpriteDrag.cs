/*
 * Lets a sprite stand in for its parent slot while dragged: on pick the slot's colour moves onto
 * this sprite and the slot turns clear. When the drag tweens back, the swap is undone.
 */
using Bone2D;
using UnityEngine;

public class ArmatureSlotSpriteDrag : MonoBehaviour
{
    public bool awake;
    public SpriteDragHoverListener hover;
    public Slot parentSlot;
    public Slot targetSlot;

    public bool DragEnable
    {
        set { GetComponent<SpriteDrag>().touchEnable = value; }
    }

    void Awake()
    {
        // Missing drag and hover components are added, so the object works with only this
        // component on it.
        if (!GetComponent<SpriteDrag>())
            gameObject.AddComponent<SpriteDrag>();
        hover = GetComponent<SpriteDragHoverListener>();
        if (!hover)
            hover = gameObject.AddComponent<SpriteDragHoverListener>();
        hover.callBack.OnPickEvent.AddListener(OnPick);
        if (!parentSlot)
            parentSlot = GetComponentInParent<Slot>();
        awake = true;
    }

    void OnPick(GameObject tool)
    {
        SpriteRenderer render = GetComponent<SpriteRenderer>();
        // The colour is captured at pick time, so the restore callback puts back exactly what was
        // hidden.
        Color slotColor = parentSlot.color;
        if (render)
            render.color = slotColor;
        parentSlot.color = Color.clear;
        GetComponent<SpriteDrag>().OnTweenBackActionOnce += (SpriteDrag drag) =>
        {
            if (render)
                render.color = Color.clear;
            parentSlot.color = slotColor;
        };
    }
}
