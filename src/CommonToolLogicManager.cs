/*
 * Shared helpers that drive tool effects: fading slots, erasing alpha step by step, moving a tool
 * onto its current target, and playing an animation or a pour there. The move helpers need the
 * tool's currentCollider set and leave dragging disabled unless a later step re-enables it.
 */
using System;
using Bone2D;
using DG.Tweening;
using UnityEngine;

public class CommonToolLogicManager
{
    /// <summary>
    /// Settings for a pour: where the tool goes, how far it sways, which slot fades in, how long it
    /// takes, and callbacks at start and end.
    /// </summary>
    public class PourHandleConfig
    {
        public Vector3 handleMoveOffset;
        public Vector2 startOffset;
        public Vector2 endOffset;
        public Slot fadeSlot;
        public bool enableScaleSlot;
        public int horizontalMoveLoopCount;
        public float pourRotation;
        public float pourAnimTime;
        public string pourSoundName;
        public Action pourStartCallBack;
        public Action pourDoneCallBack;
    }

    static CommonToolLogicManager s_Instance;

    public static CommonToolLogicManager Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = new CommonToolLogicManager();
            return s_Instance;
        }
    }

    public static Tweener DOFadeSlot(Slot slot, Color to, float duration, Ease ease = Ease.OutQuad, TweenCallback complete = null)
    {
        Color from = slot.color;
        // The tween runs t from 0 to 1 and blends each channel from the colour at creation, so
        // fading from clear to white gives alpha 0.5 at the halfway point.
        Tweener tween = DOTween.To(() => 0f, t => slot.color = new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t), 1f, duration).SetEase(ease);
        if (complete != null)
            tween.OnComplete(complete);
        return tween;
    }

    public void HandleEraseSlot(CollisionTriggerTool tool, Action allDone, float step = 0.03f, bool disableCollider = true, bool showEffect = true)
    {
        // The current collider must be set, and its slot is found from it upward.
        Collider2D target = tool.currentCollider;
        Slot slot = target.GetComponentInParent<Slot>();
        Color color = slot.color;
        // Each call removes one step of alpha, so with step 0.03 a fully opaque slot clears after
        // about 34 calls.
        color.a = Math.Max(0, color.a - step);
        slot.color = color;
        if (color.a > 0)
            return;
        // The effect and removal happen only on the call that brings alpha to zero.
        if (showEffect)
            GamePageManager.gamePageInstance.PlayQuanpingsmallParticleAt(target.transform);
        tool.RemoveCurrentCollider(allDone, disableCollider);
    }

    public void HandleShovelTool(CollisionTriggerTool tool, Action allDone, float step)
    {
        HandleEraseSlot(tool, allDone, step);
    }

    public void HandleEraseColor(Func<Color> getter, Action<Color> setter, Action onDone, float step)
    {
        Color color = getter();
        // An already clear colour returns early, so onDone fires once.
        if (color.a <= 0)
            return;
        color.a = Math.Max(0, color.a - step);
        setter(color);
        if (color.a <= 0 && onDone != null)
            onDone();
    }

    public void HandleMoveToTarget(CollisionTriggerTool tool, Action onArrived, float duration = 0.2f, Vector3 offset = default(Vector3))
    {
        tool.SetDragEnable(false);
        Vector3 position = tool.currentCollider.transform.position + offset;
        // The tool keeps its own z, so only x and y move.
        position.z = tool.transform.position.z;
        tool.transform.DOMove(position, duration).OnComplete(() =>
        {
            if (onArrived != null)
                onArrived();
        });
    }

    public void HandleMoveToTargetAndPlayAnimation(CollisionTriggerTool tool, Action callback, string animationName, string endAnimationName, float tweenDuration, Vector2 offset)
    {
        // After the move, the animation plays. When it finishes, the end animation starts,
        // dragging is re-enabled and the tool returns to its drag start.
        Armature armature = tool.GetComponentInChildren<Armature>();
        HandleMoveToTarget(tool, () =>
        {
            armature.PlayAnimation(animationName, () =>
            {
                armature.PlayAnimation(endAnimationName);
                tool.SetDragEnable(true);
                tool.drager.BackPosition();
                if (callback != null)
                    callback();
            });
        }, tweenDuration, offset);
    }

    public void HandleMoveToTargetAndPour(CollisionTriggerTool tool, PourHandleConfig config)
    {
        // The pour base point is the target plus handleMoveOffset; the tool first moves to that
        // point plus startOffset.
        Vector3 handle = tool.currentCollider.transform.position + config.handleMoveOffset;
        handle.z = tool.transform.position.z;
        HandleMoveToTarget(tool, () =>
        {
            tool.transform.DORotate(new Vector3(0, 0, config.pourRotation), 0.2f);
            if (!string.IsNullOrEmpty(config.pourSoundName))
                AudioManager.Instance.PlaySoundEffect(config.pourSoundName);
            if (config.fadeSlot)
            {
                DOFadeSlot(config.fadeSlot, Color.white, config.pourAnimTime);
                if (config.enableScaleSlot)
                {
                    Vector3 scale = config.fadeSlot.transform.localScale;
                    // With scaling on, the slot grows from zero to its original scale while it
                    // fades to white.
                    config.fadeSlot.transform.localScale = Vector3.zero;
                    config.fadeSlot.transform.DOScale(scale, config.pourAnimTime);
                }
            }
            if (config.pourStartCallBack != null)
                config.pourStartCallBack();
            // Loop count is doubled and each loop takes an equal share, so the sway lasts
            // pourAnimTime; count 2 with 2 seconds gives 4 yoyo loops of 0.5 seconds each, ending
            // back at the start point.
            int loops = config.horizontalMoveLoopCount * 2;
            tool.transform.DOMove(handle + (Vector3)config.endOffset, config.pourAnimTime / loops).SetLoops(loops, LoopType.Yoyo).OnComplete(() =>
            {
                tool.transform.DORotate(Vector3.zero, 0.2f);
                if (config.pourDoneCallBack != null)
                    config.pourDoneCallBack();
            });
        }, 0.2f, config.handleMoveOffset + (Vector3)config.startOffset);
    }
}
