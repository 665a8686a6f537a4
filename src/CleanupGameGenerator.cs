/*
 * Edit-time tool that turns slot names in Bone2D armatures into interaction objects for a cleanup
 * game. Each public bool works as an Inspector button: Update sees it set, clears it and runs one
 * action over the armatures in targetArmatures. Most generators look for name tokens such as
 * "_drag", "_throw", "_rotate", "_remov" and "_swap", add child objects with disabled trigger
 * colliders traced from the slot's first display sprite, and record them in the public lists. The
 * remove actions and the display reset work from those lists, and GenerateDrager needs the
 * collider GenerateDragCollider makes, so that action must run first.
 */
using System;
using System.Collections.Generic;
using Bone2D;
using GameUtils;
using UnityEngine;

/// <summary>
/// ExecuteInEditMode lets Awake and Update run in the editor, which is how the toggles below act
/// without entering Play mode; in edit mode Update runs after scene changes such as an Inspector
/// edit.
/// </summary>
[ExecuteInEditMode]
public class CleanupGameGenerator : MonoBehaviour
{
    /// <summary>
    /// Armatures every action runs over; the generators and the name check skip null entries with
    /// their own test.
    /// </summary>
    public Armature[] targetArmatures;
    /// <summary>
    /// Optional marker placed on generated clicks, targets and drag targets; when it is null no
    /// arrows are made.
    /// </summary>
    public Transform arrowPrefab;
    /// <summary>
    /// Cloned 2 to 5 times as invisible water under the targets of slots named "dust_swap_" plus
    /// one character.
    /// </summary>
    public SpriteRenderer cleanserWaterPrefab;
    /// <summary>
    /// Value given to a drag collider's enabled flag after ShrinkPolygonColliderPoints simplifies
    /// it; colliders of 10 or fewer points are not simplified and keep the disabled state their
    /// creator set.
    /// </summary>
    public bool remainCollider;
    /// <summary>
    /// These bools are one-shot buttons read by Update; each is reset to false before its action
    /// runs, so an action that throws is not repeated on the next update.
    /// </summary>
    [Space] public bool generateDragCollider;



    public bool generateDrager;

    /// <summary>
    /// Hidden from the Inspector, so deco clicks are only generated when this flag is set by other
    /// means.
    /// </summary>
    [HideInInspector] [Space] public bool generateDecoClick;
    
   
    public bool generateSwitchClick;

    public bool generateRotateClick;

    [Space] public bool generateTarget;



    /// <summary>
    /// Being public, these lists are serialized with the scene, which lets the remove and reset
    /// actions find generated objects later. allDrager is filled by GenerateDrager, the click lists
    /// by the click generators, and allTarget by both GenerateTarget and GenerateDrager.
    /// </summary>
    public List<ArmatureSlotSpriteDrag> allDrager = new List<ArmatureSlotSpriteDrag>();
    public List<SpriteTouch> allDecoClick = new List<SpriteTouch>();
    public List<SpriteTouch> allSwitchClick = new List<SpriteTouch>();
    public List<SpriteTouch> allRotateClick = new List<SpriteTouch>();
    public List<Collider2D> allTarget = new List<Collider2D>();

    /// <summary>
    /// removeAllDragCollider works from slot names in the armatures, while removeAllClick and
    /// removeAllTarget only destroy what the lists hold.
    /// </summary>
    [Space] public bool removeAllDragCollider;
    public bool removeAllClick;
    public bool removeAllTarget;
    [Space] public bool checkSlotsNameLegal;
    [Space, Header("替换动画之后需要手动重置一下drager的显示")]public bool resetDragerAndTargetDsiplay;


    private void Awake()
    {
        // Renames the host GameObject each time it awakes, which under ExecuteInEditMode also
        // happens when the scene is opened in the editor.
        name = "[CleanupGameGenerator]";
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Gives each "_drag" or "_throw" slot that has no collider below it a new child holding a
    /// transparent copy of the slot's first display sprite and a polygon trigger. The
    /// SpriteRenderer is added before the PolygonCollider2D so Unity fits the polygon to that
    /// sprite; the renderer is kept, tinted clear, because ResetDragerAndTargetDsiplay later swaps
    /// its sprite and rebuilds the collider from it. A name holding both tokens is treated as
    /// "_drag".
    /// </summary>
    void GenerateDragCollider(Armature armature)
    {
        if (!armature) return;
        foreach (var slot in armature.slots)
        {
            if (slot.name.Contains("_drag")
                || slot.name.Contains("_throw")
            )
            {
                // Any Collider2D below the slot, or on the slot itself, marks it as done, so
                // running the action again adds nothing to slots already handled.
                if (!slot.GetComponentInChildren<Collider2D>())
                {
                    // The slot must have at least one child, since GetChild throws otherwise;
                    // child 0 is the display copied, and a child without a SpriteRenderer skips
                    // the slot.
                    var spr = slot.transform.GetChild(0).GetComponent<SpriteRenderer>();
                    if (!spr) continue;
                    GameObject go = null;
                    // The outer test guarantees one of these two branches matches, so go is never
                    // left null.
                    if (slot.name.Contains("_drag"))
                    {
                        go = new GameObject(slot.name + "_drag");
                        
                    }
                    else if (slot.name.Contains("_throw"))
                    {
                        go = new GameObject(slot.name + "_throw");
                    }
                    
                    // SetParent keeps the world position, so the local position, scale and
                    // rotation are overwritten below to match the copied sprite's.
                    go.transform.SetParent(slot.transform);

                    var copy = go.AddComponent<SpriteRenderer>();
                    copy.sprite = spr.sprite;
                    copy.color = Color.clear;
                    var copyTrigger = go.AddComponent<PolygonCollider2D>();
                    copyTrigger.isTrigger = true;
                    copyTrigger.transform.localPosition = spr.transform.localPosition;
                    copyTrigger.transform.localScale = spr.transform.localScale;
                    copyTrigger.transform.localRotation = spr.transform.localRotation;
                    // Left disabled here; ShrinkPolygonColliderPoints may enable it from
                    // remainCollider after simplifying.
                    copyTrigger.enabled = false;
                    ShrinkPolygonColliderPoints(copyTrigger);

            
                    // DragItem is the layer GenerateDrager puts in the SpriteDrag's
                    // dragRayCastMask, so drag rays can hit this object.
                    go.layer = LayerMask.NameToLayer("DragItem");
                }
            }
        }
    }
    /// <summary>
    /// Distance under which RemoveClosePolygon drops a point, measured in the collider's local path
    /// coordinates.
    /// </summary>
    [Space] public float minDeleteColliderPointDistance = 0.1f;
    /// <summary>
    /// Reduces a freshly generated collider to one simplified path. Each path longer than any seen
    /// before is copied into slot 0, so slot 0 ends up holding the first longest path: for path
    /// lengths 12, 40, 40 and 8 it receives path 1 and maxPointCount is 40. Setting pathCount to 1
    /// then drops the rest.
    /// </summary>
    void ShrinkPolygonColliderPoints(PolygonCollider2D col)
    {
        //复制的时候会复制很多路径，把多路径都合并成一路径，并且选中点更多的那个路径
        int maxPointCount = 0;
        for (int k = 0; k < col.pathCount; k++)
        {
            if (col.GetPath(k).Length <= maxPointCount) continue;
            maxPointCount = col.GetPath(k).Length;
            col.SetPath(0, col.GetPath(k));
        }

        // Kept only for the log line below.
        int prevPathCount = col.pathCount;
        col.pathCount = 1;

        //point点太少了就不进行缩小
        if (col.GetPath(0).Length > 10)
        {
            // Only paths of more than 10 points are simplified and given remainCollider; a
            // 10-point path keeps every point and stays disabled.
            RemoveShapes(col, minDeleteColliderPointDistance);
            col.enabled = remainCollider;
            Debug.Log($"{col.name} :PrevPathCount: {prevPathCount}" +
                      $" MaxPointCount: {maxPointCount}" +
                      $"   nowPointCount: {col.GetPath(0).Length}");
        }
    }

    /// <summary>
    /// Adds a click object to each slot with more than two children that have no collider, that is
    /// three or more display images; a slot with one collider child and three images counts 3. The
    /// polygon comes from the first child's sprite, the renderer is then removed, and a SpriteTouch
    /// masked to DragItem handles the touch. Unlike the drag collider, this polygon is not
    /// simplified.
    /// </summary>
    void GenerateDecoClick(Armature armature)
    {
        if (!armature) return;
        foreach (var slot in armature.slots)
        {
            int count = 0;
            foreach (Transform child in slot.transform)
            {
                // Finding an existing click child ends the whole method, not just this slot, so
                // slots after it are not visited in this run.
                if (child.name.Contains("_decoclick"))
                    return; //如果含有点击组件就直接返回了
                if (child.GetComponent<Collider2D>()) continue;
                count++;
            }

            if (count > 2)
            {
                var copySprite = slot.transform.GetChild(0).GetComponent<SpriteRenderer>();
                if (!copySprite) continue;
                GameObject go = null;

                go = new GameObject(slot.name + "_decoclick");

                go.transform.SetParent(slot.transform);

                var copy = go.AddComponent<SpriteRenderer>();
                copy.sprite = copySprite.sprite;
                var copyTrigger = go.AddComponent<PolygonCollider2D>();
                copyTrigger.isTrigger = true;
                copyTrigger.transform.localPosition = copySprite.transform.localPosition;
                copyTrigger.transform.localScale = copySprite.transform.localScale;
                copyTrigger.transform.localRotation = copySprite.transform.localRotation;
                copyTrigger.enabled = false;
                string[] dragMask = new string[1];
                dragMask[0] = "DragItem";
                // The touch mask holds only DragItem, the same layer the object itself is put on
                // at the end.
                var spriteTouch = go.AddComponent<SpriteTouch>();
                spriteTouch.layerMask = LayerMask.GetMask(dragMask);
                allDecoClick.Add(spriteTouch);
                DestroyImmediate(copy); //已经取到了collider的点，renderer不需要再显示出来了

                go.layer = LayerMask.NameToLayer("DragItem");
            }
        }
    }

    /// <summary>
    /// Same build as GenerateDecoClick but for slots with exactly two non-collider children, plus
    /// an optional arrow; since the deco test needs more than two, a slot qualifies for at most one
    /// of the two.
    /// </summary>
    void GenerateSwitchClick(Armature armature)
    {
        if (!armature) return;
        foreach (var slot in armature.slots)
        {
            int count = 0;
            foreach (Transform child in slot.transform)
            {
                if (child.name.Contains("_switchclick"))
                    return; //如果含有点击组件就直接返回了
                if (child.GetComponent<Collider2D>()) continue;
                count++;
            }

            if (count == 2) //指定slot下有两个child
            {
                var copySprite = slot.transform.GetChild(0).GetComponent<SpriteRenderer>();
                if (!copySprite) continue;
                GameObject go = null;

                go = new GameObject(slot.name + "_switchclick");

                go.transform.SetParent(slot.transform);

                var copy = go.AddComponent<SpriteRenderer>();
                copy.sprite = copySprite.sprite;
                var copyTrigger = go.AddComponent<PolygonCollider2D>();
                copyTrigger.isTrigger = true;
                copyTrigger.transform.localPosition = copySprite.transform.localPosition;
                copyTrigger.transform.localScale = copySprite.transform.localScale;
                copyTrigger.transform.localRotation = copySprite.transform.localRotation;
                copyTrigger.enabled = false;

                //箭头
                if (arrowPrefab)
                {
                    // The arrow sits at half the sprite's pixel width and height divided by 100
                    // from the object's origin; a 256 by 128 pixel sprite puts it at (1.28, 0.64).
                    var arrow = Instantiate(arrowPrefab, go.transform);
                    arrow.localScale = arrowPrefab.localScale;
                    arrow.localPosition = new Vector3(copySprite.sprite.rect.width / 200f,
                        copySprite.sprite.rect.height / 200f, 0);
                    arrow.localRotation = arrowPrefab.localRotation;
                    arrow.name = "Arrow";
                }


                //setLayer
                string[] dragMask = new string[1];
                dragMask[0] = "DragItem";
                var spriteTouch = go.AddComponent<SpriteTouch>();
                spriteTouch.layerMask = LayerMask.GetMask(dragMask);
                allSwitchClick.Add(spriteTouch);
                DestroyImmediate(copy); //已经取到了collider的点，renderer不需要再显示出来了

                go.layer = LayerMask.NameToLayer("DragItem");
            }
        }
    }

    /// <summary>
    /// Builds the same click object as GenerateSwitchClick but picks slots whose name contains
    /// "_rotate"; an existing "_rotateclick" child again ends the whole method.
    /// </summary>
    void GenerateRotateClick(Armature armature)
    {
        if (!armature) return;
        foreach (var slot in armature.slots)
        {
            int count = 0;
            foreach (Transform child in slot.transform)
            {
                if (child.name.Contains("_rotateclick"))
                    return; //如果含有点击组件就直接返回了
                if (child.GetComponent<Collider2D>()) continue;
                count++;
            }

            if (slot.name.Contains("_rotate")) //指定slot名中包含"_rotate"字段
            {
                var copySprite = slot.transform.GetChild(0).GetComponent<SpriteRenderer>();
                if (!copySprite) continue;
                GameObject go = null;

                go = new GameObject(slot.name + "_rotateclick");

                go.transform.SetParent(slot.transform);

                var copy = go.AddComponent<SpriteRenderer>();
                copy.sprite = copySprite.sprite;
                var copyTrigger = go.AddComponent<PolygonCollider2D>();
                copyTrigger.isTrigger = true;
                copyTrigger.transform.localPosition = copySprite.transform.localPosition;
                copyTrigger.transform.localScale = copySprite.transform.localScale;
                copyTrigger.transform.localRotation = copySprite.transform.localRotation;
                copyTrigger.enabled = false;

                //箭头
                if (arrowPrefab)
                {
                    var arrow = Instantiate(arrowPrefab, go.transform);
                    arrow.localScale = arrowPrefab.localScale;
                    arrow.localPosition = new Vector3(copySprite.sprite.rect.width / 200f,
                        copySprite.sprite.rect.height / 200f, 0);
                    arrow.localRotation = arrowPrefab.localRotation;
                    arrow.name = "Arrow";
                }


                //setLayer
                string[] dragMask = new string[1];
                dragMask[0] = "DragItem";
                var spriteTouch = go.AddComponent<SpriteTouch>();
                spriteTouch.layerMask = LayerMask.GetMask(dragMask);
                // Recorded so RemoveAllDecoClick destroys it together with the deco and switch
                // clicks.
                allRotateClick.Add(spriteTouch);
                DestroyImmediate(copy); //已经取到了collider的点，renderer不需要再显示出来了

                go.layer = LayerMask.NameToLayer("DragItem");
            }
        }
    }

    /// <summary>
    /// Adds a target to each "_remov" or "_swap" slot that has no child named with "_target";
    /// unlike the click generators, an existing target skips only that slot. The target gets a
    /// polygon trigger traced from the first display sprite and stays on the Default layer a new
    /// GameObject starts on, the layer GenerateDrager uses as the drop raycast mask.
    /// </summary>
    void GenerateTarget(Armature armature)
    {
        if (!armature) return;
        foreach (var slot in armature.slots)
        {
            bool shouldContinue = false;

            foreach (Transform child in slot.transform)
            {
                if (child.name.Contains("_target"))
                {
                    shouldContinue = true;
                    break;
                }
            }

            if (shouldContinue) continue;

            if (slot.name.Contains("_remov") || slot.name.Contains("_swap"))
            {
                var copySprite = slot.transform.GetChild(0).GetComponent<SpriteRenderer>();
                if (!copySprite) continue;

                var go = new GameObject(slot.name + "_target");
                go.transform.SetParent(slot.transform);

                // Drops the last character before comparing, so "dust_swap_1" matches while
                // "dust_swap_12" does not.
                if (slot.name.Substring(0, slot.name.Length - 1) == "dust_swap_")
                {
                    //需要先改名字
                    go.name = "cleanser_" + slot.name + "_target";

                    // The int overload excludes the upper bound, so 2 to 5 water sprites are made.
                    var randCount = UnityEngine.Random.Range(2, 6);
                    for (int i = 0; i < randCount; i++)
                    {
                        var water = Instantiate(cleanserWaterPrefab, go.transform);

                        // Offsets reach half the sprite's pixel size divided by 100 each way; a
                        // 200 by 100 pixel sprite spreads the drops over x in [-1, 1] and y in
                        // [-0.5, 0.5].
                        float maxHorizontal = (copySprite.sprite.rect.width / 200f);
                        float maxVertical = (copySprite.sprite.rect.height / 200f);

                        var x = UnityEngine.Random.Range(-maxHorizontal, maxHorizontal);
                        var y = UnityEngine.Random.Range(-maxVertical, maxVertical);

                        water.transform.localPosition = new Vector3(x,
                            y, 0);

                        water.transform.localScale = Vector3.one * UnityEngine.Random.Range(0.3f, 1f);


                        // Alpha 0 makes every drop invisible when it is created.
                        water.color = new Color(1, 1, 1, 0);
                    }
                }

                //箭头
                if (arrowPrefab)
                {
                    var arrow = Instantiate(arrowPrefab, go.transform);
                    arrow.localScale = arrowPrefab.localScale;
                    arrow.localPosition = new Vector3(copySprite.sprite.rect.width / 200f,
                        copySprite.sprite.rect.height / 200f, 0);
                    arrow.localRotation = arrowPrefab.localRotation;
                    arrow.name = "Arrow";
                    print(slot.name);
                }


                // Adding the renderer before the collider makes Unity trace the polygon from the
                // copied sprite.
                var copy = go.AddComponent<SpriteRenderer>();
                copy.sprite = copySprite.sprite;
                var copyTrigger = go.AddComponent<PolygonCollider2D>();
                copyTrigger.isTrigger = true;
                copyTrigger.transform.localPosition = copySprite.transform.localPosition;
                copyTrigger.transform.localScale = copySprite.transform.localScale;
                copyTrigger.transform.localRotation = copySprite.transform.localRotation;
                copyTrigger.enabled = false;

                // Stored so RemoveAllTarget can destroy the whole target object, water and arrow
                // included.
                allTarget.Add(copyTrigger);
                DestroyImmediate(copy); //已经取到了collider的点，renderer不需要再显示出来了
            }
        }
    }

    /// <summary>
    /// Turns each slot whose name contains "drag" or "throw" and already has a PolygonCollider2D
    /// below it into a draggable item: the collider's object gets an ArmatureSlotSpriteDrag, an
    /// empty "_trigger" child and, when a SpriteDrag is present, a fixed set of drag settings. A
    /// "_drag" slot also gets a drop target cloned from its paired slot's current display. These
    /// tests lack the underscore, so a name with just "drag" also qualifies.
    /// </summary>
    void GenerateDrager(Armature armature)
    {
        if (!armature) return;
        foreach (var slot in armature.slots)
        {
            // GetComponentInChildren also checks the slot itself and returns the first match,
            // normally the collider made by GenerateDragCollider.
            PolygonCollider2D col = slot.GetComponentInChildren<PolygonCollider2D>();
            if (slot.name.Contains("drag") ||
                slot.name.Contains("throw")
            )
            {
                if (col)
                {
                    //获取上 ArmatureSlotSpriteDrag
                    ArmatureSlotSpriteDrag drager = slot.GetComponentInChildren<ArmatureSlotSpriteDrag>();
                    string triggerName = slot.name + "_trigger";
                    // A drag component already below the slot means it was set up before; only the
                    // first setup creates the trigger child, sets parentSlot and adds to
                    // allDrager.
                    if (!drager)
                    {
                        drager = col.gameObject.AddComponent<ArmatureSlotSpriteDrag>();
                        GameObject go = new GameObject(triggerName);
                        go.transform.SetParent(drager.transform);
                        go.transform.localEulerAngles = Vector3.zero;
                        go.transform.localScale = Vector3.one;
                        go.transform.localPosition = Vector3.zero;
                        drager.parentSlot = drager.GetComponentInParent<Slot>();
                        allDrager.Add(drager);
                    }

                    // The settings are rewritten on every run, existing drags included; triggerPos
                    // is the child found by the name built above.
                    SpriteDrag spThis = drager.GetComponent<SpriteDrag>();

                    if (spThis)
                    {
                        string[] dragMask = new string[1];
                        dragMask[0] = "DragItem";
                        string[] dropMask = new string[1];
                        dropMask[0] = "Default";

                        // Drag rays look at DragItem, where GenerateDragCollider puts the drag
                        // objects; drops look at Default, where GenerateTarget's targets stay.
                        spThis.dragRayCastMask = LayerMask.GetMask(dragMask);
                        spThis.dropRayCastMask = LayerMask.GetMask(dropMask);
                        spThis.releaseAutoBack = true;
                        spThis.sendHoverEvent = true;
                        spThis.backEffect = SpriteDrag.DragBackEffect.TweenPosition;
                        spThis.tweenEase = DG.Tweening.Ease.OutQuad;
                        spThis.triggerPos = spThis.transform.Find(triggerName);
                        spThis.dragOffsetZ = -10;
                        spThis.dragChangeScale = 1.1f;
                    }

                    //生成带 _target 的 slot
                    string otherSlotName = drager.parentSlot.name.FormerPart(PCHAR_STRING) +
                                                 drager.parentSlot.name.LatterPart(PCHAR_STRING);
                    // otherSlotName comes from FormerPart and LatterPart around PCHAR_STRING. A
                    // "_dragtarget" child already under the paired slot stops a second clone, and
                    // through the null-conditional a missing paired slot passes this test and
                    // reaches the log below.
                    if (slot.name.Contains("_drag")
                        && !armature.GetSlot(otherSlotName)?.transform.Find($"{otherSlotName}_dragtarget")
                        //对应插槽下已有 _dragtarget 就没有必要再生成了
                        )
                    {
                        var targetSlot = drager.parentSlot.armature.GetSlot(otherSlotName);
                        if (targetSlot == null)
                        {
                            Debug.Log($"没有找到可以拖动的【{drager.parentSlot.name}】插槽" +
                                      $"对应的另外一个插槽名为【{otherSlotName}】的插槽，请检查！！！");
                        }
                        else
                        {
                            // The clone is placed at the display's world position and rotation
                            // under the paired slot and keeps its visible SpriteRenderer, so the
                            // drop target shows that slot's current picture.
                            var newPrefab = Instantiate(targetSlot.currentDisplay, targetSlot.currentDisplay.transform.position,targetSlot.currentDisplay.transform.rotation,
                                targetSlot.transform);
                            //重新命名以及刷新collider 点
                            newPrefab.name = otherSlotName + "_dragtarget";
                            // A circle trigger rather than a traced polygon, left disabled like
                            // the other generated colliders.
                            CircleCollider2D trigger = newPrefab.AddComponent<CircleCollider2D>();
                            trigger.isTrigger = true;
                            trigger.enabled = false;
                            if (arrowPrefab)
                            {
                                var spr = newPrefab.GetComponent<SpriteRenderer>();
                                var arrow = Instantiate(arrowPrefab, newPrefab.transform);
                                arrow.localScale = arrowPrefab.localScale;
                                arrow.localPosition = new Vector3(spr.sprite.rect.width / 200f,
                                    spr.sprite.rect.height / 200f, 0);
                                arrow.localRotation = arrowPrefab.localRotation;
                                arrow.name = "Arrow";
                            }

                            // ResetDragerAndTargetDsiplay later finds this entry by the
                            // "dragtarget" in its object's name.
                            allTarget.Add(trigger);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Token passed to FormerPart and LatterPart when GenerateDrager derives a drag slot's paired
    /// slot name.
    /// </summary>
    const string PCHAR_STRING = "_drag";

    /// <summary>
    /// Destroys everything the three click lists recorded, switch and rotate clicks included, then
    /// empties the lists so a second run finds nothing.
    /// </summary>
    void RemoveAllDecoClick()
    {
        foreach (var touch in allDecoClick)
        {
            // DestroyImmediate is used because Destroy is not allowed in edit mode.
            DestroyImmediate(touch.gameObject);
        }

        foreach (var touch in allSwitchClick)
        {
            DestroyImmediate(touch.gameObject);
        }

        foreach (var touch in allRotateClick)
        {
            DestroyImmediate(touch.gameObject);
        }

        allDecoClick.Clear();
        allSwitchClick.Clear();
        allRotateClick.Clear();
    }

    /// <summary>
    /// Works from slot names rather than from allDrager: for each slot named with "drag" or
    /// "_throw" it destroys the object of the first Collider2D below it, once per slot per run.
    /// When that is the drag collider, the ArmatureSlotSpriteDrag and trigger child GenerateDrager
    /// put on it go too, which is why allDrager is emptied first.
    /// </summary>
    void RemoveAllDragCollider(Armature armature)
    {
        allDrager.Clear();
        foreach (var slot in armature.slots)
        {
            Collider2D col = slot.GetComponentInChildren<Collider2D>();
            if (slot.name.Contains("drag") || slot.name.Contains("_throw"))
            {
                if (col)
                {
                    DestroyImmediate(col.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Destroys each recorded target object with its children, covering both GenerateTarget's
    /// "_target" objects and GenerateDrager's "_dragtarget" clones, then clears the list.
    /// </summary>
    void RemoveAllTarget()
    {
        foreach (var target in allTarget)
        {
            DestroyImmediate(target.gameObject);
        }

        allTarget.Clear();
    }

    /// <summary>
    /// Only reports: each slot or direct child whose name contains a space or a hyphen gets a log
    /// line naming the armature, and nothing is renamed.
    /// </summary>
    void CheckSlotsNameLegal(Armature armature)
    {
        if (!armature) return;
        foreach (var slot in armature.slots)
        {
            if (slot.name.Contains(" "))
            {
                Debug.Log($"动画【{slot.armature.name}】插槽【{slot.name}】名字不能包含空格！");    
            }
            if (slot.name.Contains("-"))
            {
                Debug.Log($"动画【{slot.armature.name}】插槽【{slot.name}】名字不能包含中横线！");    
            }

            foreach (Transform child in slot.transform)
            {
                if (child.name.Contains(" "))
                {
                    Debug.Log($"动画【{slot.armature.name}】插槽下【{slot.name}】图片【{child.name}】名字不能包含空格！");    
                }
                if (child.name.Contains("-"))
                {
                    Debug.Log($"动画【{slot.armature.name}】插槽下【{slot.name}】图片【{child.name}】名字不能包含中横线！");    
                }
            }
        }
    }

    /// <summary>
    /// Brings generated objects back in line with the slots' current displays. Drag targets take
    /// the display's sprite, material, local position, world rotation and local scale; each
    /// recorded drag object takes the same values except the material, keeps its clear tint, and
    /// gets a rebuilt collider.
    /// </summary>
    void ResetDragerAndTargetDsiplay()
    {
        foreach (var node in allTarget)
        {
            // Only GenerateDrager's clones carry "dragtarget" in their name, and GenerateTarget's
            // objects lost their renderer anyway.
            if (node.name.Contains("dragtarget"))
            {
                var targetSprite = node.GetComponent<SpriteRenderer>();
                // GetComponentInParent starts at the object itself and walks up to the owning
                // Slot.
                var slot = node.GetComponentInParent<Slot>();
                if (targetSprite && slot)
                {
                    var currDisplay = slot.currentDisplay.GetComponent<SpriteRenderer>();
                    if (currDisplay)
                    {
                        targetSprite.sprite = currDisplay.sprite;
                        targetSprite.material = currDisplay.sharedMaterial;
                        targetSprite.transform.localPosition = currDisplay.transform.localPosition;
                        targetSprite.transform.rotation = currDisplay.transform.rotation;
                        targetSprite.transform.localScale = currDisplay.transform.localScale;
                    }
                }
            }
        }

        // The drager sits on the object GenerateDragCollider made, so its SpriteRenderer is the
        // clear copy whose new sprite the rebuilt collider follows.
        foreach (var drager in allDrager)
        {
            //更新 target
            var dragSprite = drager.GetComponent<SpriteRenderer>();
            var slot = drager.GetComponentInParent<Slot>();
            if (dragSprite && slot)
            {
                var currDisplay = slot.currentDisplay.GetComponent<SpriteRenderer>();
                if (currDisplay)
                {
                    dragSprite.sprite = currDisplay.sprite;
                    dragSprite.transform.localPosition = currDisplay.transform.localPosition;
                    dragSprite.transform.rotation = currDisplay.transform.rotation;
                    dragSprite.transform.localScale = currDisplay.transform.localScale;
                }
            }

            // The old collider is removed and a new one is added after the sprite swap, so Unity
            // rebuilds the outline from the new sprite. The new collider is then disabled and
            // shrunk the same way as the original.
            DestroyImmediate(drager.GetComponent<PolygonCollider2D>());
            //更新 collider
            var newTrigger = drager.gameObject.AddComponent<PolygonCollider2D>();
            newTrigger.isTrigger = true;
            newTrigger.enabled = false;
            ShrinkPolygonColliderPoints(newTrigger);
        }

        Debug.Log($"Finished!");
    }

    // Update is called once per frame
    void Update()
    {
        // Actions run in this fixed order when several boxes are ticked at once:
        // generateDragCollider before generateDrager so both can be ticked together, and each
        // remove after the generators it clears.
        if (generateDragCollider)
        {
            generateDragCollider = false;
            foreach (var armature in targetArmatures)
            {
                GenerateDragCollider(armature);
            }
        }

        if (generateDrager)
        {
            generateDrager = false;

            foreach (var armature in targetArmatures)
            {
                GenerateDrager(armature);
            }
        }

        if (generateDecoClick)
        {
            generateDecoClick = false;
            foreach (var armature in targetArmatures)
            {
                GenerateDecoClick(armature);
            }
        }

        if (generateSwitchClick)
        {
            generateSwitchClick = false;
            foreach (var armature in targetArmatures)
            {
                GenerateSwitchClick(armature);
            }
        }

        if (removeAllDragCollider)
        {
            removeAllDragCollider = false;
            foreach (var armature in targetArmatures)
            {
                RemoveAllDragCollider(armature);
            }
        }

        if (removeAllClick)
        {
            removeAllClick = false;
            // One box clears deco, switch and rotate clicks; rotate clicks generated in the same
            // pass come after this and survive.
            RemoveAllDecoClick();
        }

        if (generateRotateClick)
        {
            generateRotateClick = false;
            foreach (var armature in targetArmatures)
            {
                GenerateRotateClick(armature);
            }
        }

        if (checkSlotsNameLegal)
        {
            checkSlotsNameLegal = false;
            foreach (var armature in targetArmatures)
            {
                CheckSlotsNameLegal(armature);
            }
        }

        // Runs after GenerateDrager, so a removeAllTarget ticked in the same pass also removes the
        // targets and drag targets just built.
        if (generateTarget)
        {
            generateTarget = false;
            foreach (var armature in targetArmatures)
            {
                GenerateTarget(armature);
            }
        }

        if (removeAllTarget)
        {
            removeAllTarget = false; //重置回去
            RemoveAllTarget();
        }
        
        
        //最后重置 deagerDisplay
        if (resetDragerAndTargetDsiplay)
        {
            resetDragerAndTargetDsiplay = false; //重置回去
            ResetDragerAndTargetDsiplay();

        }
    }
    /// <summary>
    /// Simplifies path 0 in two passes, first dropping nearly straight points with RemovePlane,
    /// then points closer than minDistance with RemoveClosePolygon, and writes the result back as
    /// path 0.
    /// </summary>
    private static void RemoveShapes(PolygonCollider2D collider, float minDistance)
    {
        var path = GetOutlinePath(collider);

        var newPath = RemovePlane(path);
            newPath = RemoveClosePolygon(newPath, minDistance);



        collider.SetPath(0, newPath);
    }
    
    /// <summary>
    /// Cuts the collider down to one path and returns path 0's points; when called from
    /// ShrinkPolygonColliderPoints that is already the merged longest path.
    /// </summary>
    private static Vector2[] GetOutlinePath(PolygonCollider2D collider)
    {
        int outlinePathIndex = 0;
        float minPosX = Mathf.Infinity;
        for (int i = 0, m = collider.pathCount; i < m; i++)
        {
            var path = collider.GetPath(i);

            foreach (var v2 in path)
            {
                if (v2.x < minPosX)
                {
                    outlinePathIndex = i;
                    minPosX = v2.x;
                }
            }
        }


        
        collider.pathCount = 1;
        return collider.GetPath(0);
    }

    /// <summary>
    /// Walks the original points in order and removes each one while another point still in the
    /// list lies within minDistance. Because the list shrinks as it goes, the later point of a
    /// close pair survives: with minDistance 0.1, (0,0), (0.05,0), (1,0) lose (0,0) and keep
    /// (0.05,0), whose only remaining neighbour is 0.95 away. Vector2's != is approximate, so
    /// repeats of the same point are not counted as close.
    /// </summary>
    private static Vector2[] RemoveClosePolygon(Vector2[] lPath, float minDistance)
    {
        var removeList = new List<Vector2>(lPath);

        // 如果两个顶点存在距离最小阈值以下的组合，那么至少删除其中一个
        foreach (var node in lPath)
        {
            // 如果当前的node已经和中存在距离过小的顶点组合，并不是相同顶点，那么直接跳过
            if (removeList.Exists(item =>
                    Vector3.Distance(node, item) < minDistance && item != node))
            {
                removeList.Remove(node);
                continue;
            }
            else
            {
                continue;
            }
        }

        return removeList.ToArray();
    }
    
    /// <summary>
    /// Checks every other point, stepping i by 2, and removes the middle one when the edge leaving
    /// it turns less than 30 degrees from the edge reaching it, so only nearly straight points go.
    /// </summary>
    private static Vector2[] RemovePlane(Vector2[] lPath)
    {
        var removeList = new List<Vector2>(lPath);

        //x y坐标原理计算折线两端夹角
        for (int i = 1; i < lPath.Length - 1; i += 2)
        {
            // Neighbours are read from the unmodified lPath and only odd indices are tested, so
            // two adjacent points are never both removed; paths of two or fewer points come back
            // unchanged.
            var v1 = lPath[i - 1];
            var v2 = lPath[i];
            var v3 = lPath[i + 1];

            // Vector2.Angle is unsigned, 0 to 180; for (0,0), (1,0), (2,0.1) the edges (1,0) and
            // (1,0.1) differ by about 5.7 degrees, so (1,0) goes.
            float angle = Vector2.Angle(v2 - v1, v3 - v2);

            if (angle < 30f)
            {
                // List.Remove deletes the first point equal to v2, so with repeated coordinates an
                // earlier copy may be the one dropped.
                removeList.Remove(v2);
            }
            else
            {
            }
        }

        return removeList.ToArray();
    }
}
