/*
 * Runs one cleanup-and-decorate level: Awake shows the start story, and SetupGame sorts the
 * dragged items into "_drag" items (placed onto a partner slot) and "_throw" items (thrown in the
 * trash can), wires switch and rotate buttons, enables target colliders and, a second later,
 * registers the cleaning tools. After StartGame enables input, throws, placements and rotations
 * each bump a counter; when a counter reaches its list's size, a flag is set and OnClearUpDone
 * moves the hints from throwing to placing to rotating. Once all three flags are set, the tool
 * chain starts: hairdryer, cleanser, handkerchief, cleaner, feather, then the decoration bar. The
 * third decoration confirmation offers the button that runs the finish story.
 */
using Bone2D;
using GameUtils;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Level1
{
	/// <summary>
	/// Uses container, mainArmature, DelayCallBack, SetupCollisionTriggerToolTarget and the
	/// OnAllToolsDone/OnGameDone hooks from BaseGameViewController, since this class does not
	/// declare them.
	/// </summary>
	public class GameViewController : BaseGameViewController
	{
		public LevelStartStory startStory;
		public LevelFinishStory finishStory;
        public CleanupGameGenerator generator;
        public Trashcan trashcan;
        /// <summary>
        /// Overwritten in SetupGame with every ArmatureSlotSpriteDrag under container, so any array
        /// set in the Inspector is replaced.
        /// </summary>
        public ArmatureSlotSpriteDrag[] drags;
        public SpriteTouch[] touches;

        /// <summary>
        /// Items whose name contains "_drag"; its Count is the goal for clearAwayCount in
        /// OnDragToolDropIn and OnFixPillowDone.
        /// </summary>
        public List<ArmatureSlotSpriteDrag> clearAwayDrags = new List<ArmatureSlotSpriteDrag>();
        /// <summary>
        /// Items whose name contains "_throw"; its Count is the goal for throwCount.
        /// </summary>
        public List<ArmatureSlotSpriteDrag> throwAwayDrags = new List<ArmatureSlotSpriteDrag>();

        /// <summary>
        /// The three phase flags are set only when their counter equals the matching list or button
        /// count, and OnClearUpDone reads them to pick the next hint.
        /// </summary>
        bool allRotateDone;
        bool allClearDone;
        bool allThrowDone;
        int rotateCount;
        int throwCount;
        int clearAwayCount;
        public Material outLineMat;
        /// <summary>
        /// Keyed by a rotatable item's display transform; holds the material it had before
        /// ShowRotateIndicator put outLineMat on it.
        /// </summary>
        Dictionary<Transform, Material> cacheMat = new Dictionary<Transform, Material>();

		#region Mono
		void Awake()
        {
			// The start story object is switched on before setup begins, so it is visible while
			// SetupGame runs over several frames.
			startStory.gameObject.SetActive (true);
			StartCoroutine (SetupGame ());
		}

        /// <summary>
        /// A coroutine because it may wait for drag components that have not initialised yet;
        /// listener wiring and tool setup happen here, not in Start.
        /// </summary>
        IEnumerator SetupGame()
        {
            drags = container.GetComponentsInChildren<ArmatureSlotSpriteDrag>();
            foreach (ArmatureSlotSpriteDrag drag in drags)
            {
                // Waits only one end-of-frame per item that is not yet awake, then continues
                // either way.
                if(drag.awake == false)
                {
                    Debug.Log("wait.....");
                    yield return new WaitForEndOfFrame();
                }

                if (drag.name.Contains("_drag"))
                {
                    // The partner slot name is built from the parent slot's name around the
                    // "_drag" marker, using the FormerPart and LatterPart string helpers.
                    string otherSlotName = drag.parentSlot.name.FormerPart("_drag", false) + drag.parentSlot.name.LatterPart("_drag", false);
                    var otherSlot = drag.parentSlot.armature.GetSlot(otherSlotName);
                    // A missing partner is only reported with an error log that names both slot
                    // names.
                    if (!otherSlot)
                    {
                        Debug.LogError("没有找到可以拖动的【" + drag.parentSlot.name + "】插槽对应的另外一个插槽名为【" + otherSlotName + "】的插槽，请检查！！！");
                    }
                    // The drop target is the partner's child named "<partner name>_dragtarget";
                    // its Collider2D becomes this item's specified target, which OnDragToolPick
                    // and OnDragToolDrop later read as specifiedTargets[0].
                    var dragTarget = otherSlot.transform.Find(otherSlot.name + "_dragtarget");
                    drag.hover.AddSpecifiedTarget(dragTarget.GetComponent<Collider2D>());

                    clearAwayDrags.Add(drag);
                    drag.targetSlot = otherSlot;
                    // Dragging stays off until StartGame or ShowDragIndicator turns it on.
                    drag.DragEnable = false;
                    // Both item kinds share the same three callbacks; OnDragToolDropIn tells them
                    // apart by whether the tool's name contains "waste".
                    drag.hover.callBack.OnPickEvent.AddListener(OnDragToolPick);
                    drag.hover.callBack.OnDropEvent.AddListener(OnDragToolDrop);
                    drag.hover.callBack.OnDropInEvent.AddListener(OnDragToolDropIn);
                }
                else if (drag.name.Contains("_throw"))
                {
                    drag.DragEnable = false;
                    throwAwayDrags.Add(drag);
                    // The trash can's target and its "Arrow" child are this item's specified
                    // targets, so specifiedTargets[0] is the trash can collider.
                    drag.hover.AddSpecifiedTarget(trashcan.target, trashcan.target.transform.Find("Arrow"));
                    drag.hover.callBack.OnPickEvent.AddListener(OnDragToolPick);
                    drag.hover.callBack.OnDropEvent.AddListener(OnDragToolDrop);
                    drag.hover.callBack.OnDropInEvent.AddListener(OnDragToolDropIn);
                    trashcan.RegistTarget(drag.transform);
                }
            }

            foreach (SpriteTouch btn in generator.allSwitchClick)
            {
                // In C# 5 and later a foreach variable is fresh on each pass, so each lambda
                // captures its own button.
                btn.onClick.AddListener(() =>
                {
                    OnSwitchBtnClick(btn);
                });
                // Touch stays off until StartGame enables it.
                btn.touchEnable = false;
            }

            foreach (SpriteTouch btn in generator.allRotateClick)
            {
                btn.onClick.AddListener(() =>
                {
                    OnRotateBtnClick(btn);
                });
                btn.touchEnable = false;
            }


            // Colliders whose names contain skirt, toy or book are left as they are;
            // OnSwitchBtnClick enables them when the closet is opened.
            foreach(Collider2D target in generator.allTarget)
            {
                if (target.name.Contains("skirt") || target.name.Contains("toy") || target.name.Contains("book"))
                    continue;
                target.enabled = true;
            }


            // Tools are registered one second after the item wiring, through the inherited
            // DelayCallBack.
            StartCoroutine(DelayCallBack(1, () =>
            {
                SetupTools();
            }));
        }

        void SetupTools()
        {

            // Parallel arrays: toolNames[i] pairs with targetNames[i], so the order and length
            // must match; e.g. index 5 and index 6 both pair Brush1Tool and Brush2Tool with
            // "SodaTarget".
            string[] toolNames=new string[] { "HairdryerTool", "CleanserTool", "HandkerchiefTool", "CleanerTool", "FeatherTool", "Brush1Tool", "Brush2Tool", "SpongeTool" };
            string[] targetNames = new string[] { "ice_swap_", "cleanser_dust_swap_", "cleanser_dust_swap_", "landdust_swap_", "spiderweb_remove_", "SodaTarget","SodaTarget", "ContactTarget" };

            SetupCollisionTriggerToolTarget(toolNames, targetNames);
        }

        /// <summary>
        /// Toggles the button's parent slot between display 0 and 1; any other value, e.g. -1,
        /// becomes 0.
        /// </summary>
        void OnSwitchBtnClick(SpriteTouch touch)
        {
            var parentSlot = touch.GetComponentInParent<Slot>();
            parentSlot.displayIndex = parentSlot.displayIndex == 0 ? 1 : 0;

            Debug.Log("OnSwitchBtnClick: " + touch.name);
            // The particle plays only when the slot switches to display 1.
            if(parentSlot.displayIndex==1)
			LevelPageManager.Instance.PlayQuanpingsmallParticleAt (parentSlot.currentDisplay.transform);

            // Buttons named "windows" get only the display toggle above.
            if (touch.name.Contains("windows"))
            {
            }
            else if (touch.name.Contains("closet"))
            {
                // Display 1 counts as open; the loops enable or disable the colliders of
                // book_1..book_3, skirt_1..skirt_4 and toy_1..toy_3, and skip any slot or collider
                // that is missing.
                bool isOpen = parentSlot.displayIndex == 1;
                for (int i = 1; i < 4; i++)
                {
                    string name = "book_" + i;
                    var book = mainArmature.GetSlot(name);
                    if (book)
                    {
                        var collider = book.GetComponentInChildren<Collider2D>();
                        if (collider)
                        {
                            collider.enabled = isOpen;
                        }
                    }
                }
                for (int i = 1; i < 5; i++)
                {
                    string name = "skirt_" + i;
                    var skirt = mainArmature.GetSlot(name);
                    if (skirt)
                    {
                        var collider = skirt.GetComponentInChildren<Collider2D>();
                        if (collider)
                        {
                            collider.enabled = isOpen;
                        }
                    }
                }
                for (int i = 1; i < 4; i++)
                {
                    string name = "toy_" + i;
                    var toy = mainArmature.GetSlot(name);
                    if (toy)
                    {
                        var collider = toy.GetComponentInChildren<Collider2D>();
                        if (collider)
                        {
                            collider.enabled = isOpen;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rotates the slot's inherited parent back to zero local rotation over 0.5 s and plays a
        /// particle when it finishes.
        /// </summary>
        void OnRotateBtnClick(SpriteTouch touch)
        {
            AudioManager.Instance.PlaySoundEffect("place");
            var parentSlot = touch.GetComponentInParent<Slot>();
            parentSlot.inheritSlot.parent.DOLocalRotate(Vector3.zero, 0.5f).OnComplete(()=> {
				LevelPageManager.Instance.PlayQuanpingsmallParticleAt (parentSlot.currentDisplay.transform);
			});
			// Kills the display's pulsing scale tween, asking DOTween to complete it first.
			parentSlot.currentDisplay.transform.DOKill (true);

            // Each item gets back the material ShowRotateIndicator cached for it.
            if(cacheMat.ContainsKey(parentSlot.currentDisplay.transform))
                parentSlot.currentDisplay.GetComponent<SpriteRenderer>().material = cacheMat[parentSlot.currentDisplay.transform];

            // Touch is turned off so each button adds to rotateCount once, and ShowRotateIndicator
            // skips it from then on.
            touch.touchEnable = false;
            var particle = touch.GetComponentInChildren<ParticleSystem>();
            if (particle)
            {
                particle.Stop();
            }

            // With three rotate buttons, the third click sets allRotateDone and calls
            // OnClearUpDone.
            if (++rotateCount == generator.allRotateClick.Count)
            {
                Debug.Log("Rotate Done!");
                allRotateDone = true;
                OnClearUpDone();
            }
        }



        /// <summary>
        /// Shows a hint when an item is picked up; the first specified target is the partner's drop
        /// collider for "_drag" items or the trash can collider for "_throw" items.
        /// </summary>
        void OnDragToolPick(GameObject tool)
        {
            var dragHoverListener = tool.GetComponent<SpriteDragHoverListener>();
            var target = dragHoverListener.specifiedTargets[0];
            var targetOutLine = target.GetComponent<SpriteRenderer>();
            var targetSlot = target.GetComponentInParent<Slot>();
            SpriteRenderer targetImage=null;
            if (targetSlot)
            {
                targetImage = targetSlot.currentDisplay.GetComponent<SpriteRenderer>();
            }

            // If the target collider is enabled and has a SpriteRenderer, that renderer copies the
            // partner slot's current sprite and material and is tinted half-transparent black,
            // drawing a silhouette of where the item goes.
            if (target.enabled)
            {
                if(targetOutLine)
                {
                    targetOutLine.sprite = targetImage.sprite;
                    targetOutLine.material = targetImage.material;
                    targetOutLine.color = new Color(0, 0, 0, .5f);
                }
            }
            else
            {
                // A disabled target means the closet is still shut, so a hand tip points at each
                // switch button whose name contains "closet".
                foreach (var btn in generator.allSwitchClick)
                {
                    if (btn.name.Contains("closet"))
                    {
                        LevelPageManager.Instance.uiController.ShowHandClickTip(btn.transform.position);
                    }
                }
            }

            var particle = tool.GetComponentInChildren<ParticleSystem>();
            if (particle)
            {
                particle.Stop();
            }
            AudioManager.Instance.PlaySoundEffect("UI/tools_picked");
        }
        /// <summary>
        /// On release, the silhouette is set fully transparent, the item's particle restarts and
        /// the hand tip is hidden.
        /// </summary>
        void OnDragToolDrop(GameObject tool)
        {
            var dragHoverListener = tool.GetComponent<SpriteDragHoverListener>();
            var target = dragHoverListener.specifiedTargets[0];

            var targetOutLine = target.GetComponent<SpriteRenderer>();
            if (target.enabled && targetOutLine)
            {
                targetOutLine.color = new Color(0, 0, 0, 0);
            }

            var particle = tool.GetComponentInChildren<ParticleSystem>();
            if (particle)
            {
                particle.Play();
            }
            LevelPageManager.Instance.uiController.HideHandClickTip();
            AudioManager.Instance.PlaySoundEffect("UI/tools_picked");
        }

        /// <summary>
        /// Called when an item lands on its target; the tool and, for placed items, the target are
        /// destroyed at the end, so each item counts once.
        /// </summary>
        void OnDragToolDropIn(GameObject tool, GameObject target)
        {
            if (tool.name.Contains("waste"))
            {
                // Waste goes into the trash can at 0.8 scale.
                trashcan.ThrowItem(tool.GetComponent<SpriteRenderer>(), Vector2.one * 0.8f);
                if (++throwCount == throwAwayDrags.Count)
                {
                    Debug.Log("Throw Done!");
					AudioManager.Instance.PlaySoundEffect ("UI/tray_out", 1f, 1f);
                    (trashcan.transform.DOLocalMoveX(5, 1,false)).SetRelative().SetDelay(1);
                    allThrowDone = true;
                    mainArmature.ChangeSlotDisplayIndex("closet_1close", 0);
					OnClearUpDone();
                }
            }
            else 
            {
                // The slot lookup and the particle position are read before DestroyImmediate
                // removes the target, so this order must stay.
                var parentSlot = target.GetComponentInParent<Slot>();
                // White reveals the partner slot's art.
                parentSlot.color = Color.white;

                bool isPillow = false;

                // The pillow opens FixPillowPopup instead of counting now; OnFixPillowDone counts
                // it later, so clearAwayCount still reaches clearAwayDrags.Count only once.
                if (target.name.Contains("bolsterbad"))
                {
                    LevelPageManager.Instance.uiController.ShowSecondPopup<FixPillowPopupController>("FixPillowPopup", parentSlot.currentDisplay.transform);
                    isPillow = true;
					AudioManager.Instance.PlaySoundEffect ("Vo/11");
                }

                AudioManager.Instance.PlaySoundEffect("right");
				LevelPageManager.Instance.PlayQuanpingsmallParticleAt(target.transform);
                DestroyImmediate(target);
                if (!isPillow)
                {
                    if (++clearAwayCount == clearAwayDrags.Count)
                    {
                        Debug.Log("Clear Done!");
                        allClearDone = true;
                        OnClearUpDone();
                    }
                }
            }

            DestroyImmediate(tool);
        }

        /// <summary>
        /// Plays the voice line for the phase, then enables and pulses each item in allDrager on
        /// the given armature whose parent slot name contains dragType ("drag" or "throw").
        /// </summary>
        void ShowDragIndicator(Armature parentArmature, string dragType)
        {
            if (dragType == "drag")
            {
				AudioManager.Instance.PlaySoundEffect ("Vo/10", 1f, 0.5f);
            }
            else if (dragType == "throw")
            {
				AudioManager.Instance.PlaySoundEffect ("Vo/12", 1f, 0.5f);
            }

            foreach(var dragItem in generator.allDrager)
            {
                // Items already destroyed by OnDragToolDropIn compare equal to null through
                // Unity's overload and are skipped.
                if (dragItem == null)
                    continue;

                if (parentArmature == dragItem.parentSlot.armature && dragItem.parentSlot.name.Contains(dragType))
                {
                    dragItem.DragEnable = true;
                    Vector3 cacheScale = dragItem.parentSlot.currentDisplay.transform.localScale;
                            // Scales to 1.2× and back without end (loops -1), with a random start
                            // delay of 0–0.5 s so items do not pulse in step; a tween that loops
                            // forever does not finish by itself, so the OnComplete reset runs only
                            // if the tween is completed from outside.
                            dragItem.parentSlot.currentDisplay.transform
                                 .DOScale(cacheScale*1.2f, 1)
                                 .SetLoops(-1, LoopType.Yoyo)
                                 .OnComplete(()=>
                                     {
                                         dragItem.parentSlot.currentDisplay.transform
                                                 .DOScale(cacheScale, 0.2f);
                                     })
                                 .SetDelay(UnityEngine.Random.Range(0, 0.5f))
                                 .SetEase(Ease.InOutSine);
					var particle = dragItem.GetComponentInChildren<ParticleSystem>();
					if (particle)
						particle.Play ();
                }
            }
        }

        /// <summary>
        /// Highlights only rotate buttons that are still enabled, that is, not yet rotated: it
        /// caches each item's material, applies outLineMat and pulses the item at 1.1×.
        /// </summary>
        void ShowRotateIndicator()
        {
            foreach(var rotateBtn in generator.allRotateClick)
            {
                if (rotateBtn.touchEnable)
                {

                    var rotateItem = rotateBtn.transform.GetComponentInParent<Slot>().currentDisplay.transform;
                    cacheMat[rotateItem] = rotateItem.GetComponent<SpriteRenderer>().material;
                    rotateItem.GetComponent<SpriteRenderer>().material = outLineMat;

                    Vector3 cacheScale = rotateItem.localScale;
                    rotateItem
                         .DOScale(cacheScale*1.1f, 1)
                         .SetLoops(-1, LoopType.Yoyo)
                         .OnComplete(() =>
                         {
                             rotateItem.DOScale(cacheScale, 0.2f);
                         })
                         .SetDelay(UnityEngine.Random.Range(0, 0.5f))
                         .SetEase(Ease.InOutSine);
                    var particle = rotateBtn.GetComponentInChildren<ParticleSystem>();
                    if (particle)
                        particle.Play();
                    
                }
            }
        }

        /// <summary>
        /// Replaces the broken pillow display with bolster_1 and adds the pillow's deferred count
        /// to clearAwayCount.
        /// </summary>
        void OnFixPillowDone(FixPillowPopupController controller)
        {
            mainArmature.GetSlot("bolsterbad").displayIndex = -1;
            var newPillow = mainArmature.GetSlot("bolster_1");
            newPillow.displayIndex = 0;
            newPillow.color = Color.white;
            if (++clearAwayCount == clearAwayDrags.Count)
            {
                Debug.Log("Clear Done!");
                allClearDone = true;
                OnClearUpDone();
            }
			LevelPageManager.Instance.PlayQuanpingsmallParticleAt (newPillow.currentDisplay.transform);
        }

        /// <summary>
        /// Erases the hairdryer's target; when done, a block layer stops input, and one second
        /// later the tool is disabled and hidden, and then CleanserTool is shown with a hand.
        /// </summary>
        public void OnToolHairdryerHover(CollisionTriggerTool tool)
        {
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, () =>
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(1, () =>
                {
                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool, () =>
                        {
                            LevelPageManager.Instance.uiController.ShowToolWithHand("CleanserTool");
                            BlockLayer.Remove();
                        }, true, false)
                        .SetDelay(0.2f);
                }));
            }, 0.03f, true, true);
        }

        /// <summary>
        /// Hides the target's "Arrow" child and brings in its "water" sprites. Each sprite that has
        /// no HandleTarget yet is shrunk to zero, then fades and scales back after a random 0.5–2 s
        /// delay; e.g. a delay of 1.2 s shows it at 1.5 s.
        /// </summary>
        public void OnToolCleanserHover(CollisionTriggerTool tool)
        {
            var currentTarget = tool.currentCollider.transform;

            var arrow = currentTarget.Find("Arrow");
            if (arrow)
            {
                arrow.gameObject.SetActive(false);
            }

			foreach (var spr in currentTarget.GetComponentsInChildren<SpriteRenderer>())
            {
                if (spr.name.Contains("water"))
                {
					var waterHandler=spr.GetComponent<HandleTarget> ();
					if (waterHandler == null) {
						var cacheScale = spr.transform.localScale;
						spr.transform.localScale = Vector3.zero;
						var delay = UnityEngine.Random.Range (0.5f, 2f);
						// The added HandleTarget marks the sprite as already handled, so a later
						// hover does not restart its animation.
						waterHandler = spr.gameObject.AddComponent<HandleTarget> ();
						spr.DOFade (1, .3f).SetDelay (delay);
						spr.transform.DOScale (cacheScale, .3f).SetDelay (delay);
					}
                }
            }

            // Temporarily removes the current collider, then hides this tool and hands over to
            // HandkerchiefTool.
            tool.TempRemoveCurrentCollider(() =>
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(1, () =>
                {
                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool, () =>
                        {
                            LevelPageManager.Instance.uiController.ShowToolWithHand("HandkerchiefTool");
                            AudioManager.Instance.PlaySoundEffect ("Vo/14", 1f, 0.5f);
                            BlockLayer.Remove();
                        }, true, false)
                        .SetDelay(0.2f);
                }));
            });


        }

        /// <summary>
        /// Fades each "water" sprite's color through HandleEraseColor, erases the slot, then
        /// deactivates the water sprites and hands over to CleanerTool.
        /// </summary>
        public void OnToolHandkerchiefHover(CollisionTriggerTool tool)
        {
            var currentTarget = tool.currentCollider.transform;
            var arr = currentTarget.GetComponentsInChildren<SpriteRenderer>();
            for (int i = 0; i < arr.Length; i++)
            {
                SpriteRenderer spr = arr[i];
                if (spr.name.Contains("water"))
                {
					CommonToolLogicManager.Instance.HandleEraseColor(
						()=>spr.color,
						c=>spr.color=c,
                        null
                        ,.1f
                    );
                }
            }


            CommonToolLogicManager.Instance.HandleEraseSlot(tool, () =>
            {
                var spritRenders = currentTarget.GetComponentsInChildren<SpriteRenderer>();
                foreach (var spr in spritRenders)
                {
                    if (spr.name.Contains("water"))
                    {
                        spr.gameObject.SetActive(false);
                    }
                }

                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(1, () =>
                {
                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool, () =>
                        {
                            LevelPageManager.Instance.uiController.ShowToolWithHand("CleanerTool");
                            AudioManager.Instance.PlaySoundEffect ("Vo/15", 1f, 0.5f);
                            BlockLayer.Remove();
                        }, true, false)
                        .SetDelay(0.2f);
                }));
            }, 0.04f, false, true);
        }

        /// <summary>
        /// Moves the tool onto its target, then plays the "2work" animation and vacuum music while
        /// the target slot fades to transparent over 1.5 s.
        /// </summary>
        public void OnToolCleanerHover(CollisionTriggerTool tool)
        {
            Armature toolArmature = tool.GetComponentInChildren<Armature>();
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                toolArmature.PlayAnimation("2work");
                AudioManager.Instance.PlayMusic("vacuum");
                CommonToolLogicManager.DOFadeSlot(tool.currentCollider.GetComponentInParent<Slot>(), new Color(1, 1, 1, 0), 1.5f, Ease.OutQuad, null).OnComplete(() =>
                {
                        // After the fade, the tool returns to "1standby", stops the music, turns
                        // drag back on, goes back to its start position and removes its collider
                        // before handing over to FeatherTool.
                        toolArmature.PlayAnimation("1standby");
                        AudioManager.Instance.StopMusicByPath("vacuum");
						LevelPageManager.Instance.PlayQuanpingsmallParticleAt (tool.currentCollider.transform);
                        tool.SetDragEnable(true);
                        tool.drager.BackPosition();
                        tool.RemoveCurrentCollider(()=>{
                        BlockLayer.Show("BlockLayer2");
                        StartCoroutine(DelayCallBack(1,()=>{
                            BaseGameUIController.HideTransform(tool, ()=>{

                                LevelPageManager.Instance.uiController.ShowToolWithHand("FeatherTool");
                                AudioManager.Instance.PlaySoundEffect ("Vo/16", 1f, 0.5f);
                                BlockLayer.Remove();
                            }, true, false)
                            .SetDelay(0.2f);
                        }));
                        },true);
                });
            },.2f);
        }

        /// <summary>
        /// Last tool in the chain: after its erase, the first decoration bar is shown instead of
        /// another tool.
        /// </summary>
        public void OnToolFeatherHover(CollisionTriggerTool tool)
        {
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, () =>
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(DelayCallBack(1, () =>
                {
                    tool.SetDragEnable(false);
                    BaseGameUIController.HideTransform(tool, () =>
                        {
                            LevelPageManager.Instance.uiController.ShowFirstBar(null);
                            AudioManager.Instance.PlaySoundEffect ("Vo/17", 1f, 0.5f);
                            BlockLayer.Remove();
                        }, true, false)
                        .SetDelay(0.2f);
                }));
            }, 0.02f, true, true);
        }

        /// <summary>
        /// The brush and sponge erases have empty completion callbacks, so finishing them starts no
        /// next step here.
        /// </summary>
        public void OnToolBrush1Hover(CollisionTriggerTool tool)
        {
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, () =>
            {
            }, 0.02f, true, true);
        }
        public void OnToolBrush2Hover(CollisionTriggerTool tool)
        {
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, () =>
            {
            }, 0.02f, true, true);
        }
		public void OnToolSpongeHover(CollisionTriggerTool tool)
        {
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, () =>
            {
            }, 0.02f, true, true);
        }

        /// <summary>
        /// The tab name drops the button name's last nine characters and appends "Icons"; a
        /// 12-character name keeps its first three. Names shorter than nine characters make
        /// Substring throw.
        /// </summary>
        public void OnNightTableClickClick(Button btn)
        {
            string tabName = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(tabName);
            LevelPageManager.Instance.uiController.ShowSecondBar(tabName);
        }
        public void OnClosetClickClick(Button btn)
        {
            string tabName = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(tabName);
            LevelPageManager.Instance.uiController.ShowSecondBar(tabName);

            // Book, skirt and toy slots are made fully transparent while the closet tab is open.
            foreach (var slot in mainArmature.slots)
            {
                if (slot.name.Contains("book") || slot.name.Contains("skirt") || slot.name.Contains("toy"))
                {
                    slot.color = Color.clear;
                }

                // If closet_1 shows display 0, closet_1close is shown and its SpriteTouch object
                // is destroyed, so that switch can no longer be clicked.
                if(slot.name == "closet_1close" && mainArmature.GetSlot("closet_1").displayIndex==0)
                {
                    slot.displayIndex = 0;
                    var closetTouch = slot.GetComponentInChildren<SpriteTouch>();
                    if (closetTouch)
                        Destroy(closetTouch.gameObject);
                }
            }
        }
        public void OnDresserClickClick(Button btn)
        {
            string tabName = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(tabName);
            LevelPageManager.Instance.uiController.ShowSecondBar(tabName);
        }
        public void OnTableLampClickClick(Button btn)
        {
            string tabName = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(tabName);
            LevelPageManager.Instance.uiController.ShowSecondBar(tabName);
        }
        public void OnLightClickClick(Button btn)
        {
            string tabName = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(tabName);
            LevelPageManager.Instance.uiController.ShowSecondBar(tabName);
        }
        public void OnBolsterClickClick(Button btn)
        {
            string tabName = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(tabName);
            LevelPageManager.Instance.uiController.ShowSecondBar(tabName);
        }
        public void OnBedClickClick(Button btn)
        {
            string tabName = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(tabName);
            LevelPageManager.Instance.uiController.ShowSecondBar(tabName);
        }
        public void OnWindowClickClick(Button btn)
        {
            string tabName = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(tabName);
            LevelPageManager.Instance.uiController.ShowSecondBar(tabName);
        }
        public void OnWallClickClick(Button btn)
        {
            string tabName = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(tabName);
            LevelPageManager.Instance.uiController.ShowSecondBar(tabName);
        }
        public void OnRugClickClick(Button btn)
        {
            string tabName = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(tabName);
            LevelPageManager.Instance.uiController.ShowSecondBar(tabName);
        }
        public void OnLandClickClick(Button btn)
        {
            string tabName = btn.name.Substring(0, btn.name.Length - 9) + "Icons";
            Debug.Log(tabName);
            LevelPageManager.Instance.uiController.ShowSecondBar(tabName);
        }
        protected override void Start()
        {
            base.Start();
        }
		
        /// <summary>
        /// Starts the play phase: throw hints first, the trash can slides 5 units left, and every
        /// switch button, rotate button and dragged item is enabled.
        /// </summary>
        public void StartGame()
        {
            ShowDragIndicator(mainArmature, "throw");
            trashcan.transform.DOLocalMoveX(-5, 1,false).SetRelative();
            AudioManager.Instance.PlaySoundEffect("UI/tray_in");

            foreach(var btn in generator.allSwitchClick)
            {
                btn.touchEnable = true;
            }
            foreach (var btn in generator.allRotateClick)
            {
                btn.touchEnable = true;
            }

            foreach(var drag in generator.allDrager)
            {
                drag.DragEnable = true;
            }
        }


        public void OnChangeBed(GameObject go)
        {
            ChangeSlotDisplay("bed_1", go);
        }
        public void OnBedConfirmed()
        {
			LevelPageManager.Instance.PlayQuanpingsmallParticleAt (mainArmature.GetSlot ("bed_1").currentDisplay.transform);
            OnDecorationConfirmed();
        }
        public void OnChangeBolster(GameObject go)
        {
            ChangeSlotDisplay("bolster_1", go);
        }
        public void OnBolsterConfirmed()
        {
			LevelPageManager.Instance.PlayQuanpingsmallParticleAt (mainArmature.GetSlot ("bolster_1").currentDisplay.transform);
            OnDecorationConfirmed();
        }
        /// <summary>
        /// startIndex 1 makes the first icon pick child 1 of closet_1; closet_1close is hidden 0.3
        /// s later, after the new display has begun flying in.
        /// </summary>
        public void OnChangeCloset(GameObject go)
        {
            ChangeSlotDisplay("closet_1", go, 1);
            StartCoroutine(DelayCallBack(0.3f, () =>
            {
                mainArmature.ChangeSlotDisplayIndex("closet_1close", -1);
            }));
        }
        public void OnClosetConfirmed()
        {
			LevelPageManager.Instance.PlayQuanpingsmallParticleAt (mainArmature.GetSlot ("closet_1").currentDisplay.transform);
            OnDecorationConfirmed();
        }
        public void OnChangeDresser(GameObject go)
        {
            ChangeSlotDisplay("dresser_1", go);
        }
        public void OnDresserConfirmed()
        {
			LevelPageManager.Instance.PlayQuanpingsmallParticleAt (mainArmature.GetSlot ("dresser_1").currentDisplay.transform);
            OnDecorationConfirmed();
        }
        public void OnChangeLand(GameObject go)
        {
            ChangeSlotDisplay("land_1", go);
        }
        public void OnLandConfirmed()
        {
			LevelPageManager.Instance.PlayQuanpingsmallParticleAt (mainArmature.GetSlot ("land_1").currentDisplay.transform);
            OnDecorationConfirmed();
        }
        public void OnChangeLight(GameObject go)
        {
            ChangeSlotDisplay("light_rotate_1", go);
        }
        public void OnLightConfirmed()
        {
			LevelPageManager.Instance.PlayQuanpingsmallParticleAt (mainArmature.GetSlot ("light_rotate_1").currentDisplay.transform);
            OnDecorationConfirmed();
        }
        public void OnChangeNightTable(GameObject go)
        {
            ChangeSlotDisplay("nighttable_1", go);
        }
        public void OnNightTableConfirmed()
        {
			LevelPageManager.Instance.PlayQuanpingsmallParticleAt (mainArmature.GetSlot ("nighttable_1").currentDisplay.transform);
            OnDecorationConfirmed();
        }
        public void OnChangeRug(GameObject go)
        {
            ChangeSlotDisplay("rug_1", go);
        }
        public void OnRugConfirmed()
        {
			LevelPageManager.Instance.PlayQuanpingsmallParticleAt (mainArmature.GetSlot ("rug_1").currentDisplay.transform);
            OnDecorationConfirmed();
        }
        public void OnChangeTableLamp(GameObject go)
        {
            ChangeSlotDisplay("tablelamp_rotate_1", go);
        }
        public void OnTableLampConfirmed()
        {
			LevelPageManager.Instance.PlayQuanpingsmallParticleAt (mainArmature.GetSlot ("tablelamp_rotate_1").currentDisplay.transform);
            OnDecorationConfirmed();
        }
        public void OnChangeWall(GameObject go)
        {
            ChangeSlotDisplay("wall_1", go);
        }
        public void OnWallConfirmed()
        {
			LevelPageManager.Instance.PlayQuanpingsmallParticleAt (mainArmature.GetSlot ("wall_1").currentDisplay.transform);
            OnDecorationConfirmed();
        }
        public void OnChangeWindow(GameObject go)
        {
            ChangeSlotDisplay("window_1", go);
        }
        public void OnWindowConfirmed()
        {
			LevelPageManager.Instance.PlayQuanpingsmallParticleAt (mainArmature.GetSlot ("window_1").currentDisplay.transform);
            OnDecorationConfirmed();
        }

        #endregion
        #region Data&Logic



        /// <summary>
        /// Picks the slot child at the icon's sibling index plus startIndex; e.g. sibling 2 with
        /// startIndex 1 picks child 3. The index must be a valid child of the slot.
        /// </summary>
        void ChangeSlotDisplay(string slotName, GameObject go, int startIndex=0)
        {
            int index = go.transform.GetSiblingIndex() + startIndex;
            Slot displaySlot = mainArmature.GetSlot(slotName);
            Transform target = displaySlot.transform.GetChild(index);

            // A 30%-scale clone appears at the pointer, 0.001 in front of the target on z so it
            // draws on top, and moves to the target's local position over 0.5 s.
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            worldPos.z = target.position.z - 0.001f;
            var newDisplay = Instantiate(target, worldPos, target.rotation, target.parent);
            newDisplay.localScale = target.localScale * 0.3f;
            newDisplay.gameObject.SetActive(true);
            var afterpos = target.localPosition;
            afterpos.z -= 0.001f;
            newDisplay.DOScale(target.localScale, 0.5f);
            newDisplay.DOLocalMove(afterpos, 0.5f).OnComplete(() =>
            {
                // Only when the clone arrives does the slot switch to the chosen display; the
                // clone then fades out over 0.5 s and is destroyed.
                displaySlot.color = Color.white;
                displaySlot.displayIndex = index;
				LevelPageManager.Instance.PlayQuanpingsmallParticleAt (target);
                newDisplay.GetComponent<SpriteRenderer>().DOFade(0, 0.5f).OnComplete(() =>
                {
                    Destroy(newDisplay.gameObject);
                });
            });
			LevelPageManager.Instance.PlayRandomSound();
        }

        /// <summary>
        /// Counts decoration confirmations; because the test is ==, the next-step button is offered
        /// only on exactly the third one.
        /// </summary>
        int decoConfirmedCount;
        void OnDecorationConfirmed()
        {
            if(++decoConfirmedCount == 3)
            {
                LevelPageManager.Instance.uiController.ShowNextStepBtn(() =>
                {
                    StartCoroutine(StartFinishStory());
                });
            }
        }

        /// <summary>
        /// Advances the hints. Nothing changes until all throws are done; after that, placement
        /// hints show until placing is done, and then rotate hints show until rotating is done.
        /// </summary>
        void OnClearUpDone()
        {
			LevelPageManager.Instance.PlayRandomSoundImmediately ();
            if (allThrowDone)
            {
                if (allClearDone)
                {
                    if (!allRotateDone)
                    {
                        ShowRotateIndicator();
                    }
                }
                else
                {
                    ShowDragIndicator(mainArmature, "drag");
                }
            }

            if (allClearDone && allThrowDone && allRotateDone)
            {

                // An interstitial ad is shown unless ads were removed by in-app purchase.
                if (!PluginManager.Instance.IsAdRemovedByIAP)
                {
					AdsManager.Instance.ShowInterstitialWithLoading ();
                }

                // Half a second later, the tool chain starts with HairdryerTool.
                StartCoroutine(DelayCallBack(.5f, () =>
                {
					LevelPageManager.Instance.uiController.ShowToolWithHand ("HairdryerTool");
					AudioManager.Instance.PlaySoundEffect ("Vo/13", 1f, 1f);
                }));
            }
        }

        /// <summary>
        /// Base-class hook, ending the level with the finish story.
        /// </summary>
        protected override void OnAllToolsDone()
        {
            StartCoroutine(StartFinishStory());
        }

        protected override void OnGameDone ()
        {
			base.OnGameDone ();
		}
		#endregion
		
		/// <summary>
		/// Each call subscribes another OnStoryEnd handler. When the story ends, the handler runs
		/// callBack, then moves the main skeleton animation under the finish story at 1.01 scale
		/// and z 0, and freezes it (timeScale 0) on the first finish-story animation.
		/// </summary>
		public void ShowStory(Action callBack)
		{
            startStory.StartStory();
            startStory.OnStoryEnd += () =>
            {
                callBack();
                startStory.mainSkAnimation.transform.SetParent(finishStory.transform);
                startStory.mainSkAnimation.transform.localScale = Vector3.one * 1.01f;
                startStory.mainSkAnimation.transform.DOLocalMoveZ(0, 0);
                startStory.mainSkAnimation.state.SetAnimation(0, finishStory.SoundDatas[0].animation, false);
                startStory.mainSkAnimation.timeScale = 0;
                finishStory._skAnimations.Add(startStory.mainSkAnimation);
            };
        }

		/// <summary>
		/// Blocks input for the 2 s sequence: after 0.5 s it hides both bars and plays the first
		/// finish sound, and 1.5 s later it calls OnGameDone and removes the block.
		/// </summary>
		IEnumerator StartFinishStory()
		{
			BlockLayer.Show ("BlockLayer2");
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
