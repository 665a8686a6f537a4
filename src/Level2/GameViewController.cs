/*
 * Drives one level as a chain of stages in which each finished step unlocks the next. SetupGame
 * wires every draggable, switch, rotate and touch callback with input disabled, and StartGame
 * turns input on. The throw, clear and rotate tallies feed OnClearUpDone, which offers the first
 * tool once all three flags are set. Each tool handler then offers the next tool through
 * ShowToolWithHand until ShowSecondPopClick arms four close-up touches; while a close-up is open,
 * the main container is scaled to zero and viewSwitchParent is hidden. Once four touches are
 * recorded, the next finished close-up starts the bath, the bath's end shows the decoration bars,
 * and the third decoration confirmation leads to the finish story.
 */
using System.Collections;
using System.Collections.Generic;
using Bone2D;
using DG.Tweening;
using GameUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Assertions;

namespace Level2
{
    public class GameViewController : BaseGameViewController
    {
        /// <summary>
        /// Activated in Awake. When it ends, ShowStory moves its main animation under finishStory,
        /// so both stories share that animation.
        /// </summary>
        public LevelStartStory startStory;
        public LevelFinishStory finishStory;

        /// <summary>
        /// Parent of the view-switch buttons. It is hidden until StartGame's opening pan ends, and
        /// it is hidden again whenever a close-up or the bath covers the main scene.
        /// </summary>
        public GameObject viewSwitchParent;
        /// <summary>
        /// Supplies the switch, rotate, target and draggable collections that SetupGame, StartGame
        /// and the indicator methods iterate.
        /// </summary>
        public CleanupGameGenerator generator;
        /// <summary>
        /// Receives thrown items. Each throw draggable is registered with it and aims at its target
        /// collider. It slides in by -5 on x in StartGame and back out by +5 after the last throw.
        /// </summary>
        public Trashcan trashcan;
        /// <summary>
        /// Panned by StartGame and by the ScrollTo methods through normalized positions.
        /// </summary>
        public ScrollRect mainScrollRect;
        /// <summary>
        /// Filled in SetupGame from every ArmatureSlotSpriteDrag under container, replacing
        /// whatever was assigned in the inspector.
        /// </summary>
        public ArmatureSlotSpriteDrag[] drags;

        /// <summary>
        /// Each of these four touches opens one close-up. Each is disabled in SetupGame, enabled
        /// with its arrow in ShowSecondPopClick, and records itself in secondViewDoneDic when
        /// clicked.
        /// </summary>
        public SpriteTouch fixWallTouch;
        public SpriteTouch cleanToiletTouch;
        public SpriteTouch cleanWashbasinTouch;
        public SpriteTouch cleanBathtubTouch;

        /// <summary>
        /// Close-up views shown while container is scaled to zero. Each holds an Armature whose
        /// animator speed the brush handlers pause and resume.
        /// </summary>
        public GameObject cleanToiletView;
        public GameObject cleanWashbasinView;
        public GameObject cleanBathtubView;
        public GameObject bathView;

        /// <summary>
        /// Tallies compared with list sizes using ==, so each must rise exactly once per finished
        /// item. The matching flag is set when a tally reaches its total, and OnClearUpDone reads
        /// the flags to choose the next hint.
        /// </summary>
        private int throwCount = 0;
        private int clearAwayCount = 0;
        private bool allRotateDone = false;
        private bool allClearDone = false;
        private bool allThrowDone = false;

        /// <summary>
        /// Draggables whose name contains "_drag". They are dropped back onto a paired slot, and
        /// clearAwayCount is compared with this list's Count.
        /// </summary>
        public List<ArmatureSlotSpriteDrag> clearAwayDrags = new List<ArmatureSlotSpriteDrag>();
        /// <summary>
        /// Draggables whose name contains "_throw". throwCount is compared with this list's Count.
        /// </summary>
        public List<ArmatureSlotSpriteDrag> throwAwayDrags = new List<ArmatureSlotSpriteDrag>();
        public Material outLineMat;
        /// <summary>
        /// Original material of a rotate item outlined by ShowRotateIndicator. It stays null until
        /// that method has run.
        /// </summary>
        private Material cacheMat;

        private int rotateCount = 0;
        /// <summary>
        /// Decoration confirmations so far. The next-step button appears when this reaches exactly
        /// 3.
        /// </summary>
        private int decoConfirmedCount = 0;

        /// <summary>
        /// Only the count of this dictionary is read. Dictionary.Add throws if the same touch is
        /// added twice.
        /// </summary>
        public Dictionary<SpriteTouch, bool> secondViewDoneDic = new Dictionary<SpriteTouch, bool>();

        /// <summary>
        /// Slot names in mainArmature used by the decoration handlers. The OnChange methods swap
        /// these slots' displays, and the OnConfirmed methods place a particle on them.
        /// </summary>
        private string bathtubSlotName = "bathtub_click_1";

        private string closesSlotName = "closestool_click_1";

        private string landSlotName = "land_1";

        private string mirrorSlotName = "mirror_rotate_1";

        private string wallSlotName = "wall_1";

        private string washbasinSlotName = "washbasin_click_1";

        /// <summary>
        /// Keeps the start story visible and the switch buttons hidden until the game begins. All
        /// wiring happens in the SetupGame coroutine.
        /// </summary>
        void Awake()
        {
            startStory.gameObject.SetActive(true);
            viewSwitchParent.gameObject.SetActive(false);

            StartCoroutine(SetupGame());
        }

        /// <summary>
        /// Wires the level's interactive pieces with input switched off. SetupTools is scheduled
        /// through DelayCallBack one second after the listeners are attached.
        /// </summary>
        IEnumerator SetupGame()
        {
            drags = container.GetComponentsInChildren<ArmatureSlotSpriteDrag>();
            foreach (var drag in drags)
            {
                // A draggable that is not yet awake gets a single end-of-frame wait. The loop then
                // continues with it whether or not it has woken.
                if (!drag.awake)
                {
                    Debug.Log("wait.....");
                    yield return new WaitForEndOfFrame();
                }

                // The name decides the role. Items with "_drag" return to a paired slot, items
                // with "_throw" go to the trashcan, and any other draggable is left unwired.
                if (drag.name.Contains("_drag"))
                {
                    // The paired slot's name joins what FormerPart and LatterPart return for the
                    // parent slot name around "_drag". The result is looked up in the same
                    // armature, and a missing slot is logged as an error.
                    string formerPart = drag.parentSlot.name.FormerPart("_drag");
                    string latterPart = drag.parentSlot.name.LatterPart("_drag");
                    string targetSlotName = formerPart + latterPart;
                    var targetSlot = drag.parentSlot.armature.GetSlot(targetSlotName);
                    if (targetSlot == null)
                    {
                        Debug.LogError($"没有找到可以拖动的【{drag.parentSlot.name}】插槽对应的另外一个插槽名为【{targetSlotName}】的插槽，请检查！！！");
                    }

                    // The drop target is the paired slot's child named after the slot plus
                    // "_dragtarget". Its Collider2D is added as a specified target, which
                    // OnDragToolPick and OnDragToolDrop read back as specifiedTargets[0].
                    var targetTrans = targetSlot.transform.Find(targetSlot.name + "_dragtarget");
                    drag.hover.AddSpecifiedTarget(targetTrans.GetComponent<Collider2D>());
                    clearAwayDrags.Add(drag);
                    drag.targetSlot = targetSlot;
                    // Starts undraggable. StartGame and ShowDragIndicator set DragEnable on
                    // draggables from generator.allDrager. Pick, drop and drop-in use the same
                    // three handlers as the throw branch.
                    drag.DragEnable = false;
                    drag.hover.callBack.OnPickEvent.AddListener(OnDragToolPick);
                    drag.hover.callBack.OnDropEvent.AddListener(OnDragToolDrop);
                    drag.hover.callBack.OnDropInEvent.AddListener(OnDragToolDropIn);
                }
                else if (drag.name.Contains("_throw"))
                {
                    drag.DragEnable = false;
                    throwAwayDrags.Add(drag);
                    // Throw items aim at the trashcan's target collider, with its Arrow child
                    // passed along. RegistTarget hands the item's transform to the trashcan.
                    drag.hover.AddSpecifiedTarget(trashcan.target, trashcan.target.transform.Find("Arrow"));
                    drag.hover.callBack.OnPickEvent.AddListener(OnDragToolPick);
                    drag.hover.callBack.OnDropEvent.AddListener(OnDragToolDrop);
                    drag.hover.callBack.OnDropInEvent.AddListener(OnDragToolDropIn);
                    trashcan.RegistTarget(drag.transform);
                }
            }

            // Since C# 5 each foreach pass has a fresh btn, so every closure reports its own
            // button.
            foreach (var btn in generator.allSwitchClick)
            {
                btn.onClick.AddListener(() => { OnSwitchBtnClick(btn); });
                btn.touchEnable = false;
            }

            foreach (var btn in generator.allRotateClick)
            {
                btn.onClick.AddListener(() => { OnRotateBtnClick(btn); });
                btn.touchEnable = false;
            }

            // Targets whose names contain skirt, toy or book are not enabled here. The closet
            // branch of OnSwitchBtnClick switches the colliders of the book, skirt and toy slots
            // as the closet opens and closes.
            foreach (var target in generator.allTarget)
            {
                if (!target.name.Contains("skirt") && !target.name.Contains("toy") && !target.name.Contains("book"))
                {
                    target.enabled = true;
                }
            }

            fixWallTouch.touchEnable = false;
            // The wall opens a jigsaw popup anchored at this touch, so container stays visible.
            // Completion arrives through OnJigsawWallDone.
            fixWallTouch.onClick.AddListener(() =>
            {
                fixWallTouch.transform.Find("Arrow").gameObject.SetActive(false);
                LevelPageManager.Instance.uiController.ShowSecondPopup<JigsawSecondPopController>(
                    "JigsawWallPopup", fixWallTouch.transform);
                fixWallTouch.touchEnable = false;
                secondViewDoneDic.Add(fixWallTouch, true);
                AudioManager.Instance.PlaySoundEffect("Vo/19", 1, 0.5f);
            });

            cleanToiletTouch.touchEnable = false;
            cleanToiletTouch.onClick.AddListener(() =>
            {
                // Opening the toilet close-up hides the main scene by zero scale and moves the
                // close-up armature to its parent's origin. OnToolBrush1Hover restores the scale
                // and the switch buttons.
                viewSwitchParent.gameObject.SetActive(false);
                this.container.localScale = Vector3.zero;
                cleanToiletTouch.transform.Find("Arrow").gameObject.SetActive(false);
                cleanToiletView.GetComponentInChildren<Armature>().transform.localPosition = Vector3.zero;
                LevelPageManager.Instance.uiController.ShowToolWithHand("Cleanser1Tool");
                cleanToiletTouch.touchEnable = false;
                secondViewDoneDic.Add(cleanToiletTouch, true);
                AudioManager.Instance.PlaySoundEffect("Vo/23", 1, 0.5f);
            });
            cleanWashbasinTouch.touchEnable = false;
            cleanWashbasinTouch.onClick.AddListener(() =>
            {
                viewSwitchParent.gameObject.SetActive(false);
                this.container.localScale = Vector3.zero;
                cleanWashbasinTouch.transform.Find("Arrow").gameObject.SetActive(false);
                cleanWashbasinView.GetComponentInChildren<Armature>().transform.localPosition = Vector3.zero;
                // An interstitial ad is shown unless ads were removed by purchase. The tool and
                // voice follow 0.5 seconds later through DelayCallBack.
                if (!PluginManager.Instance.IsAdRemovedByIAP)
                {
                    AdsManager.Instance.ShowInterstitialWithLoading();
                }

                StartCoroutine(DelayCallBack(0.5f, () =>
                {
                    LevelPageManager.Instance.uiController.ShowToolWithHand("Cleanser2Tool");
                    AudioManager.Instance.PlaySoundEffect("Vo/26", 1, 0.5f);
                }));
                // "2bubble" is started and frozen at speed 0. OnToolBrush2Hover sets the speed to
                // 1, and OnToolsEnd and the hover-out handler set it back to 0, so the animation
                // moves only while that brush is on target.
                cleanWashbasinView.GetComponentInChildren<Armature>().PlayAnimation("2bubble");
                cleanWashbasinView.GetComponentInChildren<Armature>().animator.speed = 0;
                cleanWashbasinTouch.touchEnable = false;
                secondViewDoneDic.Add(cleanWashbasinTouch, true);
            });
            cleanBathtubTouch.touchEnable = false;
            cleanBathtubTouch.onClick.AddListener(() =>
            {
                // The bathtub close-up uses the same hiding and ad steps. Its bubble animation
                // starts later, in OnToolHandkerchief3Hover.
                viewSwitchParent.gameObject.SetActive(false);
                this.container.localScale = Vector3.zero;
                cleanBathtubTouch.transform.Find("Arrow").gameObject.SetActive(false);
                cleanBathtubView.GetComponentInChildren<Armature>().transform.localPosition = Vector3.zero;
                if (!PluginManager.Instance.IsAdRemovedByIAP)
                {
                    AdsManager.Instance.ShowInterstitialWithLoading();
                }

                StartCoroutine(DelayCallBack(0.5f, () =>
                {
                    LevelPageManager.Instance.uiController.ShowToolWithHand("Cleanser3Tool");
                    AudioManager.Instance.PlaySoundEffect("Vo/27", 1, 0.5f);
                }));
                cleanBathtubTouch.touchEnable = false;
                secondViewDoneDic.Add(cleanBathtubTouch, true);
            });

            StartCoroutine(DelayCallBack(1f, () => { SetupTools(); }));
        }

        /// <summary>
        /// Binds each named tool to its target through SetupCollisionTriggerToolTarget. Those tools
        /// then reach the OnTool...Hover handlers below.
        /// </summary>
        void SetupTools()
        {
            #region Second Step

            // toolNames and targets are parallel arrays. Each tool at index i is paired with the
            // target at the same index, so both must keep the same length and order.
            var toolNames = new[]
            {
                "ShovelTool", "BroomTool", "MopTool", "BrushTool", "Cleanser1Tool", "Sponge1Tool", "Brush1Tool",
                "Cleanser2Tool", "Brush2Tool", "Sponge2Tool", "Handkerchief2Tool", "Cleanser3Tool", "Brush3Tool",
                "Handkerchief3Tool", "ShowerTool", "BubbleTool"
            };
            var targets = new[]
            {
                "snow_remov_", "cleanser_dust_swap_", "water_remov_", "fissure_remov_", "toilet_dust_", "toilet_dust_",
                "addle_target", "washbasin_dust_", "in_washbasin_dust_", "out_washbasin_dust_",
                "mirror_washbasin_dust_5_target", "bath_dust_", "out_bath_dust_", "in_bath_dust_", "shower_target",
                "bubble_target"
            };
            SetupCollisionTriggerToolTarget(toolNames, targets);

            #endregion
        }

        void OnSwitchBtnClick(SpriteTouch touch)
        {
            var parentSlot = touch.GetComponentInParent<Slot>();
            // Toggles between displays 0 and 1. Any other index, such as -1, becomes 0.
            parentSlot.displayIndex = parentSlot.displayIndex == 0 ? 1 : 0;
            Debug.Log("OnSwitchBtnClick: " + touch.name);
            if (touch.name.Contains("windows"))
            {
            }
            else if (touch.name.Contains("closet"))
            {
                // For the closet, display 1 counts as open. Opening enables the colliders of
                // book_1 to book_3, skirt_1 to skirt_4 and toy_1 to toy_3, and closing disables
                // them; missing slots or colliders are skipped.
                bool isOpen = parentSlot.displayIndex == 1;
                for (int i = 1; i < 4; i++)
                {
                    string bookSlotName = "book_" + i;
                    var slot = mainArmature.GetSlot(bookSlotName);
                    if (slot)
                    {
                        var coll = slot.GetComponentInChildren<Collider2D>();
                        if (coll)
                        {
                            coll.enabled = isOpen;
                        }
                    }
                }

                // Here i < 5 visits skirt_1 to skirt_4, one more slot than the book and toy loops
                // visit.
                for (int i = 1; i < 5; i++)
                {
                    string skirtSlotName = "skirt_" + i;
                    var slot = mainArmature.GetSlot(skirtSlotName);
                    if (slot)
                    {
                        var coll = slot.GetComponentInChildren<Collider2D>();
                        if (coll)
                        {
                            coll.enabled = isOpen;
                        }
                    }
                }

                for (int i = 1; i < 4; i++)
                {
                    string toySlotName = "toy_" + i;
                    var slot = mainArmature.GetSlot(toySlotName);
                    if (slot)
                    {
                        var coll = slot.GetComponentInChildren<Collider2D>();
                        if (coll)
                        {
                            coll.enabled = isOpen;
                        }
                    }
                }
            }
        }

        void OnRotateBtnClick(SpriteTouch touch)
        {
            // Rotates the parent of the slot's inherited slot back to zero over 0.5 seconds and
            // places a particle when done. DOKill(true) then ends the tweens on the display,
            // including the pulse started by ShowRotateIndicator, before the cached material is
            // put back.
            AudioManager.Instance.PlaySoundEffect("place", 1, 0);
            var parentSlot = touch.GetComponentInParent<Slot>();
            parentSlot.inheritSlot.parent.DOLocalRotate(Vector3.zero, 0.5f).OnComplete(() =>
            {
                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(parentSlot.currentDisplay.transform);
            });
            parentSlot.currentDisplay.transform.DOKill(true);
            if (cacheMat != null)
            {
                parentSlot.currentDisplay.GetComponent<SpriteRenderer>().material = cacheMat;
            }

            // Disabling the touch and stopping its particle mark this item as done, so rotateCount
            // is meant to rise once per rotate button.
            touch.touchEnable = false;
            var par = touch.GetComponentInChildren<ParticleSystem>();
            if (par)
            {
                par.Stop();
            }

            // Pre-increment, then compare. With 3 rotate buttons, the third click makes
            // rotateCount 3, sets allRotateDone and calls OnClearUpDone.
            if (++rotateCount == generator.allRotateClick.Count)
            {
                Debug.Log("Rotate Done!");
                allRotateDone = true;
                OnClearUpDone();
            }
        }

        /// <summary>
        /// Shows where the picked item belongs. The first specified target's SpriteRenderer takes
        /// the sprite and material of its slot's current display, tinted black at half alpha. This
        /// applies only when that collider is enabled and carries a SpriteRenderer.
        /// </summary>
        void OnDragToolPick(GameObject tool)
        {
            var handler = tool.GetComponent<SpriteDragHoverListener>();
            var target = handler.specifiedTargets[0];
            var targetSprite = target.GetComponent<SpriteRenderer>();
            var targetSlot = target.GetComponentInParent<Slot>();
            SpriteRenderer invisSpriteRender = null;
            if (targetSlot)
            {
                invisSpriteRender = targetSlot.currentDisplay.GetComponent<SpriteRenderer>();
            }

            if (target.enabled && targetSprite)
            {
                targetSprite.sprite = invisSpriteRender.sprite;
                targetSprite.material = invisSpriteRender.material;
                targetSprite.color = new Color(0, 0, 0, 0.5f);
            }

            // The item's particle stops while it is held and restarts in OnDragToolDrop.
            var par = tool.GetComponentInChildren<ParticleSystem>();
            if (par)
            {
                par.Stop();
            }

            AudioManager.Instance.PlaySoundEffect("UI/tools_picked", 1, 0f);
        }

        void OnDragToolDrop(GameObject tool)
        {
            var handler = tool.GetComponent<SpriteDragHoverListener>();
            var target = handler.specifiedTargets[0];
            var targetSprite = target.GetComponent<SpriteRenderer>();
            // Any drop hides the silhouette again by zeroing its alpha. A matching drop also
            // triggers OnDragToolDropIn.
            if (target.enabled && targetSprite)
            {
                targetSprite.color = new Color(0, 0, 0, 0);
            }

            var par = tool.GetComponentInChildren<ParticleSystem>();
            if (par)
            {
                par.Play();
            }

            AudioManager.Instance.PlaySoundEffect("UI/tools_picked", 1, 0f);
        }

        void OnDragToolDropIn(GameObject tool, GameObject target)
        {
            // Tool names containing "waste" take the trashcan branch. Every other drop-in is
            // treated as a returned item.
            if (tool.name.Contains("waste"))
            {
                // ThrowItem gets the sprite with a 0.8 scale vector. On the last throw, the
                // trashcan slides +5 on x after a 1 second delay, reversing StartGame's -5.
                trashcan.ThrowItem(tool.GetComponent<SpriteRenderer>(), Vector2.one * 0.8f);
                if (++throwCount == throwAwayDrags.Count)
                {
                    Debug.Log("Throw Done!");
                    AudioManager.Instance.PlaySoundEffect("UI/tray_out", 1, 1f);
                    trashcan.transform.DOLocalMoveX(5, 1f).SetRelative().SetDelay(1);
                    allThrowDone = true;
                    OnClearUpDone();
                }
            }
            else
            {
                // A returned item turns its target slot white, places a particle and destroys the
                // target object at once. The tally is checked against clearAwayDrags.
                var tarSlot = target.GetComponentInParent<Slot>();
                tarSlot.color = Color.white;
                AudioManager.Instance.PlaySoundEffect("right", 1, 0f);
                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(target.transform);
                DestroyImmediate(target);
                if (++clearAwayCount == clearAwayDrags.Count)
                {
                    Debug.Log("Clear Done!");
                    allClearDone = true;
                    OnClearUpDone();
                }
            }

            // The dragged tool is destroyed in both branches, after the branch has used its
            // SpriteRenderer.
            DestroyImmediate(tool);
        }

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Blocks input while the scroll view pans to the right end over 1.75 seconds. When that
        /// ends, it pans back left over 1.5 seconds after a 0.2 second delay, shows the throw
        /// indicator and the trashcan, and enables every switch, rotate and drag input.
        /// </summary>
        public void StartGame()
        {
            BlockLayer.Show("BlockLayer2");
            mainScrollRect.DONormalizedPos(new Vector2(1f, 0), 1.75f).OnComplete(() =>
            {
                mainScrollRect.DONormalizedPos(new Vector2(0f, 0), 1.5f).SetDelay(0.2f);
                ShowDragIndicator(mainArmature, "throw");
                AudioManager.Instance.PlaySoundEffect("UI/tray_in", 1, 0f);
                trashcan.transform.DOLocalMoveX(-5, 1f).SetRelative();
                viewSwitchParent.gameObject.SetActive(true);
                BlockLayer.Remove();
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
                    drag.DragEnable = true;
                }
            });
        }

        /// <summary>
        /// In ScrollRect terms, (0, 1) is the left and top edge. ScrollToRight uses (1, 0), the
        /// right and bottom edge.
        /// </summary>
        public void ScrollToLeft()
        {
            mainScrollRect.DONormalizedPos(new Vector2(0f, 1f), 0.75f);
        }

        public void ScrollToRight()
        {
            mainScrollRect.DONormalizedPos(new Vector2(1, 0), 0.75f);
        }

        /// <summary>
        /// Runs after BrushTool finishes. It arms all four close-up touches and shows their arrows,
        /// so they may be opened in any order.
        /// </summary>
        void ShowSecondPopClick()
        {
            fixWallTouch.touchEnable = true;
            fixWallTouch.transform.Find("Arrow").gameObject.SetActive(true);
            cleanBathtubTouch.touchEnable = true;
            cleanBathtubTouch.transform.Find("Arrow").gameObject.SetActive(true);
            cleanWashbasinTouch.touchEnable = true;
            cleanWashbasinTouch.transform.Find("Arrow").gameObject.SetActive(true);
            cleanToiletTouch.touchEnable = true;
            cleanToiletTouch.transform.Find("Arrow").gameObject.SetActive(true);
        }

        /// <summary>
        /// After 0.5 seconds, hides the main scene and the switch buttons, moves the bath armature
        /// to its parent's origin, plays "1standby" and shows the bath UI.
        /// </summary>
        void StartBath()
        {
            AudioManager.Instance.PlaySoundEffect("Vo/27_1", 1, 1f);
            StartCoroutine(DelayCallBack(0.5f, () =>
            {
                viewSwitchParent.gameObject.SetActive(false);
                container.localScale = Vector3.zero;
                var bathArmature = bathView.GetComponentInChildren<Armature>();
                bathArmature.transform.localPosition = Vector3.zero;
                bathArmature.PlayAnimation("1standby");
                LevelPageManager.Instance.uiController.ShowBathUI();
            }));
        }

        /// <summary>
        /// The particle is placed on the fissure slot's current display before its displayIndex is
        /// set to -1. The wall then counts toward OnSecondViewDone.
        /// </summary>
        void OnJigsawWallDone(JigsawSecondPopController controller)
        {
            var fisSlot = mainArmature.GetSlot("fissure_remove_1");
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(fisSlot.currentDisplay.transform);
            fisSlot.displayIndex = -1;
            OnSecondViewDone();
        }

        /// <summary>
        /// Stops the close-up animation when a brush tool ends, so it advances only while
        /// scrubbing.
        /// </summary>
        void OnToolsEnd(CollisionTriggerTool tool)
        {
            if (tool.name == "Brush3Tool")
            {
                cleanBathtubView.GetComponentInChildren<Armature>().animator.speed = 0;
            }
            else if (tool.name == "Brush2Tool")
            {
                cleanWashbasinView.GetComponentInChildren<Armature>().animator.speed = 0;
            }
            else if (tool.name == "Brush1Tool")
            {
                cleanToiletView.GetComponentInChildren<Armature>().animator.speed = 0;
            }
        }

        /// <summary>
        /// Hover-out pauses the bathtub animation, the same way OnToolsEnd does for Brush3Tool. The
        /// washbasin and toilet variants below match Brush2Tool and Brush1Tool.
        /// </summary>
        void OnToolBrush3HoverOut(CollisionTriggerTool tool)
        {
            cleanBathtubView.GetComponentInChildren<Armature>().animator.speed = 0;
        }

        void OnToolBrush2HoverOut(CollisionTriggerTool tool)
        {
            cleanWashbasinView.GetComponentInChildren<Armature>().animator.speed = 0;
        }

        void OnToolBrush1HoverOut(CollisionTriggerTool tool)
        {
            cleanToiletView.GetComponentInChildren<Armature>().animator.speed = 0;
        }

        /// <summary>
        /// Arms every SpriteTouch in the bathtub close-up whose name contains "bug". realBugs is
        /// shared by all their closures, and removing the last bug offers Handkerchief3Tool.
        /// </summary>
        void ShowBathtubBugsClick()
        {
            AudioManager.Instance.PlaySoundEffect("germ/g1", 1f, 0);
            AudioManager.Instance.PlaySoundEffect("germ/g2", 1f, 3f);
            AudioManager.Instance.PlaySoundEffect("germ/g3", 1f, 7f);

            var bugs = cleanBathtubView.GetComponentInChildren<Armature>().GetComponentsInChildren<SpriteTouch>();
            List<SpriteTouch> realBugs = new List<SpriteTouch>();
            foreach (var bug in bugs)
            {
                if (!bug.name.Contains("bug"))
                {
                    continue;
                }
                realBugs.Add(bug);
                var arrow = bug.transform.Find("Arrow");
                arrow.gameObject.SetActive(true);
                // Each bug reacts once. Its arrow hides and all its listeners are removed on the
                // first click.
                bug.onClick.AddListener(() =>
                {
                    AudioManager.Instance.PlaySoundEffect("hit_germ", 1, 1);
                    // The int overload of Random.Range excludes its maximum, so the sound is "g4"
                    // or "g5".
                    string bugName = "g" + UnityEngine.Random.Range(4, 6);
                    AudioManager.Instance.PlaySoundEffect("germ/" + bugName, 1f, 0.5f);
                    arrow.gameObject.SetActive(false);
                    bug.onClick.RemoveAllListeners();
                    var bugSlot = bug.GetComponentInParent<Slot>();
                    // Shakes for 0.2 seconds. After a 0.3 second delay, the bug fades to black and
                    // then to clear over 0.2 seconds each, while a 0.7 second relative 360 degree
                    // spin runs alongside.
                    bugSlot.currentDisplay.transform.DOShakePosition(0.2f, new Vector3(0.2f, 0.1f, 0), 30, 90, false, true)
                        .OnComplete(() =>
                        {
                            CommonToolLogicManager.DOFadeSlot(bugSlot, Color.black, 0.2f, Ease.OutQuad, null).OnComplete(() =>
                            {
                                CommonToolLogicManager.DOFadeSlot(bugSlot, Color.clear, 0.2f, Ease.OutQuad, null).OnComplete(() =>
                                {
                                    // The bug leaves realBugs only after its second fade. The next
                                    // tool therefore appears once the last bug's fade ends, not at
                                    // its click.
                                    realBugs.Remove(bug);
                                    if (realBugs.Count == 0)
                                    {
                                        var dustSlot = cleanBathtubView.GetComponentInChildren<Armature>().GetSlot("dust_4");
                                        LevelPageManager.Instance.PlayQuanpingsmallParticleAt(dustSlot.currentDisplay.transform);
                                        LevelPageManager.Instance.uiController.ShowToolWithHand("Handkerchief3Tool");
                                    }
                                });
                            }).SetDelay(0.3f);

                            bugSlot.currentDisplay.transform.DOLocalRotate(new Vector3(0, 0, 360), 0.7f).SetRelative()
                                .SetEase(Ease.InBack);
                        });
                });
            }
        }

        /// <summary>
        /// A touch is recorded when it is clicked, not when its close-up ends. This check runs
        /// whenever a close-up or the jigsaw finishes, and at a count of 4 it starts the bath.
        /// </summary>
        void OnSecondViewDone()
        {
            if (secondViewDoneDic.Count == 4)
            {
                StartBath();
                LevelPageManager.Instance.PlayRandomSoundImmediately();
            }
        }

        /// <summary>
        /// Plays a voice for the "drag" or "throw" mode, then marks the matching draggables. These
        /// are the non-null items in generator.allDrager whose slot belongs to parentArmature and
        /// whose slot name contains dragType.
        /// </summary>
        void ShowDragIndicator(Armature parentArmature, string dragType = "drag")
        {
            if (dragType == "drag")
            {
                AudioManager.Instance.PlaySoundEffect("Vo/10", 1, 0.5f);
            }
            else if (dragType == "throw")
            {
                AudioManager.Instance.PlaySoundEffect("Vo/12", 1, 0.5f);
            }

            foreach (var dragItem in generator.allDrager)
            {
                if (dragItem == null)
                {
                    continue;
                }

                if (parentArmature == dragItem.parentSlot.armature && dragItem.parentSlot.name.Contains(dragType))
                {
                    dragItem.DragEnable = true;
                    // cacheScale holds the scale before the pulse. A display at scale 1.0 grows to
                    // 1.1 and back, and SetLoops(-1) repeats this endlessly after a random start
                    // delay of 0 to 0.5 seconds.
                    Vector3 cacheScale = dragItem.parentSlot.currentDisplay.transform.localScale;
                    dragItem.parentSlot.currentDisplay.transform
                        .DOScale(cacheScale * 1.1f, 1)
                        .SetLoops(-1, LoopType.Yoyo)
                        .OnComplete(() => { dragItem.parentSlot.currentDisplay.transform.DOScale(cacheScale, 0.2f); })
                        .SetDelay(Random.Range(0f, 0.5f))
                        .SetEase(Ease.InOutSine);
                    var par = dragItem.GetComponentInChildren<ParticleSystem>();
                    if (par)
                    {
                        par.Play();
                    }
                }
            }
        }

        /// <summary>
        /// Only rotate buttons that are still enabled get the outline material, a pulse and their
        /// particle.
        /// </summary>
        void ShowRotateIndicator()
        {
            foreach (var rotateCover in generator.allRotateClick)
            {
                if (rotateCover.touchEnable)
                {
                    var rotateItem = rotateCover.transform.GetComponentInParent<Slot>().currentDisplay.transform;
                    // Each pass overwrites cacheMat, so after the loop it holds the original
                    // material of the last item handled.
                    cacheMat = rotateItem.GetComponent<SpriteRenderer>().material;
                    rotateItem.GetComponent<SpriteRenderer>().material = outLineMat;
                    Vector3 cacheScale = rotateItem.localScale;
                    rotateItem.transform.DOScale(cacheScale * 1.1f, 1)
                        .SetLoops(-1, LoopType.Yoyo)
                        .OnComplete(() => { rotateItem.transform.DOScale(cacheScale, 0.2f); })
                        .SetDelay(Random.Range(0f, 0.5f))
                        .SetEase(Ease.InOutSine);
                    var par = rotateCover.GetComponentInChildren<ParticleSystem>();
                    if (par)
                    {
                        par.Play();
                    }
                }
            }
        }

        /// <summary>
        /// This is the pattern of the chain handlers below. When the CommonToolLogicManager handler
        /// reports completion, input is blocked. After 1 second the tool's drag is disabled, the
        /// tool is hidden after 0.2 more seconds, the next tool is offered and input is unblocked.
        /// </summary>
        public void OnToolShovelHover(CollisionTriggerTool tool)
        {
            CommonToolLogicManager.Instance.HandleShovelTool(tool, () =>
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(1f, () =>
                {
                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool, () =>
                    {
                        LevelPageManager.Instance.uiController.ShowToolWithHand("BroomTool");
                        AudioManager.Instance.PlaySoundEffect("Vo/15", 1, 0.5f);
                        BlockLayer.Remove();
                    }).SetDelay(0.2f);
                }));
            }, 0.04f);
        }

        /// <summary>
        /// Follows the same chain through HandleEraseSlot and hands over to MopTool.
        /// </summary>
        public void OnToolBroomHover(CollisionTriggerTool tool)
        {
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, () =>
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(1f, () =>
                {
                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool, () =>
                    {
                        LevelPageManager.Instance.uiController.ShowToolWithHand("MopTool");
                        AudioManager.Instance.PlaySoundEffect("Vo/21", 1, 0.5f);
                        BlockLayer.Remove();
                    }).SetDelay(0.2f);
                }));
            }, 0.03f, true);
        }

        public void OnToolMopHover(CollisionTriggerTool tool)
        {
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, () =>
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(1f, () =>
                {
                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool, () =>
                    {
                        LevelPageManager.Instance.uiController.ShowToolWithHand("BrushTool");
                        AudioManager.Instance.PlaySoundEffect("Vo/22", 1, 0.5f);
                        BlockLayer.Remove();
                    }).SetDelay(0.2f);
                }));
            }, 0.03f, true);
        }

        /// <summary>
        /// The last main-scene tool. Instead of another tool, it arms the four close-up touches.
        /// </summary>
        public void OnToolBrushHover(CollisionTriggerTool tool)
        {
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, () =>
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(1f, () =>
                {
                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool, () =>
                    {
                        ShowSecondPopClick();
                        BlockLayer.Remove();
                    }).SetDelay(0.2f);
                }));
            }, 0.03f, true);
        }

        /// <summary>
        /// Runs when the cleanser hovers its collider. Each "water" sprite under that collider
        /// without a HandleTarget gets one and pops in from zero scale after a random delay of 0.5
        /// to 2 seconds; the added HandleTarget keeps later hovers from restarting those tweens.
        /// </summary>
        public void OnToolCleanser1Hover(CollisionTriggerTool tool)
        {
            var colliderTrans = tool.currentCollider.transform;
            var arrow = colliderTrans.Find("Arrow");
            if (arrow)
            {
                arrow.gameObject.SetActive(false);
            }

            var waterSlots = colliderTrans.GetComponentsInChildren<SpriteRenderer>();
            foreach (var water in waterSlots)
            {
                if (water.name.Contains("water"))
                {
                    var handler = water.GetComponent<HandleTarget>();
                    if (handler == null)
                    {
                        var cacheScale = water.transform.localScale;
                        water.transform.localScale = Vector3.zero;
                        var randTime = Random.Range(0.5f, 2f);
                        handler = water.gameObject.AddComponent<HandleTarget>();
                        water.DOFade(1, 0.3f).SetDelay(randTime);
                        water.transform.DOScale(cacheScale, 0.3f).SetDelay(randTime);
                    }
                }
            }

            // TempRemoveCurrentCollider's callback runs the block, 1 second wait, hide and offer
            // step.
            tool.TempRemoveCurrentCollider(() =>
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(1.0f, () =>
                {
                    // The drag is ended and the tool slides out from where it is, so it leaves
                    // the screen, before the next tool is offered.
                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool, () =>
                    {
                        LevelPageManager.Instance.uiController.ShowToolWithHand("Sponge1Tool");
                        BlockLayer.Remove();
                    }).SetDelay(0.2f);
                }));
            });
        }

        public void OnToolSponge1Hover(CollisionTriggerTool tool)
        {
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, () =>
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(1.0f, () =>
                {
                    var armature = cleanToiletView.GetComponentInChildren<Armature>();
                    var button = armature.GetSlot("button").GetComponentInChildren<SpriteTouch>();
                    LevelPageManager.Instance.uiController.ShowHandClickTip(button.transform.position);
                    // Instead of a tool, the hand points at the toilet button. Its one-shot
                    // listener plays "2water1", then starts "3bubble2" frozen at speed 0 for
                    // Brush1Tool to advance, and offers that brush a second later.
                    button.onClick.AddListener(() =>
                    {
                        BlockLayer.Show("BlockLayer2");
                        LevelPageManager.Instance.uiController.HideHandClickTip();
                        armature.PlayAnimation("2water1", complete: () =>
                        {
                            armature.PlayAnimation("3bubble2");
                            armature.animator.speed = 0;
                            StartCoroutine(DelayCallBack(1, () =>
                            {
                                LevelPageManager.Instance.uiController.ShowToolWithHand("Brush1Tool");
                                BlockLayer.Remove();
                            }));
                        });
                        AudioManager.Instance.PlaySoundEffect("toilet_water");
                        button.onClick.RemoveAllListeners();
                    });

                    AudioManager.Instance.PlaySoundEffect("Vo/25", 1, 0.5f);
                    tool.SetDragEnable(false);
                    // Input is unblocked once the sponge is hidden, which leaves the button tip as
                    // the next action.
                    BaseGameUIController.HideTransform(tool, () => { BlockLayer.Remove(); }).SetDelay(0.2f);
                }));
            }, 0.02f, true);
        }

        public void OnToolBrush1Hover(CollisionTriggerTool tool)
        {
            var armature = cleanToiletView.GetComponentInChildren<Armature>();
            // Speed 1 resumes the frozen "3bubble2" animation while this brush hovers. OnToolsEnd
            // and OnToolBrush1HoverOut set it back to 0.
            armature.animator.speed = 1;
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, () =>
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(1.0f, () =>
                {
                    var button = armature.GetSlot("button").GetComponentInChildren<SpriteTouch>();

                    LevelPageManager.Instance.uiController.ShowHandClickTip(button.transform.position);
                    button.onClick.AddListener(() =>
                    {
                        BlockLayer.Show("BlockLayer2");
                        LevelPageManager.Instance.uiController.HideHandClickTip();
                        // After "4water3" and a 1 second wait, the close-up closes and the main
                        // scene returns. The main toilet dust slot becomes transparent, and the
                        // toilet counts toward OnSecondViewDone.
                        armature.PlayAnimation("4water3", complete: () =>
                        {
                            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(armature.GetSlot("addle")
                                .currentDisplay.transform);
                            StartCoroutine(DelayCallBack(1, () =>
                            {
                                cleanToiletView.gameObject.SetActive(false);
                                this.container.localScale = Vector3.one;
                                viewSwitchParent.gameObject.SetActive(true);
                                var toiletDust = mainArmature.GetSlot("closestooldust_swap");
                                toiletDust.color = Color.clear;
                                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(toiletDust.currentDisplay
                                    .transform);
                                OnSecondViewDone();
                                BlockLayer.Remove();
                            }));
                        });
                        AudioManager.Instance.PlaySoundEffect("toilet_water");
                        button.onClick.RemoveAllListeners();
                    });

                    AudioManager.Instance.PlaySoundEffect("Vo/25", 1, 0.5f);
                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool, () => { BlockLayer.Remove(); }).SetDelay(0.2f);
                }));
            }, 0.03f, true);
        }

        /// <summary>
        /// Uses the same water pop-in as OnToolCleanser1Hover, on the washbasin collider, and hands
        /// over to Brush2Tool.
        /// </summary>
        public void OnToolCleanser2Hover(CollisionTriggerTool tool)
        {
            var colliderTrans = tool.currentCollider.transform;
            var arrow = colliderTrans.Find("Arrow");
            if (arrow)
            {
                arrow.gameObject.SetActive(false);
            }

            var waterSlots = colliderTrans.GetComponentsInChildren<SpriteRenderer>();
            foreach (var water in waterSlots)
            {
                if (water.name.Contains("water"))
                {
                    var handler = water.GetComponent<HandleTarget>();
                    if (handler == null)
                    {
                        var cacheScale = water.transform.localScale;
                        water.transform.localScale = Vector3.zero;
                        var randTime = Random.Range(0.5f, 2f);
                        handler = water.gameObject.AddComponent<HandleTarget>();
                        water.DOFade(1, 0.3f).SetDelay(randTime);
                        water.transform.DOScale(cacheScale, 0.3f).SetDelay(randTime);
                    }
                }
            }

            tool.TempRemoveCurrentCollider(() =>
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(1.0f, () =>
                {
                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool, () =>
                    {
                        LevelPageManager.Instance.uiController.ShowToolWithHand("Brush2Tool");
                        BlockLayer.Remove();
                    }).SetDelay(0.2f);
                }));
            });
        }

        public void OnToolBrush2Hover(CollisionTriggerTool tool)
        {
            // Resumes the washbasin's frozen "2bubble" animation while scrubbing.
            cleanWashbasinView.GetComponentInChildren<Armature>().animator.speed = 1;
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, () =>
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(1.0f, () =>
                {
                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool, () =>
                    {
                        LevelPageManager.Instance.uiController.ShowToolWithHand("Sponge2Tool");
                        BlockLayer.Remove();
                    }).SetDelay(0.2f);
                }));
            }, 0.01f, true);
        }

        public void OnToolSponge2Hover(CollisionTriggerTool tool)
        {
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, () =>
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(1.0f, () =>
                {
                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool, () =>
                    {
                        LevelPageManager.Instance.uiController.ShowToolWithHand("Handkerchief2Tool");
                        BlockLayer.Remove();
                    }).SetDelay(0.2f);
                }));
            }, 0.03f, true);
        }

        public void OnToolHandkerchief2Hover(CollisionTriggerTool tool)
        {
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, () =>
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(1.0f, () =>
                {
                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool, () =>
                    {
                        var armature = cleanWashbasinView.GetComponentInChildren<Armature>();
                        var button = armature.GetSlot("button").GetComponentInChildren<SpriteTouch>();
                        LevelPageManager.Instance.uiController.ShowHandClickTip(button.transform.position);
                        // The washbasin ends on its own button. "3water" plays, a particle appears
                        // on the "water" slot, and after 1 second the close-up closes,
                        // washbasindust_swap turns clear and OnSecondViewDone runs.
                        button.onClick.AddListener(() =>
                        {
                            BlockLayer.Show("BlockLayer2");
                            LevelPageManager.Instance.uiController.HideHandClickTip();
                            armature.PlayAnimation("3water", complete: () =>
                            {
                                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(armature.GetSlot("water")
                                    .currentDisplay.transform);
                                StartCoroutine(DelayCallBack(1, () =>
                                {
                                    cleanWashbasinView.gameObject.SetActive(false);
                                    this.container.localScale = Vector3.one;
                                    viewSwitchParent.gameObject.SetActive(true);
                                    var washbasinDust = mainArmature.GetSlot("washbasindust_swap");
                                    washbasinDust.color = Color.clear;
                                    LevelPageManager.Instance.PlayQuanpingsmallParticleAt(washbasinDust.currentDisplay
                                        .transform);
                                    OnSecondViewDone();
                                    BlockLayer.Remove();
                                }));
                            });
                            AudioManager.Instance.PlaySoundEffect("toilet_water");
                            button.onClick.RemoveAllListeners();
                        });

                        AudioManager.Instance.PlaySoundEffect("Vo/25", 1, 0.5f);
                        BlockLayer.Remove();
                    }).SetDelay(0.2f);
                }));
            }, 0.02f, true);
        }

        /// <summary>
        /// Uses the same water pop-in. The bathtub then moves to the bug-tapping step instead of a
        /// tool.
        /// </summary>
        public void OnToolCleanser3Hover(CollisionTriggerTool tool)
        {
            var colliderTrans = tool.currentCollider.transform;
            var arrow = colliderTrans.Find("Arrow");
            if (arrow)
            {
                arrow.gameObject.SetActive(false);
            }

            var waterSlots = colliderTrans.GetComponentsInChildren<SpriteRenderer>();
            foreach (var water in waterSlots)
            {
                if (water.name.Contains("water"))
                {
                    var handler = water.GetComponent<HandleTarget>();
                    if (handler == null)
                    {
                        var cacheScale = water.transform.localScale;
                        water.transform.localScale = Vector3.zero;
                        var randTime = Random.Range(0.5f, 2f);
                        handler = water.gameObject.AddComponent<HandleTarget>();
                        water.DOFade(1, 0.3f).SetDelay(randTime);
                        water.transform.DOScale(cacheScale, 0.3f).SetDelay(randTime);
                    }
                }
            }

            tool.TempRemoveCurrentCollider(() =>
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(1f, () =>
                {
                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool, () =>
                    {
                        ShowBathtubBugsClick();
                        BlockLayer.Remove();
                    }).SetDelay(0.2f);
                }));
            });
        }

        public void OnToolHandkerchief3Hover(CollisionTriggerTool tool)
        {
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, () =>
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(1.0f, () =>
                {
                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool, () =>
                    {
                        LevelPageManager.Instance.uiController.ShowToolWithHand("Brush3Tool");
                        // Starts the bathtub's "2bubble" animation frozen at speed 0, for
                        // OnToolBrush3Hover to advance.
                        cleanBathtubView.GetComponentInChildren<Armature>().PlayAnimation("2bubble");
                        cleanBathtubView.GetComponentInChildren<Armature>().animator.speed = 0;
                        BlockLayer.Remove();
                    }).SetDelay(0.2f);
                }));
            }, 0.03f, true);
        }

        public void OnToolBrush3Hover(CollisionTriggerTool tool)
        {
            // Resumes the bathtub animation while Brush3Tool hovers.
            cleanBathtubView.GetComponentInChildren<Armature>().animator.speed = 1;
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, () =>
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(1.0f, () =>
                {
                    var armature = cleanBathtubView.GetComponentInChildren<Armature>();
                    var button = armature.GetSlot("button").GetComponentInChildren<SpriteTouch>();
                    LevelPageManager.Instance.uiController.ShowHandClickTip(button.transform.position);
                    button.onClick.AddListener(() =>
                    {
                        BlockLayer.Show("BlockLayer2");
                        LevelPageManager.Instance.uiController.HideHandClickTip();
                        armature.PlayAnimation("3water", complete: () =>
                        {
                            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(armature.GetSlot("bathtub")
                                .currentDisplay.transform);
                            StartCoroutine(DelayCallBack(1, () =>
                            {
                                // Closes the bathtub close-up, restores the main scene, clears
                                // bathtubdust_swap and reports to OnSecondViewDone, as the toilet
                                // and washbasin do.
                                cleanBathtubView.gameObject.SetActive(false);
                                this.container.localScale = Vector3.one;
                                viewSwitchParent.gameObject.SetActive(true);
                                var bathDust = mainArmature.GetSlot("bathtubdust_swap");
                                bathDust.color = Color.clear;
                                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(bathDust.currentDisplay
                                    .transform);
                                OnSecondViewDone();
                                BlockLayer.Remove();
                            }));
                        });
                        button.onClick.RemoveAllListeners();
                        AudioManager.Instance.PlaySoundEffect("toilet_water");
                    });

                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool, () => { BlockLayer.Remove(); }).SetDelay(0.2f);
                }));
            }, 0.03f, true);
        }

        public void OnToolShowerHover(CollisionTriggerTool tool)
        {
            // HandleMoveToTarget gets 0.2 and a zero offset. When "2shower1" ends, the shower's
            // particle stops, the bath sparkles, the shower hides after 0.5 seconds, and
            // BubbleTool from allToolsDic is set up and shown.
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                AudioManager.Instance.PlaySoundEffect("shower_gel", 1, 0);
                AudioManager.Instance.PlaySoundEffect("28", 1, 3);
                bathView.GetComponentInChildren<Armature>().PlayAnimation("2shower1", complete: () =>
                {
                    tool.dragingParticle.Stop();
                    bathView.GetComponentInChildren<ParticleSystem>().Play();
                    AudioManager.Instance.PlaySoundEffect("UI/shiny", 1, 0f);
                    BaseGameUIController.HideTransform(tool).SetDelay(0.5f);
                    var bubbleTool = allToolsDic["BubbleTool"];
                    BaseGameUIController.SetupTransform(bubbleTool, false);
                    BaseGameUIController.ShowTransform(bubbleTool);
                    tool.StopSounds();
                });
            }, 0.2f, default(Vector3));
        }

        public void OnToolBubbleHover(CollisionTriggerTool tool)
        {
            var colliderTrans = tool.currentCollider.transform;
            // The pour is set entirely through PourHandleConfig, and fadeSlot is the slot above
            // the hovered collider. When pouring starts, "3bubble2" plays, and its end stops the
            // hover particle and hides the tool after 0.5 seconds.
            CommonToolLogicManager.Instance.HandleMoveToTargetAndPour(tool, new CommonToolLogicManager.PourHandleConfig()
            {
                handleMoveOffset = new Vector3(-0.5f, 0.2f, 0),
                startOffset = new Vector2(-0.5f, 1f),
                endOffset = new Vector2(0.5f, 1f),
                fadeSlot = colliderTrans.GetComponentInParent<Slot>(),
                enableScaleSlot = true,
                horizontalMoveLoopCount = 5,
                pourRotation = 10f,
                pourAnimTime = 5,
                pourSoundName = "add_water",
                pourStartCallBack = () =>
                {
                    bathView.GetComponentInChildren<Armature>().PlayAnimation("3bubble2", complete: () =>
                    {
                        tool.hoverParticle.Stop();
                        bathView.GetComponentInChildren<ParticleSystem>().Play();
                        AudioManager.Instance.PlaySoundEffect("UI/shiny", 1, 0f);
                        BaseGameUIController.HideTransform(tool).SetDelay(0.5f);
                    });
                },
                pourDoneCallBack = () =>
                {
                    // When pouring is done, the bath UI hides. 1.7 seconds later, the main scene
                    // returns with the first decoration bar, and the decoration handlers below
                    // take over.
                    bathView.transform.Find("bath_done_particle").GetComponent<ParticleSystem>().Play();
                    AudioManager.Instance.PlaySoundEffect("UI/shiny", 1, 0f);
                    LevelPageManager.Instance.uiController.HideBathUI();
                    StartCoroutine(DelayCallBack(1.7f, () =>
                    {
                        container.localScale = Vector3.one;
                        bathView.gameObject.SetActive(false);
                        LevelPageManager.Instance.uiController.ShowFirstBar();
                        AudioManager.Instance.PlaySoundEffect("Vo/17", 1, 0.5f);
                    }));
                }
            });
        }

        public void OnBathtubClickClick(Button btn)
        {
            // The bar name is the button name minus its last 9 characters, plus "Icons". A button
            // named "Land_Selected" gives "LandIcons", and a name shorter than 9 characters makes
            // Substring throw.
            string confirmFirstBarName = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(confirmFirstBarName);
            LevelPageManager.Instance.uiController.ShowSecondBar(confirmFirstBarName);
            ScrollToRight();
        }

        public void OnClosesClickClick(Button btn)
        {
            string confirmFirstBarName = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(confirmFirstBarName);
            LevelPageManager.Instance.uiController.ShowSecondBar(confirmFirstBarName);
            ScrollToRight();
        }

        /// <summary>
        /// The same naming rule applies to every button. Bathtub and toilet pan right, mirror and
        /// washbasin pan left, and land and wall keep the view.
        /// </summary>
        public void OnLandClickClick(Button btn)
        {
            string confirmFirstBarName = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(confirmFirstBarName);
            LevelPageManager.Instance.uiController.ShowSecondBar(confirmFirstBarName);
        }

        public void OnMirrorClickClick(Button btn)
        {
            string confirmFirstBarName = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(confirmFirstBarName);
            LevelPageManager.Instance.uiController.ShowSecondBar(confirmFirstBarName);
            ScrollToLeft();
        }

        public void OnWallClickClick(Button btn)
        {
            string confirmFirstBarName = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(confirmFirstBarName);
            LevelPageManager.Instance.uiController.ShowSecondBar(confirmFirstBarName);
        }

        public void OnWashbasinClickClick(Button btn)
        {
            string confirmFirstBarName = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(confirmFirstBarName);
            LevelPageManager.Instance.uiController.ShowSecondBar(confirmFirstBarName);
            ScrollToLeft();
        }

        /// <summary>
        /// The clicked item's position among its siblings picks the slot display with the same
        /// index.
        /// </summary>
        public void OnChangeBathtub(GameObject go)
        {
            ChangeSlotDisplay(bathtubSlotName, go);
        }

        /// <summary>
        /// Each confirmation places a particle on the slot's current display and counts toward the
        /// next-step button.
        /// </summary>
        public void OnBathtubConfirmed()
        {
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(mainArmature.GetSlot(bathtubSlotName)
                .currentDisplay.transform);
            OnDecorationConfirmed();
        }

        public void OnChangeCloses(GameObject go)
        {
            ChangeSlotDisplay(closesSlotName, go);
        }

        public void OnClosesConfirmed()
        {
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(mainArmature.GetSlot(closesSlotName).currentDisplay
                .transform);
            OnDecorationConfirmed();
        }

        public void OnChangeLand(GameObject go)
        {
            ChangeSlotDisplay(landSlotName, go);
        }

        public void OnLandConfirmed()
        {
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(mainArmature.GetSlot(landSlotName).currentDisplay
                .transform);
            OnDecorationConfirmed();
        }

        public void OnChangeMirror(GameObject go)
        {
            ChangeSlotDisplay(mirrorSlotName, go);
        }

        public void OnMirrorConfirmed()
        {
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(mainArmature.GetSlot(mirrorSlotName).currentDisplay
                .transform);
            OnDecorationConfirmed();
        }

        public void OnChangeWall(GameObject go)
        {
            ChangeSlotDisplay(wallSlotName, go);
        }

        public void OnWallConfirmed()
        {
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(mainArmature.GetSlot(wallSlotName).currentDisplay
                .transform);
            OnDecorationConfirmed();
        }

        public void OnChangeWashbasin(GameObject go)
        {
            ChangeSlotDisplay(washbasinSlotName, go);
        }

        public void OnWashbasinConfirmed()
        {
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(mainArmature.GetSlot(washbasinSlotName)
                .currentDisplay.transform);
            OnDecorationConfirmed();
        }

        /// <summary>
        /// A clone of the chosen display flies from the pointer into place, then the real display
        /// takes over. Example: the third icon has sibling index 2, so child 2 of the slot's
        /// transform is cloned and displayIndex becomes 2.
        /// </summary>
        private void ChangeSlotDisplay(string slotName, GameObject go)
        {
            int index = go.transform.GetSiblingIndex();
            var displaySlot = mainArmature.GetSlot(slotName);
            var target = displaySlot.transform.GetChild(index);
            // The clone starts at the pointer's world point. Its z is 0.001 below the target's,
            // and the move target is offset the same way.
            Vector3 newDisplayPos =
                Camera.main.ScreenToWorldPoint(Input.mousePosition);
            newDisplayPos.z = target.position.z - 0.001f;
            var newDisplay = Instantiate(target, newDisplayPos, target.rotation, target.parent);
            // Starts at 30% of the target scale and grows to full scale while moving to the
            // target's local position over 0.5 seconds.
            newDisplay.localScale = target.localScale * 0.3f;
            newDisplay.gameObject.SetActive(true);
            Vector3 targetLocalPos = target.localPosition;
            targetLocalPos.z -= 0.001f;
            newDisplay.DOScale(target.localScale, 0.5f);
            newDisplay.DOLocalMove(targetLocalPos, 0.5f).OnComplete(() =>
            {
                // Once in place, the slot turns white and switches to the chosen index. The clone
                // then fades over 0.5 seconds and is destroyed.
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

        void OnDecorationConfirmed()
        {
            // Only the third confirmation shows the next-step button; a fourth or later does
            // nothing here. Confirming the same slot again also counts.
            if (++decoConfirmedCount == 3)
            {
                LevelPageManager.Instance.uiController.ShowNextStepBtn(() => { StartCoroutine(StartFinishStory()); });
            }
        }

        void OnClearUpDone()
        {
            // Runs whenever one of the three tallies completes. Hints follow the order throw,
            // drag, rotate: if throws finish first, allClearDone is still false, so
            // ShowDragIndicator("drag") runs; once drags are done too, ShowRotateIndicator runs
            // while rotations remain.
            LevelPageManager.Instance.PlayRandomSoundImmediately();
            if (allThrowDone)
            {
                if (!allClearDone)
                {
                    ShowDragIndicator(mainArmature, "drag");
                }
                else if (!allRotateDone)
                {
                    ShowRotateIndicator();
                }
            }

            // Once all three flags are set, the tool chain starts with ShovelTool.
            if (allClearDone && allThrowDone && allRotateDone)
            {
                LevelPageManager.Instance.uiController.ShowToolWithHand("ShovelTool");
                Debug.Log("OnClearUpDone");
                AudioManager.Instance.PlaySoundEffect("Vo/20", 1, 0.5f);
            }
        }

        protected override void OnGameDone()
        {
            base.OnGameDone();
        }

        #region Story

        /// <summary>
        /// Starts the opening story. When it ends, the callback runs first. The story's main
        /// animation then moves under finishStory at 1.01 scale and z 0, is set to the finish
        /// story's first animation on track 0 without looping, is frozen with timeScale 0 and is
        /// added to finishStory's list. Each call adds another OnStoryEnd handler.
        /// </summary>
        public void ShowStory(System.Action callBack)
        {
            startStory.StartStory();
            startStory.OnStoryEnd += () =>
            {
                callBack.Invoke();
                startStory.mainSkAnimation.transform.SetParent(finishStory.transform);
                startStory.mainSkAnimation.transform.localScale = Vector3.one * 1.01f;
                startStory.mainSkAnimation.transform.DOLocalMoveZ(0, 0);
                startStory.mainSkAnimation.state.SetAnimation(0, finishStory.SoundDatas[0].animation, false);
                startStory.mainSkAnimation.timeScale = 0;
                finishStory._skAnimations.Add(startStory.mainSkAnimation);
            };
        }

        IEnumerator StartFinishStory()
        {
            // Runs behind a block: 0.5 seconds, both bars hidden, the finish story's first sound,
            // 1.5 seconds, then OnGameDone.
            BlockLayer.Show("BlockLayer2");
            yield return new WaitForSeconds(0.5f);
            LevelPageManager.Instance.uiController.HideFirstBar();
            LevelPageManager.Instance.uiController.HideSecondBar(false);
            // SoundDatas[0] supplies both this sound and the animation set in ShowStory, so the
            // list must not be empty.
            AudioManager.Instance.PlaySoundEffect(finishStory.SoundDatas[0].filePath, 1, 0f);
            yield return new WaitForSeconds(1.5f);
            OnGameDone();
            BlockLayer.Remove();
        }

        #endregion
    }
}
