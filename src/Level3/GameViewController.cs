/*
 * Runs a cleanup-and-decorate level built on armature slots, in stages chained by callbacks.
 * SetupGame wires drag items, switch and rotate buttons and piano parts with input off, and
 * StartGame turns input on and outlines the objects to rotate. Once every rotate button has been
 * clicked, a fixed chain of seven tools runs, each handler revealing the next tool. The decoration
 * bar then needs three confirmations before the gift box appears, and three clicks on the box
 * spill piano parts to place. Placing every part leads through the fix-piano and music popups to
 * the piano game and the finish story. rotateCount, decoConfirmedCount and cacheMat carry state
 * between handlers, and each BlockLayer.Show is paired with a later Remove so input stays locked
 * during animations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameUtils;
using Bone2D;
using DG.Tweening;
using DG.Tweening.Core;
using Spine;
using Spine.Unity;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Level3
{
    public class GameViewController : BaseGameViewController
    {
        public LevelStartStory startStory;
        public LevelFinishStory finishStory;
        public CleanupGameGenerator generator;
        public Trashcan trashcan;
        /// <summary>
        /// Filled by SetupGame with the drag items whose names contain "_drag", each tied to a
        /// matching slot in its armature.
        /// </summary>
        public List<ArmatureSlotSpriteDrag> clearAwayDrags = new List<ArmatureSlotSpriteDrag>();
        /// <summary>
        /// Filled by SetupGame with the drag items whose names contain "_throw", each aimed at the
        /// trashcan target.
        /// </summary>
        public List<ArmatureSlotSpriteDrag> throwAwayDrags = new List<ArmatureSlotSpriteDrag>();
        public ArmatureSlotSpriteDrag[] drags;
        public Armature piano;
        public Transform pianoPartParent;
        public Transform giftBox;
        public PlayPianoGame pianoGame;
        /// <summary>
        /// Set true by OnRotateBtnClick once its click count reaches the number of rotate buttons;
        /// OnClearUpDone starts the tool chain only when it is set.
        /// </summary>
        bool allRotateDone = false;

        public UnityEngine.Material outLineMat;
        /// <summary>
        /// Holds each rotatable display's own material while ShowRotateIndicator swaps in
        /// outLineMat, so that OnRotateBtnClick can put it back.
        /// </summary>
        Dictionary<Transform, UnityEngine.Material> cacheMat = new Dictionary<Transform, UnityEngine.Material>();
        public SpriteTouch playPianoTouch;

        /// <summary>
        /// Slot names used by the OnChange and OnConfirmed handlers; pianoSlotName is looked up on
        /// the piano armature, the others on mainArmature.
        /// </summary>
        string bgSlotName = "bg";
        string curtainSlotName = "curtain";
        string flowerpot1SlotName = "flowerpot_0";
        string flowerpot2SlotName = "flowerpot_1";
        string groundSlotName = "ground";
        string lampSlotName = "lamp_rotate";
        string pianoSlotName = "piano";

        void Awake()
        {
            // The start story is turned on before setup runs, and the piano touch stays hidden
            // until something else activates it.
            startStory.gameObject.SetActive(true);
            StartCoroutine(SetupGame());
            playPianoTouch.gameObject.SetActive(false);
        }

        IEnumerator SetupGame()
        {
            // Setup waits one frame so that the children of container exist and have run their own
            // startup before they are collected.
            yield return new WaitForEndOfFrame();
            drags = container.GetComponentsInChildren<ArmatureSlotSpriteDrag>();
            foreach (var drag in drags)
            {
                // A drag item not yet awake gets one extra frame, once per item, and is then set
                // up whatever its state.
                if (!drag.awake)
                {
                    Debug.Log("wait.....");
                    yield return new WaitForEndOfFrame();
                }

                if (drag.name.Contains("_drag"))
                {
                    // The name of the matching slot comes from FormerPart and LatterPart applied
                    // to this slot's name around the "_drag" separator, with the separator left
                    // out.
                    string matchStr = drag.parentSlot.gameObject.name.FormerPart("_drag", includeSeparator: false) + drag.parentSlot.gameObject.name.LatterPart("_drag", includeSeparator: false);
                    var targetSlot = drag.parentSlot.armature.GetSlot(matchStr);
                    if (targetSlot == null)
                    {
                        Debug.LogError("没有找到可以拖动的【" + drag.parentSlot.gameObject.name + "】插槽对应的另外一个插槽名为【" + matchStr + "】的插槽，请检查！！！");
                    }
                    // The drop target is the child of the matching slot named after that slot with
                    // "_dragtarget" added.
                    var dragTarget = targetSlot.transform.Find(targetSlot.name + "_dragtarget");
                    drag.hover.AddSpecifiedTarget(dragTarget.GetComponent<Collider2D>());
                    clearAwayDrags.Add(drag);
                    drag.targetSlot = targetSlot;
                    // Dragging stays off here; ShowDragIndicator or StartGame turns it on later.
                    drag.DragEnable = false;
                    drag.hover.callBack.OnPickEvent.AddListener(OnDragToolPick);
                    drag.hover.callBack.OnDropEvent.AddListener(OnDragToolDrop);
                    drag.hover.callBack.OnDropInEvent.AddListener(OnDragToolDropIn);
                }
                else if (drag.name.Contains("_throw"))
                {
                    drag.DragEnable = false;
                    throwAwayDrags.Add(drag);
                    // Throw items accept only the trashcan target, and its "Arrow" child is passed
                    // along with it.
                    drag.hover.AddSpecifiedTarget(trashcan.target, trashcan.target.transform.Find("Arrow"));
                    drag.hover.callBack.OnPickEvent.AddListener(OnDragToolPick);
                    drag.hover.callBack.OnDropEvent.AddListener(OnDragToolDrop);
                    drag.hover.callBack.OnDropInEvent.AddListener(OnDragToolDropIn);
                    trashcan.RegistTarget(drag.transform);
                }
            }

            foreach (var btn in generator.allSwitchClick)
            {
                // The lambda captures the loop variable; in C# 5 and later foreach gives each pass
                // its own btn, so each listener gets its own button.
                btn.onClick.AddListener(delegate {
                    OnSwitchBtnClick(btn);
                });
                // Every switch and rotate button starts disabled and is enabled by StartGame.
                btn.touchEnable = false;
            }

            foreach (var btn in generator.allRotateClick)
            {
                btn.onClick.AddListener(delegate {
                    OnRotateBtnClick(btn);
                });
                btn.touchEnable = false;
            }

            foreach (var item in generator.allTarget)
            {
                // Targets named with skirt, toy or book stay disabled here; OnSwitchBtnClick
                // enables the colliders under the book, skirt and toy slots only while the closet
                // shows display 1.
                if (!item.name.Contains("skirt") && !item.name.Contains("toy") && !item.name.Contains("book"))
                {
                    item.enabled = true;
                }
            }

            foreach (var item in pianoPartParent.GetComponentsInChildren<SpriteDragHoverListener>())
            {
                var drag = item.GetComponent<SpriteDrag>();
                drag.touchEnable = false;
                // Each piano part is matched to the piano slot that has the same name as the part,
                // and that slot's first Collider2D becomes its only target.
                var partTarget = piano.GetSlot(item.name).GetComponentInChildren<Collider2D>();
                item.AddSpecifiedTarget(partTarget, partTarget.transform.Find("Arrow"));
                item.callBack.OnHoverEnterEvent.AddListener(OnPianoPartHover);
            }

            playPianoTouch.onClick.AddListener(delegate {
                StartPianoGame();
            });

            // Tools are set up through DelayCallBack after 1 s, once the rest of the wiring above
            // is in place.
            StartCoroutine(DelayCallBack(1f, () =>
            {
                SetupTools();
            }));

        }

        void SetupTools()
        {
            // The two arrays have seven entries each and are kept in the same order; the tool
            // handlers below reveal the tools in this same order, from AxeTool to ScrubbrushTool.
            string[] toolnames = { "AxeTool", "ShovelTool", "MopTool", "CleanerTool", "KettleTool", "HandkerchiefTool", "ScrubbrushTool" };
            string[] keywords = new string[] { "axe_ice_remove_", "_ice_remove", "water", "ground_dirty_", "flowers_swap_", "towel_dirty_", "brush_swap_" };
            SetupCollisionTriggerToolTarget(toolnames, keywords);
        }

        /// <summary>
        /// Flips the slot behind a switch button between display 0 and 1; any other index becomes
        /// 0.
        /// </summary>
        void OnSwitchBtnClick(SpriteTouch touch)
        {
            var displaySlot = touch.GetComponentInParent<Slot>();
            displaySlot.displayIndex = displaySlot.displayIndex == 0 ? 1 : 0;
            Debug.Log("OnSwitchBtnClick: " + touch.name);
            if (touch.name.Contains("windows"))
            {
               
            }
            else if (touch.name.Contains("closet"))
            {
                // The closet counts as open at display 1, and only then can its items be touched.
                bool enable = displaySlot.displayIndex == 1;
                // Goes through book_1 to book_3 (i from 1 to 3); slots or colliders that are not
                // found are skipped.
                for (int i = 1; i < 4; i++)
                {
                    string slotName = "book_" + i;
                    var targetSlot = mainArmature.GetSlot(slotName);
                    if (targetSlot)
                    {
                        var target = targetSlot.GetComponentInChildren<Collider2D>();
                        if (target)
                        {
                            target.enabled = enable;
                        }
                    }
                }

                // Skirts run from skirt_1 to skirt_4, one more than the books and toys.
                for (int i = 1; i < 5; i++)
                {
                    string slotName = "skirt_" + i;
                    var targetSlot = mainArmature.GetSlot(slotName);
                    if (targetSlot)
                    {
                        var target = targetSlot.GetComponentInChildren<Collider2D>();
                        if (target)
                        {
                            target.enabled = enable;
                        }
                    }
                }

                for (int i = 1; i < 4; i++)
                {
                    string slotName = "toy_" + i;
                    var targetSlot = mainArmature.GetSlot(slotName);
                    if (targetSlot)
                    {
                        var target = targetSlot.GetComponentInChildren<Collider2D>();
                        if (target)
                        {
                            target.enabled = enable;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Handles one rotate button: the object is turned back to zero rotation, its pulse and
        /// outline are removed, and the click is counted toward starting the tools.
        /// </summary>
        void OnRotateBtnClick(SpriteTouch touch)
        {
            AudioManager.Instance.PlaySoundEffect("place", 1f);
            var parentSlot = touch.GetComponentInParent<Slot>();
            // Tweens the parent of the slot's inheritSlot to zero local rotation over 0.5 s, and
            // plays the particle on the display when it lands.
            parentSlot.inheritSlot.parent.DOLocalRotate(Vector3.zero, 0.5f).OnComplete(delegate {
                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(parentSlot.currentDisplay.transform);
            });
            // Kills, with completion, the endless pulse tween that ShowRotateIndicator started on
            // this display.
            parentSlot.currentDisplay.transform.DOKill(true);
            if (cacheMat.ContainsKey(parentSlot.currentDisplay.transform))
            {
                parentSlot.currentDisplay.GetComponent<SpriteRenderer>().material = cacheMat[parentSlot.currentDisplay.transform];
            }

            // Touch is turned off right after the click so the same button does not add to
            // rotateCount a second time.
            touch.touchEnable = false;
            var particle = touch.GetComponentInChildren<ParticleSystem>();
            if (particle)
            {
                particle.Stop();
            }
            // Example: with four rotate buttons, the fourth click makes rotateCount 4 and starts
            // the tool chain.
            if (++rotateCount == generator.allRotateClick.Count)
            {
                Debug.Log("Rotate Done!");
                allRotateDone = true;
                OnClearUpDone();
            }

            LevelPageManager.Instance.uiController.HideHandClickTip();
        }

        /// <summary>
        /// On pick, the first specified target shows the parent slot's current sprite and material
        /// as a black silhouette at alpha 0.5, marking where the item goes.
        /// </summary>
        void OnDragToolPick(GameObject tool)
        {
            SpriteDragHoverListener listener = tool.GetComponent<SpriteDragHoverListener>();
            // Only the first specified target is used; SetupGame adds the matching drag target or
            // the trashcan target as the first entry.
            var target = listener.specifiedTargets[0];
            var targetSprite = target.GetComponent<SpriteRenderer>();

            var parentSlot = target.GetComponentInParent<Slot>();
            SpriteRenderer parentSprite = null;
            if (parentSlot)
            {
                parentSprite = parentSlot.currentDisplay.GetComponent<SpriteRenderer>();
            }

            if (target.enabled && targetSprite)
            {
                targetSprite.sprite = parentSprite.sprite;
                targetSprite.material = parentSprite.material;
                targetSprite.color = new Color(0, 0, 0, 0.5f);
            }

            var particle = tool.GetComponentInChildren<ParticleSystem>();
            if (particle)
            {
                // Stops the particle that ShowDragIndicator starts on the item.
                particle.Stop();
            }

            AudioManager.Instance.PlaySoundEffect("UI/tools_picked", 1f);
        }

        void OnDragToolDrop(GameObject tool)
        {
            SpriteDragHoverListener listener = tool.GetComponent<SpriteDragHoverListener>();
            var target = listener.specifiedTargets[0];
            var targetSprite = target.GetComponent<SpriteRenderer>();
            if (target.enabled && targetSprite)
            {
                // On drop the silhouette goes back to fully transparent; the sprite and material
                // set on pick are left in place.
                targetSprite.color = new Color(0, 0, 0, 0);
            }
            AudioManager.Instance.PlaySoundEffect("UI/tools_picked", 1f);
        }

        void OnDragToolDropIn(GameObject tool, GameObject target)
        {

        }

        /// <summary>
        /// The box slides 7.68 units left from where it is. It needs three clicks, and each click
        /// locks input during a 0.3 s shake. A box already shown, by the piano button or the next
        /// step, is left as it is.
        /// </summary>
        void ShowGiftbox()
        {
            // The HandleTarget added below marks that the box has already been shown.
            if (giftBox.GetComponent<HandleTarget>())
                return;
            // The block is held during the 0.5 s slide and removed when the slide completes.
            BlockLayer.Show("BlockLayer2");
            giftBox.gameObject.SetActive(true);
            giftBox.transform.DOLocalMoveX(-7.68f, 0.5f).SetRelative().OnComplete(delegate {
                LevelPageManager.Instance.uiController.ShowHandClickTip(giftBox.transform.position);
                BlockLayer.Remove(0);
            });
            var giftBoxTouch = giftBox.GetComponent<SpriteTouch>();
            var handle = giftBox.gameObject.AddComponent<HandleTarget>();
            giftBoxTouch.onClick.AddListener(delegate {
                AudioManager.Instance.PlaySoundEffect("UI/button", 1f);
                BlockLayer.Show("BlockLayer2");
                // The click count is kept on the HandleTarget added to the box.
                handle.userInteger++;
                // Each click shows a block before the shake, and the Remove at the end of the
                // shake callback takes it away, so a click cannot land during the shake.
                giftBox.DOShakeScale(0.3f, 0.1f, 10, 90, true).OnComplete(delegate {
                    // Only the third completed shake opens the box; touch is turned off there, so
                    // later clicks do not reach this branch.
                    if (handle.userInteger == 3)
                    {
                        LevelPageManager.Instance.uiController.HideHandClickTip();
                        LevelPageManager.Instance.PlayQuanpingsmallParticleAt(giftBoxTouch);
                        giftBoxTouch.touchEnable = false;
                        DisplayGameObjects display = giftBox.GetComponentInChildren<DisplayGameObjects>();
                        display.displayIndex = 1;
                        // This extra block stays up until the 1.5 s callback below removes it,
                        // across the whole spill.
                        BlockLayer.Show("BlockLayer2");
                        // After 0.5 s the closed box and its shadow are hidden and the parts'
                        // bodies become dynamic, so physics makes them fall out.
                        StartCoroutine(DelayCallBack(0.5f, delegate {
                            display.transform.Find("box_open/Box").gameObject.SetActive(false);
                            giftBox.transform.Find("box_shadow").gameObject.SetActive(false);
                            foreach (var item in display.GetComponentsInChildren<Rigidbody2D>())
                            {
                                item.bodyType = RigidbodyType2D.Dynamic;
                            }
                            AudioManager.Instance.PlaySoundEffect("Vo/34", 1f);
                        }));


                        // After 1.5 s the parts stop being physics bodies and turn into trigger
                        // colliders that can be dragged onto the piano.
                        StartCoroutine(DelayCallBack(1.5f, delegate {
                            foreach (var item in display.GetComponentsInChildren<Rigidbody2D>())
                            {
                                // Destroy takes effect at the end of the frame, so the item's
                                // components can still be reached on the following lines.
                                Destroy(item);
                                var drag = item.GetComponent<SpriteDrag>();
                                drag.touchEnable = true;
                                item.GetComponent<Collider2D>().isTrigger = true;
                                piano.gameObject.SetActive(true);
                            }

                            BlockLayer.Remove(0);
                        }));

                    }

                    BlockLayer.Remove(0);
                });
            });
        }

        void ShowFixPianoPopup()
        {
            // The parent has no children once every part has been placed, because OnPianoPartHover
            // removes each part at once.
            if (pianoPartParent.childCount == 0)
            {
                Debug.Log("JigsawPianoDone");
                LevelPageManager.Instance.uiController.ShowSecondPopup<FixPianoPopupController>("FixPianoPopup",piano.transform);
            }
        }

        void OnPianoPartHover(GameObject tool, GameObject target)
        {
            AudioManager.Instance.PlaySoundEffect("piano", 1f);
            tool.GetComponent<SpriteDragHoverListener>().HideTargetIndicator(target);
            // DestroyImmediate rather than Destroy, so that childCount in ShowFixPianoPopup has
            // already dropped when it is read a few lines down.
            DestroyImmediate(tool.gameObject);

            var targetSlot = target.GetComponentInParent<Slot>();
            // Setting the slot's color to white shows the placed piano part in the armature.
            targetSlot.color = Color.white;
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(targetSlot.currentDisplay.transform);
            ShowFixPianoPopup();
        }

        void StartPianoGame()
        {

            // Hides both bars and asks for a song; the chosen result comes back through
            // OnChooseMusicDone.
            AudioManager.Instance.PlaySoundEffect("Vo/35", 1f, 4.5f);
            LevelPageManager.Instance.uiController.HideFirstBar();
            LevelPageManager.Instance.uiController.HideSecondBar(false);
            LevelPageManager.Instance.uiController.ShowSecondPopup<ChooseMusicPopupController>("ChooseMusicPopup",transform);
        }

        void OnChooseMusicDone(ChooseMusicPopupController controller)
        {
            // Choosing no music skips the piano game and goes straight to the finish story.
            if (controller.music == PianoMusics.Music.None)
            {
                StartCoroutine(StartFinishStory());
            }
            else
            {
                PianoMusics pianoMusics = new PianoMusics();
                pianoGame.SetupMusic(pianoMusics.GetMusic(controller.music));
                pianoGame.gameObject.SetActive(true);
                pianoGame.StartGame();
                // Old listeners are removed first, so that playing again does not stack a second
                // game-over handler.
                pianoGame.OnGameOver.RemoveAllListeners();
                pianoGame.OnGameOver.AddListener(delegate {
                    pianoGame.gameObject.SetActive(false);
                    CongratulationPopUpController popUp = null;
                    // The check is strictly greater than 0.6, so a score of exactly 0.6 gets the
                    // second popup.
                    if (pianoGame.Score > 0.6f)
                    {
                        popUp = CongratulationPopUpController.Create("CongratulationPopUp1");

                    }
                    else
                    {
                        popUp = CongratulationPopUpController.Create("CongratulationPopUp2");
                    }
                    popUp.Show(string.Empty, delegate (bool ret)
                    {
                        // A true result reopens the music choice for another round; false ends the
                        // level.
                        if (ret)
                        {
                            LevelPageManager.Instance.uiController.ShowSecondPopup<ChooseMusicPopupController>("ChooseMusicPopup", transform);
                        }
                        else
                        {
                            StartCoroutine(StartFinishStory());
                        }
                    });
                });
            }
        }

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Turns on all input that SetupGame left off. The rotate indicator comes last because
        /// ShowRotateIndicator only marks buttons whose touch is already enabled.
        /// </summary>
        public void StartGame()
        {
            foreach (var btn in generator.allSwitchClick)
            {
                btn.touchEnable = true;
            }

            foreach (var btn in generator.allRotateClick)
            {
                btn.touchEnable = true;
            }

            foreach (var item in generator.allDrager)
            {
                item.DragEnable = true;
            }

            ShowRotateIndicator();
        }

        void OnFixPianoDone(FixPianoPopupController controller)
        {
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(transform);
            LevelPageManager.Instance.PlayRandomSoundImmediately();
            AudioManager.Instance.PlaySoundEffect("Vo/33", 1f, 0.5f);
            // Shows an interstitial ad only when ads have not been removed by purchase, then moves
            // on to the music choice.
            if (!PluginManager.Instance.IsAdRemovedByIAP)
            {
                AdsManager.Instance.ShowInterstitialWithLoading();
            }
            StartPianoGame();
        }

        /// <summary>
        /// Plays the voice line for "drag" or "throw", then makes draggable, pulses and sparkles
        /// every item on the given armature whose slot name contains dragType.
        /// </summary>
        void ShowDragIndicator(Armature parentArmature,string dragType)
        {
            if (dragType == "drag")
            {
                AudioManager.Instance.PlaySoundEffect("Vo/10", 1f, 0.5f);
            }else if(dragType == "throw")
            {
                AudioManager.Instance.PlaySoundEffect("Vo/12", 1f, 0.5f);
            }

            foreach (var item in generator.allDrager)
            {
                // Items destroyed after setup show up as null in allDrager and are skipped.
                if (item == null)
                    continue;

                if (parentArmature == item.parentSlot.armature && item.parentSlot.gameObject.name.Contains(dragType))
                {
                    item.DragEnable = true;
                    var dragItem = item.parentSlot.currentDisplay.transform;
                    Vector3 cacheScale = dragItem.localScale;
                    // Pulses to 1.1 times the scale and back with no end, starting after a random
                    // delay of 0 to 0.5 s so the items do not pulse in step.
                    dragItem.DOScale(cacheScale * 1.1f, 1f).SetLoops(-1,LoopType.Yoyo).OnComplete(delegate {
                        item.parentSlot.currentDisplay.transform.DOScale(cacheScale, 0.2f);
                    }).SetDelay(Random.Range(0f, 0.5f)).SetEase(Ease.InOutSine);

                    var particle = item.GetComponentInChildren<ParticleSystem>();
                    if (particle)
                    {
                        particle.Play();
                    }
                }
            }
        }

        /// <summary>
        /// Outlines and pulses every object that can still be rotated. Each one's own material is
        /// kept in cacheMat for the restore.
        /// </summary>
        void ShowRotateIndicator()
        {
            foreach (var item in generator.allRotateClick)
            {
                // Buttons already rotated have touch off and get no outline or pulse.
                if (item.touchEnable)
                {
                    var rotateItem = item.transform.GetComponentInParent<Slot>().currentDisplay.transform;
                    // The material is stored in cacheMat before outLineMat replaces it;
                    // OnRotateBtnClick restores it from there.
                    cacheMat[rotateItem] = rotateItem.GetComponent<SpriteRenderer>().material;
                    rotateItem.GetComponent<SpriteRenderer>().material = outLineMat;

                    Vector3 cacheScale = rotateItem.localScale;
                    // Pulses to 1.05 times the scale, less than the drag pulse, with the same
                    // random delay of up to 0.5 s.
                    rotateItem.DOScale(cacheScale * 1.05f, 1f).SetLoops(-1, LoopType.Yoyo).OnComplete(delegate {
                        rotateItem.DOScale(cacheScale, 0.2f);
                    }).SetDelay(Random.Range(0f, 0.5f)).SetEase(Ease.InOutSine);

                    LevelPageManager.Instance.uiController.ShowHandClickTip(item.transform.position);
                }
            }
        }

        /// <summary>
        /// First tool in the chain: the tool moves onto the hit collider and plays its work
        /// animation, then the slot switches to display 1 and the collider is removed. After 0.5 s
        /// the tool is hidden and ShovelTool is offered.
        /// </summary>
        public void OnToolAxeHover(CollisionTriggerTool tool)
        {
            var target = tool.currentCollider.transform;
            Slot targetSlot = target.GetComponentInParent<Slot>();
            AudioManager.Instance.PlaySoundEffect("break", 1f);
            CommonToolLogicManager.Instance.HandleMoveToTargetAndPlayAnimation(tool, delegate {
                targetSlot.displayIndex = 1;
                tool.RemoveCurrentCollider(delegate {
                    BlockLayer.Show("BlockLayer2");
                    StartCoroutine(DelayCallBack(0.5f, delegate {
                        BaseGameUIController.HideTransform(tool,null,true).OnComplete(delegate {
                            // The block shown after the collider is removed is lifted only once
                            // the hide tween finishes.
                            BlockLayer.Remove(0f);
                        });
                        LevelPageManager.Instance.uiController.ShowToolWithHand("ShovelTool");
                        AudioManager.Instance.PlaySoundEffect("Vo/20", 1f, 0.5f);
                    }));
                },false);
            }, animationName:"2work", endAnimationName:"1standby", tweenDuration:0.2f, offset: new Vector2(0.5f, 0.5f));
        }

        public void OnToolShovelHover(CollisionTriggerTool tool)
        {
            // Clearing is left to HandleShovelTool; once it calls back, the tool is disabled and
            // hidden after 0.2 s, and MopTool is offered.
            CommonToolLogicManager.Instance.HandleShovelTool(tool, delegate {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(0.7f, delegate {
                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool,delegate {
                        LevelPageManager.Instance.uiController.ShowToolWithHand("MopTool");
                        AudioManager.Instance.PlaySoundEffect("Vo/21", 1f, 0.5f);
                        BlockLayer.Remove(0f);
                    }).SetDelay(0.2f);
                }));
            },0.04f);
        }

        public void OnToolMopHover(CollisionTriggerTool tool)
        {
            // HandleEraseSlot does the erasing, and its callback runs when it is done; the
            // trailing arguments are passed through unchanged. The next tool is then CleanerTool.
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, delegate {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(0.7f, delegate {
                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool,delegate {
                        LevelPageManager.Instance.uiController.ShowToolWithHand("CleanerTool");
                        AudioManager.Instance.PlaySoundEffect("Vo/15", 1f, 0.5f);
                        BlockLayer.Remove(0f);
                    }).SetDelay(0.2f);
                }));
            }, 0.03f, true, true);
        }

        /// <summary>
        /// Plays the vacuum sound on loop and fades the hit slot to clear over 2 s after a 0.5 s
        /// delay, while the tool plays its work animation. The loop stops when the animation
        /// finishes.
        /// </summary>
        public void OnToolCleanerHover(CollisionTriggerTool tool)
        {
            var target = tool.currentCollider.transform;
            Slot targetSlot = target.GetComponentInParent<Slot>();
            AudioManager.Instance.PlayMusic("vacuum",1f,true);
            CommonToolLogicManager.DOFadeSlot(targetSlot, Color.clear, 2f,Ease.OutQuad).SetDelay(0.5f);
            CommonToolLogicManager.Instance.HandleMoveToTargetAndPlayAnimation(tool, delegate {
                // The looping vacuum sound has to be stopped here by path, or it would keep
                // playing.
                AudioManager.Instance.StopMusicByPath("vacuum");
                tool.RemoveCurrentCollider(delegate {
                    BlockLayer.Show("BlockLayer2");
                    StartCoroutine(DelayCallBack(0.5f, delegate {
                        BaseGameUIController.HideTransform(tool).OnComplete(delegate {
                            BlockLayer.Remove(0f);                            
                        });

                        AudioManager.Instance.PlaySoundEffect("Vo/32", 1f, 0.5f);
                        LevelPageManager.Instance.uiController.ShowToolWithHand("KettleTool");
                    }));
                },false);
            }, "2work", "1standby", 0.2f, new Vector2(0.5f, 0.5f));


        }

        public void OnToolKettleHover(CollisionTriggerTool tool)
        {
            // Same erase flow as the mop, leading to HandkerchiefTool, with no voice line.
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, delegate {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(0.7f, delegate {
                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool,delegate {
                        LevelPageManager.Instance.uiController.ShowToolWithHand("HandkerchiefTool");
                        BlockLayer.Remove(0f);
                    }).SetDelay(0.2f);
                }));
            }, 0.03f, true, true);


        }

        public void OnToolHandkerchiefHover(CollisionTriggerTool tool)
        {
            // Same erase flow, leading to ScrubbrushTool.
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, delegate {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(0.7f, delegate {
                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool, delegate {
                        LevelPageManager.Instance.uiController.ShowToolWithHand("ScrubbrushTool");
                        AudioManager.Instance.PlaySoundEffect("Vo/22", 1f, 0.5f);
                        BlockLayer.Remove(0f);
                    }).SetDelay(0.2f);
                }));
            }, 0.03f, true, true);
        }

        public void OnToolScrubbrushHover(CollisionTriggerTool tool)
        {
            // Last tool: when it is done an interstitial may show, and the first bar opens instead
            // of another tool, starting the decoration stage.
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, delegate {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(0.7f, delegate {
                    if (!PluginManager.Instance.IsAdRemovedByIAP)
                    {
                        AdsManager.Instance.ShowInterstitialWithLoading();
                    }
                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool, delegate{                        
                        LevelPageManager.Instance.uiController.ShowFirstBar();
                        AudioManager.Instance.PlaySoundEffect("Vo/17", 1f, 0.5f);
                        BlockLayer.Remove(0f);
                    }).SetDelay(0.2f);
                }));
            }, 0.04f, true, true);
        }

        public void OnBgClickClick(Button btn)
        {
            // Drops the last nine characters of the button name and adds "Icons"; for example
            // "lamp_clickBtn" gives "lampIcons", the key passed to ShowSecondBar.
            string iconKey = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(iconKey);
            LevelPageManager.Instance.uiController.ShowSecondBar(iconKey);
        }

        public void OnCurtainClickClick(Button btn)
        {
            string iconKey = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(iconKey);
            LevelPageManager.Instance.uiController.ShowSecondBar(iconKey);
        }

        public void OnFlowerpotClickClick(Button btn)
        {
            string iconKey = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(iconKey);
            LevelPageManager.Instance.uiController.ShowSecondBar(iconKey);
        }

        public void OnGroundClickClick(Button btn)
        {
            string iconKey = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(iconKey);
            LevelPageManager.Instance.uiController.ShowSecondBar(iconKey);
        }

        public void OnLampClickClick(Button btn)
        {
            string iconKey = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(iconKey);
            LevelPageManager.Instance.uiController.ShowSecondBar(iconKey);
        }

        public void OnPianoClickClick(Button btn)
        {

            // The first click on the piano button, while the gift box is still inactive, brings
            // out the box instead of the piano icons.
            if(!giftBox.gameObject.activeSelf)
            {
                ShowGiftbox();
                LevelPageManager.Instance.uiController.HideFirstBar();
            }
            else
            {
                string iconKey = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
                Debug.Log(iconKey);
                LevelPageManager.Instance.uiController.ShowSecondBar(iconKey);
            }        
        }

        public void OnChangeBg(GameObject go)
        {
            ChangeSlotDisplay(bgSlotName, go);
        }

        public void OnBgConfirmed() {
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(mainArmature.GetSlot(bgSlotName).currentDisplay.transform);
            OnDecorationConfirmed();
        }

        public void OnChangeCurtain(GameObject go)
        {
            ChangeSlotDisplay(curtainSlotName, go);
        }

        public void OnCurtainConfirmed()
        {
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(mainArmature.GetSlot(curtainSlotName).currentDisplay.transform);
            OnDecorationConfirmed();
        }

        public void OnChangeFlowerpot(GameObject go)
        {
            // Both flowerpot slots take the same choice, with the icon's sibling index shifted by
            // 1.
            ChangeSlotDisplay(flowerpot1SlotName, go, mainArmature, 1);
            ChangeSlotDisplay(flowerpot2SlotName, go, mainArmature, 1);
        }

        public void OnFlowerpotConfirmed()
        {
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(mainArmature.GetSlot(flowerpot1SlotName).currentDisplay.transform);
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(mainArmature.GetSlot(flowerpot2SlotName).currentDisplay.transform);
            OnDecorationConfirmed();
        }

        public void OnChangeGround(GameObject go)
        {
            // A null armature falls back to mainArmature, and the index is shifted by 1 as for the
            // flowerpots.
            ChangeSlotDisplay(groundSlotName, go ,null,1);
        }

        public void OnGroundConfirmed()
        {
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(mainArmature.GetSlot(groundSlotName).currentDisplay.transform);
            OnDecorationConfirmed();
        }

        public void OnChangeLamp(GameObject go)
        {
            ChangeSlotDisplay(lampSlotName, go);
        }

        public void OnLampConfirmed()
        {
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(mainArmature.GetSlot(lampSlotName).currentDisplay.transform);
            OnDecorationConfirmed();
        }

        public void OnChangePiano(GameObject go)
        {
            // Only the first piano icon (sibling index 0) keeps display 0 on the slots named with
            // "piano_1_"; every other icon sets them to -1.
            int index = go.transform.GetSiblingIndex();
            ChangeSlotDisplay(pianoSlotName, go, piano);
            foreach (var item in piano.slots)
            {
                if (item.name.Contains("piano_1_"))
                {
                    item.displayIndex = index == 0 ? 0 : -1;
                }
            }
        }

        public void OnPianoConfirmed()
        {
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(piano.GetSlot(pianoSlotName).currentDisplay.transform);
            OnDecorationConfirmed();
        }

        void ChangeSlotDisplay(string slotName,GameObject go,Armature arm = null,int startIndex = 0)
        {
            // The icon's place among its siblings picks the slot child; for example, the third
            // icon (index 2) with startIndex 1 uses child 3 and sets displayIndex 3.
            int index = go.transform.GetSiblingIndex() + startIndex;

            if(arm == null)
            {
                arm = mainArmature;
            }
            var displaySlot = arm.GetSlot(slotName);
            var target = displaySlot.transform.GetChild(index);
            // The copy starts under the pointer, at 0.3 times the scale, and 0.001 closer on z
            // than the target so it draws in front.
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pos.z = target.position.z - 0.001f;
            var newDisplay = Instantiate(target, pos, target.rotation, target.parent);
            newDisplay.localScale = target.localScale * 0.3f;
            newDisplay.gameObject.SetActive(true);
            Vector3 dstPos = target.localPosition;
            dstPos.z -= 0.001f;
            newDisplay.DOScale(target.localScale, 0.5f);
            // Over 0.5 s the copy grows and moves onto the target. On arrival the slot switches to
            // the new display, and the copy fades out and is destroyed.
            newDisplay.DOLocalMove(dstPos, 0.5f).OnComplete(delegate {   
                displaySlot.color = Color.white;
                displaySlot.displayIndex = index;
                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(target);
                newDisplay.GetComponent<SpriteRenderer>().DOFade(0, 0.5f).OnComplete(delegate {
                    Destroy(newDisplay.gameObject);
                });
            });

            LevelPageManager.Instance.PlayRandomSound();
        }

        void OnDecorationConfirmed()
        {
            // Every confirmation counts, including a repeat for the same decoration, and the
            // next-step button appears only on the third call.
            if(++decoConfirmedCount == 3)
            {
                LevelPageManager.Instance.uiController.ShowNextStepBtn(delegate {
                    LevelPageManager.Instance.uiController.HideFirstBar();
                    LevelPageManager.Instance.uiController.HideSecondBar(false);
                    ShowGiftbox();                    
                });
            }
        }

        /// <summary>
        /// rotateCount is compared with the number of rotate buttons; decoConfirmedCount gates the
        /// step after decoration.
        /// </summary>
        int rotateCount = 0;
        int decoConfirmedCount = 0;

        void OnClearUpDone()
        {
            LevelPageManager.Instance.PlayRandomSoundImmediately();
            // Only called from OnRotateBtnClick after allRotateDone is set, and starts the tool
            // chain by offering AxeTool.
            if (allRotateDone)
            {
                LevelPageManager.Instance.uiController.ShowToolWithHand("AxeTool");
                AudioManager.Instance.PlaySoundEffect("Vo/31", 1f, 0.5f);
            }
        }

        protected override void OnAllToolsDone()
        {
            // Overrides the base hook so that finishing the tools leads into the finish story.
            StartCoroutine(StartFinishStory());
        }

        protected override void OnGameDone()
        {
            base.OnGameDone();
        }

        /// <summary>
        /// Plays the start story. When it ends, its main skeleton moves under the finish story, is
        /// posed paused on the finish story's first animation, and is added to the finish story's
        /// animations.
        /// </summary>
        public void ShowStory(System.Action callBack)
        {
            startStory.StartStory();
            // The handler is added with +=, so each call to ShowStory adds another one.
            startStory.OnStoryEnd += delegate
            {
                callBack();
                startStory.mainSkAnimation.transform.SetParent(finishStory.transform);
                startStory.mainSkAnimation.transform.localScale = Vector3.one * 1.01f;

                // A zero-length tween sets the local z to 0 at once.
                startStory.mainSkAnimation.transform.DOLocalMoveZ(0, 0);

                startStory.mainSkAnimation.state.SetAnimation(0, this.finishStory.SoundDatas[0].animation, false);
                // With timeScale 0 the skeleton holds the first frame of that animation until
                // something changes its time scale.
                startStory.mainSkAnimation.timeScale = 0;
                this.finishStory._skAnimations.Add(startStory.mainSkAnimation);
            };
        }

        IEnumerator StartFinishStory()
        {
            // Input stays blocked for the 2 s sequence: the bars close after 0.5 s, then the first
            // finish sound plays, and OnGameDone runs 1.5 s later.
            BlockLayer.Show("BlockLayer2");
            yield return new WaitForSeconds(0.5f);
            LevelPageManager.Instance.uiController.HideFirstBar();
            LevelPageManager.Instance.uiController.HideSecondBar(false);
            AudioManager.Instance.PlaySoundEffect(finishStory.SoundDatas[0].filePath, 1f);
            yield return new WaitForSeconds(1.5f);
            OnGameDone();
            BlockLayer.Remove();
        }



    }
}
