/*
 * Runs a cleanup level with a main scene, a refrigerator close-up and a washing-pool close-up,
 * followed by decorating the refrigerator. SetupGame wires each drag handle, switch and rotate
 * button and refrigerator fruit to the handlers below with input disabled, and StartGame turns
 * that input on. Progress lives in counters and in the allThrowDone, allClearDone and
 * allRotateDone flags, and OnClearUpDone unlocks the two close-up touches only once all three
 * flags are set. Each close-up finishes through OnSecondViewDone, decoration confirms are counted
 * in OnDecorationConfirmed, and StartFinishStory ends the level through OnGameDone.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameUtils;
using Bone2D;
using UnityEngine.UI;

namespace Level4
{
    /// <summary>
    /// Game view controller.
    /// </summary>
    public class GameViewController : BaseGameViewController
    {
        #region Editor

        /// <summary>
        /// Awake activates startStory; ShowStory later reparents its main skeleton animation under
        /// finishStory so the finish story can reuse it.
        /// </summary>
        public LevelStartStory startStory;
        public LevelFinishStory finishStory;

        /// <summary>
        /// Supplies allSwitchClick, allRotateClick and allDrager, which every setup, enable and
        /// indicator loop in this class walks.
        /// </summary>
        public CleanupGameGenerator generator;
        /// <summary>
        /// Destination for every "_throw" drag; it slides in and out by 5 local units along X as
        /// the throw phases start and end.
        /// </summary>
        public Trashcan trashcan;
        public SpriteTouch cleanRefrigeratorTouch;
        public SpriteTouch cleanWashingPoolTouch;

        /// <summary>
        /// Close-up roots; while one is shown, the main armature is hidden by setting its scale to
        /// zero, and finishing the close-up puts the scale back to one.
        /// </summary>
        public GameObject cleanRefrigeratorView;
        public GameObject cleanWashingPoolView;

        public Armature refrigerator;
        public Armature washingPool;

        #region 冰箱

        /// <summary>
        /// Each child is a draggable fruit whose name equals a refrigerator slot name; only child 0
        /// is slid into view at a time.
        /// </summary>
        public Transform refrigeratorFruitParent;

        #endregion

        public DecorateCanvasModule decoRefrigerator;

        #endregion

        /// <summary>
        /// Filled in SetupGame from every ArmatureSlotSpriteDrag under container; the two lists
        /// below split it by "_drag" and "_throw" in the drag's name, and their counts are the
        /// totals the completion checks compare against.
        /// </summary>
        public ArmatureSlotSpriteDrag[] drags;
        public List<ArmatureSlotSpriteDrag> clearAwayDrags = new List<ArmatureSlotSpriteDrag>();
        public List<ArmatureSlotSpriteDrag> throwAwayDrags = new List<ArmatureSlotSpriteDrag>();
        /// <summary>
        /// Gets one entry per close-up touch when it is clicked, not when its close-up is finished;
        /// OnSecondViewDone waits for a count of 2.
        /// </summary>
        public Dictionary<SpriteTouch, bool> secondViewDoneDic = new Dictionary<SpriteTouch, bool>();
        bool allRotateDone;
        bool allClearDone;
        bool allThrowDone;
        int rotateCount;
        int throwCount;
        int clearAwayCount;
        /// <summary>
        /// Number of mainArmature slots whose names contain "throw"; when throwCount reaches it,
        /// the main-scene throw phase is done, while throwAwayDrags.Count also includes the
        /// refrigerator's throw items.
        /// </summary>
        int kitchenThrowCount;

        public Material outLineMat;
        /// <summary>
        /// Maps each pulsing rotate item to the material it had before outLineMat replaced it, so
        /// OnRotateBtnClick can put it back.
        /// </summary>
        Dictionary<Transform, Material> cacheMat = new Dictionary<Transform, Material>();



        private void Awake()
        {
            startStory.gameObject.SetActive(true);
            StartCoroutine(SetupGame());
        }

        /// <summary>
        /// Runs as a coroutine so the children's components have had a frame to initialise before
        /// they are read.
        /// </summary>
        IEnumerator SetupGame()
        {
            yield return new WaitForEndOfFrame();
            drags = container.GetComponentsInChildren<ArmatureSlotSpriteDrag>();
            foreach (var drag in drags)
            {
                // Waits one frame, not a loop, so a drag that is still not awake after that frame
                // is wired anyway.
                if (!drag.awake)
                {
                    Debug.Log("wait.....");
                    yield return new WaitForEndOfFrame();
                }

                if (drag.name.Contains("_drag"))
                {
                    // The partner slot name comes from the parent slot name via FormerPart and
                    // LatterPart around "_drag"; the drag can then be dropped only on that slot's
                    // "<name>_dragtarget" child collider.
                    string targetSlotName = drag.parentSlot.name.FormerPart("_drag") + drag.parentSlot.name.LatterPart("_drag");
                    Slot targetSlot = drag.parentSlot.armature.GetSlot(targetSlotName);
                    // When the lookup fails, this logs both slot names before the next line reads
                    // targetSlot.
                    if (targetSlot == null) Debug.LogError("没有找到可以拖动的【" + drag.parentSlot.name + "】插槽对应的另外一个插槽名为【" + targetSlotName + "】的插槽，请检查！！！");
                    Transform tempTarget = targetSlot.transform.Find(targetSlot.name + "_dragtarget");

                    drag.hover.AddSpecifiedTarget(tempTarget.GetComponent<Collider2D>());
                    clearAwayDrags.Add(drag);
                    drag.targetSlot = targetSlot;
                    drag.DragEnable = false;
                    drag.hover.callBack.OnPickEvent.AddListener(OnDragToolPick);
                    drag.hover.callBack.OnDropEvent.AddListener(OnDragToolDrop);
                    drag.hover.callBack.OnDropInEvent.AddListener(OnDragToolDropIn);

                }
                else if (drag.name.Contains("_throw"))
                {
                    // Throw items accept only the trashcan target and the trashcan's Arrow child,
                    // and the trashcan is told about each one through RegistTarget.
                    drag.DragEnable = false;
                    throwAwayDrags.Add(drag);
                    drag.hover.AddSpecifiedTarget(trashcan.target, trashcan.target.transform.Find("Arrow"));
                    drag.hover.callBack.OnPickEvent.AddListener(OnDragToolPick);
                    drag.hover.callBack.OnDropEvent.AddListener(OnDragToolDrop);
                    drag.hover.callBack.OnDropInEvent.AddListener(OnDragToolDropIn);
                    trashcan.RegistTarget(drag.transform);
                }
            }

            // Buttons are wired with touch disabled; StartGame enables them, so nothing responds
            // while the start story plays.
            foreach (var btn in generator.allSwitchClick)
            {
                btn.onClick.AddListener(() => OnSwitchBtnClick(btn));
                btn.touchEnable = false;
            }

            foreach (var btn in generator.allRotateClick)
            {
                btn.onClick.AddListener(() => OnRotateBtnClick(btn));
                btn.touchEnable = false;
            }

           
            foreach (var slot in mainArmature.slots)
            {
                if (slot.name.Contains("throw")) kitchenThrowCount++;
            }

            // The refrigerator's throw items stay untouchable until its switch button opens the
            // door (OnSwitchBtnClick re-enables these colliders).
            foreach (var slot in refrigerator.slots)
            {
                if (slot.name.Contains("throw"))
                {
                    slot.GetComponentInChildren<Collider2D>().enabled = false;
                }
            }

            foreach (var fruitHover in refrigeratorFruitParent.GetComponentsInChildren<SpriteDragHoverListener>())
            {
                // Each fruit's only drop target is the collider of the refrigerator slot with the
                // same name as the fruit.
                fruitHover.AddSpecifiedTarget(refrigerator.GetSlot(fruitHover.name).GetComponentInChildren<Collider2D>());
                fruitHover.callBack.OnDropInEvent.AddListener(OnFruitDropIn);
                fruitHover.callBack.OnPickEvent.AddListener(tool =>
                {
                    // While any fruit is held, every empty fruit slot (alpha below 0.9) shows a
                    // black silhouette at 0.8 alpha; filled slots, already white with alpha 1, are
                    // left alone.
                    foreach (var fruit in refrigeratorFruitParent.GetComponentsInChildren<SpriteDragHoverListener>())
                    {
                        var fruitSlot = fruit.specifiedTargets[0].GetComponentInParent<Slot>();
                        if (fruitSlot.color.a < 0.9f)
                        {
                            fruitSlot.color = new Color(0, 0, 0, 0.8f);
                        }
                    }
                });
                fruitHover.callBack.OnDropEvent.AddListener(tool =>
                {
                    // Releasing a fruit turns the remaining empty slots fully transparent again; a
                    // slot filled by OnFruitDropIn is white and skipped.
                    foreach (var fruit in refrigeratorFruitParent.GetComponentsInChildren<SpriteDragHoverListener>())
                    {
                        var fruitSlot = fruit.specifiedTargets[0].GetComponentInParent<Slot>();
                        if (fruitSlot.color.a < 0.9f)
                        {
                            fruitSlot.color = Color.clear;
                        }
                    }
                });
            }

            cleanRefrigeratorTouch.touchEnable = false;
            cleanWashingPoolTouch.touchEnable = false;

            // Tool targets are set up one second after the rest of the wiring, inside
            // DelayCallBack.
            StartCoroutine(DelayCallBack(1, () =>
             {
                 SetupTools();
             }));

           
        }

        /// <summary>
        /// Setups the tools.
        /// </summary>
        void SetupTools()
        {
            // Pairs by index with checkPrefixes: HandkerchiefTool checks "dirty_swap_", and both
            // Cleanser2Tool and Sponge2Tool check "wash_swap_".
            string[] toolNames = new string[] { "HandkerchiefTool", "Cleanser2Tool", "Sponge2Tool" };
            string[] checkPrefixes = new string[] {"dirty_swap_", "wash_swap_", "wash_swap_" };

            SetupCollisionTriggerToolTarget(toolNames, checkPrefixes);
        }

        /// <summary>
        /// Flips the button's own slot between display 0 and 1; any index other than 0 becomes 0.
        /// Only a switch named with "refrigerator" also opens the fridge and starts its throw
        /// phase.
        /// </summary>
        void OnSwitchBtnClick(SpriteTouch touch)
        {
            var slot = touch.GetComponentInParent<Slot>();
            slot.displayIndex = slot.displayIndex == 0 ? 1 : 0;
            if (touch.name.Contains("refrigerator"))
            {
                touch.touchEnable = false;
                refrigerator.ChangeSlotDisplayIndex("refrigerator", 1);
                LevelPageManager.Instance.uiController.HideHandClickTip();
                // Makes the refrigerator's throw items visible, touchable and sparkling, then
                // ShowDragIndicator enables and pulses the drags for them.
                foreach (var fridgeSlot in refrigerator.slots)
                {
                    if (fridgeSlot.name.Contains("throw"))
                    {
                        fridgeSlot.GetComponentInChildren<Collider2D>().enabled = true;
                        fridgeSlot.color = Color.white;
                        fridgeSlot.GetComponentInChildren<ParticleSystem>().Play();
                    }
                }

                ShowDragIndicator(refrigerator, "throw");
            }
        }

        /// <summary>
        /// Each rotate button works once: it rights its item by tweening the inherited slot's
        /// parent to zero rotation over 0.5 s, and the last one sets allRotateDone.
        /// </summary>
        void OnRotateBtnClick(SpriteTouch touch)
        {
            AudioManager.Instance.PlaySoundEffect("place", 1f, 0);
            Slot parentSlot = touch.GetComponentInParent<Slot>();
            parentSlot.inheritSlot.parent.DOLocalRotate(Vector3.zero, 0.5f).OnComplete(()=> 
            {
                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(parentSlot.currentDisplay.transform);

            });

            // Kills the scale pulse that ShowRotateIndicator started on this item, passing true so
            // the tween completes as it is killed.
            parentSlot.currentDisplay.transform.DOKill(true);

            // Each rotated item gets back the material ShowRotateIndicator saved for it.
            if (cacheMat.ContainsKey(parentSlot.currentDisplay.transform))
                parentSlot.currentDisplay.GetComponent<SpriteRenderer>().material = cacheMat[parentSlot.currentDisplay.transform];

            touch.touchEnable = false;
            ParticleSystem heartP = touch.GetComponentInChildren<ParticleSystem>();
            if (heartP)
                heartP.Stop();
            // Pre-increment, so with 4 rotate buttons the fourth click makes rotateCount 4 and
            // finishes the phase.
            if (++rotateCount == generator.allRotateClick.Count)
            {
                Debug.Log("Rotate Done!");
                allRotateDone = true;

                OnClearUpDone();
            }
        }

        /// <summary>
        /// On pick, hides the armature's copy of the tool (slot "&lt;sprite name&gt;_1"), shades
        /// the target sprite black at 0.5 alpha if its collider is enabled, and stops the tool's
        /// "1public" particle.
        /// </summary>
        void OnDragToolPick(GameObject tool)
        {
            var listener = tool.GetComponent<SpriteDragHoverListener>();
            Collider2D collider = listener.specifiedTargets[0];
            var targetSprite = collider.GetComponent<SpriteRenderer>();
          
            var img = tool.GetComponent<SpriteRenderer>();
            var toolInSkeleton = mainArmature.GetSlot(img.sprite.name + "_1");
            if (toolInSkeleton)
                toolInSkeleton.color = Color.clear;

            if (collider.enabled && targetSprite)
                targetSprite.color = new Color(0, 0, 0, 0.5f);
            var heartP = tool.transform.Find("1public").GetComponent<ParticleSystem>();
            if (heartP)
                heartP.Stop();

            
            AudioManager.Instance.PlaySoundEffect("UI/tools_picked");
        }

        /// <summary>
        /// Undoes the pick shading; the armature copy is restored only through
        /// OnTweenBackActionOnce, i.e. when the dragged tool tweens back after a missed drop,
        /// because a successful drop destroys the tool instead.
        /// </summary>
        void OnDragToolDrop(GameObject tool)
        {
            var listener = tool.GetComponent<SpriteDragHoverListener>();
            Collider2D collider = listener.specifiedTargets[0];
            var targetSprite = collider.GetComponent<SpriteRenderer>();

            listener.dragger.OnTweenBackActionOnce += (obj) =>
            {
                var img = tool.GetComponent<SpriteRenderer>();
                var toolInSkeleton = mainArmature.GetSlot(img.sprite.name + "_1");
                if (toolInSkeleton)
                    toolInSkeleton.color = Color.white;
            };

            if (collider.enabled && targetSprite)
                targetSprite.color = new Color(0, 0, 0, 0);
            var heartP = tool.transform.Find("1public").GetComponent<ParticleSystem>();
            if (heartP)
                heartP.Play();

            AudioManager.Instance.PlaySoundEffect("UI/tools_picked");
        }

        /// <summary>
        /// Called when a drag lands on its target. Throw items go to the trashcan; "_drag" items
        /// fill their partner slot. The tool is destroyed in both branches.
        /// </summary>
        void OnDragToolDropIn(GameObject tool, GameObject target)
        {
            if (tool.name.Contains("throw"))
            {
                // Display index -1 hides the item's slot in the armature while the trashcan
                // animates the sprite at 0.6 scale.
                tool.GetComponent<ArmatureSlotSpriteDrag>().parentSlot.displayIndex = -1;
                trashcan.ThrowItem(tool.GetComponent<SpriteRenderer>(), 0.6f * Vector2.one);
                throwCount++;
                // This branch is tested first, so if every throw item lives in the main scene the
                // two counts are equal and the main-scene branch never runs. Example: 5 main-scene
                // throw slots plus 3 in the fridge give 8 drags, so the 5th throw sets
                // allThrowDone and the 8th sends the trashcan away.
                if (throwCount == throwAwayDrags.Count)
                {
                    Debug.Log("All Throw Done!");
                    AudioManager.Instance.PlaySoundEffect("UI/tray_out", 1f, 1f);
                    // Slides the trashcan 5 units right after a 1 s delay, then deactivates it and
                    // brings in the first refrigerator fruit.
                    trashcan.transform.DOLocalMoveX(5, 1).SetRelative().SetDelay(1).OnComplete(() =>
                    {
                        trashcan.gameObject.SetActive(false);
                        ShowRefrigeratorFruit();
                        AudioManager.Instance.PlaySoundEffect("Vo/39");
                    });
                }else if (throwCount == kitchenThrowCount)
                {
                    allThrowDone = true;
                    // The next phase starts here: rotate buttons and "drag" items in the main
                    // armature begin pulsing.
                    ShowRotateIndicator();
                    ShowDragIndicator(mainArmature, "drag");

                    OnClearUpDone();
                }
            }
            else
            {
                // Shows the partner slot at full white and destroys the drop-target object, so
                // that slot can't take another drop.
                Slot targetSlot = target.GetComponentInParent<Slot>();
                targetSlot.color = Color.white;
                AudioManager.Instance.PlaySoundEffect("right");
                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(target.transform);
                // DestroyImmediate is used rather than Destroy so the object is gone before any
                // later code in this handler runs.
                Object.DestroyImmediate(target);

                if (++clearAwayCount == clearAwayDrags.Count)
                {
                    Debug.Log("Clear Done!");

                    allClearDone = true;
                    OnClearUpDone();
                }
            }

            Object.DestroyImmediate(tool);
        }

        /// <summary>
        /// A fruit placed in its slot makes the slot white, then the target and fruit are destroyed
        /// immediately so that refrigeratorFruitParent.childCount already excludes them when
        /// ShowRefrigeratorFruit runs.
        /// </summary>
        void OnFruitDropIn(GameObject tool, GameObject target)
        {
            Slot targetSlot = target.GetComponentInParent<Slot>();
            targetSlot.color = Color.white;
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(targetSlot.currentDisplay.transform);
            Object.DestroyImmediate(target);
            Object.DestroyImmediate(tool.gameObject);

            ShowRefrigeratorFruit();

        }

        protected override void Start()
        {
            base.Start();
        }

        public void StartGame()
        {
            ShowDragIndicator(mainArmature, "throw");

            AudioManager.Instance.PlaySoundEffect("UI/tray_in");
            trashcan.transform.DOLocalMoveX(-5, 1).SetRelative();

            foreach (var btn in generator.allSwitchClick)
            {
                btn.touchEnable = true;
            }
            foreach (var btn in generator.allRotateClick)
            {
                btn.touchEnable = true;
            }
            foreach (var drag in generator.allDrager)
            {
                if (!drag.name.Contains("decay")) drag.DragEnable = true;
            }
        }

        /// <summary>
        /// With fruits left, slides child 0 left by 7.68 local units into view; with none left,
        /// plays the finish effects and closes the refrigerator close-up.
        /// </summary>
        void ShowRefrigeratorFruit()
        {

            if (refrigeratorFruitParent.childCount > 0)
            {
                refrigeratorFruitParent.GetChild(0).DOLocalMoveX(-7.68f, 0.5f).SetRelative();
            }
            else
            {
                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(refrigerator.GetSlot("refrigerator").currentDisplay.transform);
                cleanRefrigeratorView.GetComponentInChildren<ParticleSystem>().Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");

                // Input is blocked during the 1 s before the refrigerator slot returns to display
                // 0 and every "fruit_" slot is cleared.
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(1, () =>
                {
                    refrigerator.ChangeSlotDisplayIndex("refrigerator", 0);
                    foreach(var fruit in refrigerator.slots)
                    {
                        if (fruit.name.Contains("fruit_"))
                            fruit.color = Color.clear;
                    }

                    BlockLayer.Remove();
                    // Half a second later the main armature is shown again and the close-up
                    // hidden; OnSecondViewDone then checks whether both close-ups are open.
                    StartCoroutine(DelayCallBack(0.5f, () => 
                    {
                        mainArmature.transform.localScale = Vector3.one;
                        cleanRefrigeratorView.gameObject.SetActive(false);
                        OnSecondViewDone();
                    }));
                }));
                

               
            }
        }

        /// <summary>
        /// dragType selects both the voice line and which drags wake up: those on parentArmature
        /// whose parent slot names contain dragType. Other dragType values play no voice.
        /// </summary>
        void ShowDragIndicator(Armature parentArmature, string dragType)
        {
            if (dragType == "drag")
            {
                AudioManager.Instance.PlaySoundEffect("Vo/10", 1f, 0.5f);
            }
            else if(dragType == "throw")
            {
                AudioManager.Instance.PlaySoundEffect("Vo/12", 1f, 0.5f);
            }

            foreach (var dragItem in generator.allDrager)
            {
                // Entries in allDrager may already have been destroyed by OnDragToolDropIn, which
                // Unity's null check catches here.
                if (dragItem == null)
                    continue;

                if (parentArmature == dragItem.parentSlot.armature && dragItem.parentSlot.name.Contains(dragType))
                {
                    dragItem.DragEnable = true;
                    Vector3 cacheScale = dragItem.parentSlot.currentDisplay.transform.localScale;
                    // Pulses between the cached scale and 1.1 times it, looping forever with a
                    // random start delay of 0 to 0.5 s so items don't pulse in step.
                    dragItem.parentSlot.currentDisplay.transform.DOScale(cacheScale * 1.1f, 1).SetLoops(-1, LoopType.Yoyo).OnComplete(()=> 
                    {
                        dragItem.parentSlot.currentDisplay.transform.DOScale(cacheScale, 0.2f);
                    })
                    .SetDelay(Random.Range(0, 0.5f))
                    .SetEase(Ease.InOutSine);
                    
                    var heartP = dragItem.transform.Find("1public").GetComponent<ParticleSystem>();
                    if (heartP)
                        heartP.Play();
                }
            }
        }

        /// <summary>
        /// Only rotate buttons still touchable (not yet used) get the outline material and pulse;
        /// the previous material is stored in cacheMat first.
        /// </summary>
        void ShowRotateIndicator()
        {
            foreach (var btn in generator.allRotateClick)
            {
                if (btn.touchEnable)
                {
                    Transform rotateItem = btn.transform.GetComponentInParent<Slot>().currentDisplay.transform;
                    cacheMat[rotateItem] = rotateItem.GetComponent<SpriteRenderer>().material;
                    rotateItem.GetComponent<SpriteRenderer>().material = outLineMat;
                    Vector3 cacheScale = rotateItem.localScale;
                    rotateItem.DOScale(cacheScale * 1.1f, 1).SetLoops(-1, LoopType.Yoyo).OnComplete(() =>
                    {
                        rotateItem.DOScale(cacheScale, 0.2f);
                    }).SetDelay(Random.Range(0f, 0.5f))
                    .SetEase(Ease.InOutSine);

                    var heartP = btn.GetComponentInChildren<ParticleSystem>();
                    if (heartP)
                        heartP.Play();
                }
            }
        }

        /// <summary>
        /// Drains the washing pool: water_1 fades over 1 s after a 0.2 s delay, then water_2 over
        /// 0.5 s; after that the water particles stop and both water slots are hidden.
        /// </summary>
        void OnJigsawPlumbDone(JigsawSecondPopController controller)
        {
            CommonToolLogicManager.DOFadeSlot(washingPool.GetSlot("water_1"), new Color(1, 1, 1, 0), 1, Ease.OutQuad).SetDelay(0.2f).OnComplete(() =>
            {
                CommonToolLogicManager.DOFadeSlot(washingPool.GetSlot("water_2"), new Color(1, 1, 1, 0), 0.5f, Ease.OutQuad).OnComplete(() =>
                {
                    washingPool.transform.Find("water_particle").GetComponent<ParticleSystem>().Stop();
                    mainArmature.transform.Find("water_particle").GetComponent<ParticleSystem>().Stop();
                    washingPool.transform.Find("done_particle").GetComponent<ParticleSystem>().Play();
                    mainArmature.ChangeSlotDisplayIndex("water_2_click", -1);
                    mainArmature.ChangeSlotDisplayIndex("water_1", -1);

                    AudioManager.Instance.PlaySoundEffect("UI/shiny");
                    StartCoroutine(DelayCallBack(1, () =>
                    {
                        cleanWashingPoolView.SetActive(false);
                        mainArmature.transform.localScale = Vector3.one;
                        OnSecondViewDone();
                    }));
                });
            });
        }

        /// <summary>
        /// secondViewDoneDic gets an entry when each close-up touch is clicked, so the count is 2
        /// from the second opening on, and the handkerchief tool is shown on the first close-up
        /// finish after that.
        /// </summary>
        void OnSecondViewDone()
        {
            Debug.Log(secondViewDoneDic.Count);
            if (secondViewDoneDic.Count == 2)
            {
                LevelPageManager.Instance.uiController.ShowToolWithHand("HandkerchiefTool");
            }
        }

 
        /// <summary>
        /// Erases slots with the handkerchief; on completion it disables the tool, waits 0.7 s,
        /// hides it with a 0.2 s delay, and only then shows the first bar and removes the input
        /// block.
        /// </summary>
        public void OnToolHandkerchiefHover(CollisionTriggerTool tool)
        {
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, () => 
            {
                BlockLayer.Show("BlockLayer2");
                tool.SetDragEnable(false);

                StartCoroutine(DelayCallBack(0.7f, () => 
                {
                    BaseGameUIController.HideTransform(tool, () => 
                    {
                        LevelPageManager.Instance.uiController.ShowFirstBar();
                        BlockLayer.Remove();
                    }).SetDelay(0.2f);
                }));
                
            });
        }

   

        public void OnPenClickClick(Button btn)
        {
            // Drops the last 9 characters of the button name and adds "Icons", so a 12-character
            // name keeps its first 3; a name shorter than 9 characters makes Substring throw.
            string barName = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(barName);

            LevelPageManager.Instance.uiController.ShowSecondBar(barName);

            // The three decoration openers differ only in their voice line; the diamond opener
            // plays none.
            mainArmature.transform.localScale = Vector3.zero;
            cleanRefrigeratorView.gameObject.SetActive(true);
            cleanRefrigeratorView.GetComponentInChildren<Armature>().transform.localPosition = Vector3.zero;
            AudioManager.Instance.PlaySoundEffect("Vo/40", 1f, 0.5f);
        }

        public void OnStickerClickClick(Button btn)
        {
            string barName = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(barName);

            LevelPageManager.Instance.uiController.ShowSecondBar(barName);

            mainArmature.transform.localScale = Vector3.zero;
            cleanRefrigeratorView.gameObject.SetActive(true);
            cleanRefrigeratorView.GetComponentInChildren<Armature>().transform.localPosition = Vector3.zero;
            AudioManager.Instance.PlaySoundEffect("Vo/41", 1f, 0.5f);
        }


        public void OnDiamondClickClick(Button btn)
        {
            string barName = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(barName);

            LevelPageManager.Instance.uiController.ShowSecondBar(barName);

            mainArmature.transform.localScale = Vector3.zero;
            cleanRefrigeratorView.gameObject.SetActive(true);
            cleanRefrigeratorView.GetComponentInChildren<Armature>().transform.localPosition = Vector3.zero;
        }


        /// <summary>
        /// Picking a pen colour enables painting; OnPenConfirmed turns painting off before counting
        /// the confirmation.
        /// </summary>
        public void OnChangePen(GameObject go)
        {
            decoRefrigerator.ChangePenColor(go);
            decoRefrigerator.allowPaint = true;
        }

        public void OnPenConfirmed()
        {
            decoRefrigerator.allowPaint = false;
            OnDecorationConfirmed();
        }

        public void OnChangeSticker(GameObject go)
        {
            decoRefrigerator.AddSticker(go);
        }

        public void OnStickerConfirmed()
        {
            OnDecorationConfirmed();
        }

        public void OnChangeDiamond(GameObject go)
        {
            decoRefrigerator.AddSticker(go);
        }

        public void OnDiamondConfirmed()
        {
            OnDecorationConfirmed();
        }

        /// <summary>
        /// Takes the picked icon's sibling index as the display index of slotName in mainArmature.
        /// A copy of that display flies from the touch point at 0.3 scale to the display's spot
        /// over 0.5 s, then the slot switches to it and the copy fades out and is destroyed.
        /// </summary>
        void ChangeSlotDisplay(string slotName, GameObject go, Armature arm = null)
        {
            int index = go.transform.GetSiblingIndex();

            if (arm == null)
                arm = mainArmature;

            Slot displaySlot = mainArmature.GetSlot(slotName);
            Transform target = displaySlot.transform.GetChild(index);

            var clickPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Offsets z by 0.001 toward the camera so the flying copy draws in front of the
            // display it copies.
            clickPos.z = target.position.z - 0.001f;
            Transform newDisplay = Instantiate(target, clickPos, target.rotation, target.parent);
            newDisplay.localScale = target.localScale * 0.3f;
            newDisplay.gameObject.SetActive(true);

            var posTarget = target.localPosition;
            posTarget.z -= 0.001f;
            newDisplay.DOScale(target.localScale, 0.5f);
            newDisplay.DOLocalMove(posTarget, 0.5f).OnComplete(() => 
            {
                displaySlot.color = Color.white;
                displaySlot.displayIndex = index;
                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(target);
                newDisplay.GetComponent<SpriteRenderer>().DOFade(0, 0.5f).OnComplete(() => 
                {
                    Destroy(newDisplay.gameObject);
                });
            });

            LevelPageManager.Instance.PlayRandomSound();
        }

        int decoConfirmedCount;
        /// <summary>
        /// Counts confirmations of any kind, so three confirms of the same category also reach 3
        /// and show the next-step button.
        /// </summary>
        void OnDecorationConfirmed()
        {
            if (++decoConfirmedCount == 3)
            {
                LevelPageManager.Instance.uiController.ShowNextStepBtn(() => 
                {
                    StartCoroutine(StartFinishStory());
                });
            }
        }

        /// <summary>
        /// Runs after each phase ends; it plays a sound every time, but the close-up touches unlock
        /// only once the throw, clear and rotate phases are all done.
        /// </summary>
        void OnClearUpDone()
        {
            LevelPageManager.Instance.PlayRandomSoundImmediately();
            if (allClearDone && allRotateDone && allThrowDone)
            {
                cleanRefrigeratorTouch.touchEnable = true;
                cleanRefrigeratorTouch.transform.Find("Arrow").gameObject.SetActive(true);
                cleanWashingPoolTouch.touchEnable = true;
                cleanWashingPoolTouch.transform.Find("Arrow").gameObject.SetActive(true);
                cleanRefrigeratorTouch.onClick.AddListener(() => 
                {
                    mainArmature.transform.localScale = Vector3.zero;
                    cleanRefrigeratorTouch.transform.Find("Arrow").gameObject.SetActive(false);
                    cleanRefrigeratorView.GetComponentInChildren<Armature>().transform.localPosition = Vector3.zero;
                    cleanRefrigeratorTouch.touchEnable = false;
                    // Dictionary.Add throws on a duplicate key, so each touch must be recorded
                    // only once; touchEnable is set false above in the same handler.
                    secondViewDoneDic.Add(cleanRefrigeratorTouch, true);

                    LevelPageManager.Instance.uiController.ShowHandClickTip(refrigerator.GetSlot("refrigerator").currentDisplay.transform.position);

                    // The trashcan returns for the refrigerator's throw items, but only if it is
                    // currently inactive.
                    if (!trashcan.gameObject.activeSelf)
                    {
                        trashcan.gameObject.SetActive(true);
                        AudioManager.Instance.PlaySoundEffect("UI/tray_in");
                        trashcan.transform.DOLocalMoveX(-5, 1).SetRelative();
                    }

                    // Shows an interstitial ad unless ads were removed by an in-app purchase.
                    if(!PluginManager.Instance.IsAdRemovedByIAP)
                        AdsManager.Instance.ShowInterstitialWithLoading();


                });
                cleanWashingPoolTouch.onClick.AddListener(() => 
                {
                    AudioManager.Instance.PlaySoundEffect("Vo/37");
                    mainArmature.transform.localScale = Vector3.zero;
                    cleanWashingPoolTouch.transform.Find("Arrow").gameObject.SetActive(false);
                    cleanWashingPoolView.GetComponentInChildren<Armature>().transform.localPosition = Vector3.zero;
                    // The jigsaw popup opens 1 s after the close-up is shown.
                    StartCoroutine(DelayCallBack(1, () =>
                    {
                        LevelPageManager.Instance.uiController.ShowSecondPopup<JigsawSecondPopController>("JigsawPlumbPopup", cleanWashingPoolTouch.transform);
                    }));
                    cleanWashingPoolTouch.touchEnable = false;
                    secondViewDoneDic.Add(cleanWashingPoolTouch, true);

                    // The trashcan has no role in the washing-pool close-up, so if it is out it
                    // slides away and is deactivated.
                    if (trashcan.gameObject.activeSelf)
                    {
                        AudioManager.Instance.PlaySoundEffect("UI/tray_out");
                        trashcan.transform.DOLocalMoveX(5, 1).SetRelative().OnComplete(()=> 
                        {
                            trashcan.gameObject.SetActive(false);
                        });
                    }
                });
               
            }
        }
        protected override void OnAllToolsDone()
        {
            StartCoroutine(StartFinishStory());
        }

        protected override void OnGameDone()
        {
            base.OnGameDone();
        }

        /// <summary>
        /// Shows the story.
        /// </summary>
        /// <param name="callBack">Call back.</param>
        public void ShowStory(System.Action callBack)
        {
            // OnStoryEnd is subscribed after StartStory is called; when it fires, callBack runs
            // first and then the start story's skeleton moves under finishStory.
            startStory.StartStory();

            startStory.OnStoryEnd += () =>
            {
                callBack();
                startStory.mainSkAnimation.transform.SetParent(finishStory.transform);
                startStory.mainSkAnimation.transform.localScale = Vector3.one * 1.01f;
                startStory.mainSkAnimation.transform.DOLocalMoveZ(0, 0);
                // Sets the finish story's first animation and freezes it with timeScale 0, so the
                // reused skeleton holds that pose until finishStory plays it.
                startStory.mainSkAnimation.state.SetAnimation(0, finishStory.SoundDatas[0].animation, false);
                startStory.mainSkAnimation.timeScale = 0;
                finishStory._skAnimations.Add(startStory.mainSkAnimation);
            };

        }


        /// <summary>
        /// Blocks input for the whole sequence: 0.5 s, hide both bars, play the finish story's
        /// first sound, wait 1.5 s, then OnGameDone.
        /// </summary>
        IEnumerator StartFinishStory()
        {
            BlockLayer.Show("BlockLayer2");
            yield return new WaitForSeconds(0.5f);
            LevelPageManager.Instance.uiController.HideFirstBar();
            LevelPageManager.Instance.uiController.HideSecondBar(false);
            AudioManager.Instance.PlaySoundEffect(finishStory.SoundDatas[0].filePath);
            yield return new WaitForSeconds(1.5f);
            OnGameDone();

            BlockLayer.Remove();
        }


    }
}
