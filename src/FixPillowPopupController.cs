/*
 * Runs a two-stage pillow repair: the needle is dragged onto each tear collider, then the diamond
 * onto its target. Each needle hit records its slot, turns and narrows the "bad" slot's display,
 * and sends the needle back. When no target colliders remain, the recorded slots fade and the
 * needle gives way to the diamond. The diamond hit plays a star effect, then Complete closes the
 * popup.
 */
using Bone2D;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FixPillowPopupController : BasePopUp
{
    public Armature mainArmature;

    public RectTransform handTip;
    public RectTransform clickTip;

    public CollisionTriggerTool needleTool;
    public CollisionTriggerTool diamondTool;

    /// <summary>
    /// Slots the needle has hit, in hit order. They fade out one after another once the last stitch
    /// is done.
    /// </summary>
    List<Bone2D.Slot> wireSlots = new List<Bone2D.Slot>();

    [Space]
    public ParticleSystem doneParticle;

    void Awake()
    {
        needleTool.onHoverCollisionsEvt.AddListener(()=> {
            OnNeedleHover(needleTool);
        });
        diamondTool.onHoverCollisionsEvt.AddListener(() => {
            OnDiamondHover(diamondTool);
        });

        needleTool.transform.localScale = Vector3.zero;
        diamondTool.transform.localScale = Vector3.zero;
    }

    protected override IEnumerator Start()
    {
        base.checkViewLoaded = GamePageManager.gamePageInstance.baseGameViewController;

        return base.Start();
    }

    protected override void OnUnlockContents()
    {
        
    }

    protected override void OnStart()
    {
        base.OnStart();

    }

    public void OnNeedleHover(CollisionTriggerTool tool) {
        Transform curTarget = tool.currentCollider.transform;
        var currentTargetSlot = curTarget.GetComponentInParent<Bone2D.Slot>();

        wireSlots.Add(currentTargetSlot);

        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, ()=> {
            var badSlot = mainArmature.GetSlot("bad");
            var parentBone = badSlot.currentDisplay.transform;

            AudioManager.Instance.PlaySoundEffect("needle",1,0.5f);
            AudioManager.Instance.PlaySoundEffect("needle",1,1f);

            // Four yoyo loops swing the needle to -15 degrees and back twice before it becomes
            // draggable and returns to its start.
            tool.transform.DORotate(new Vector3(0,0, -15),0.3f).SetLoops(4, LoopType.Yoyo).OnComplete(()=> {
                tool.SetDragEnable(true);
                tool.drager.BackPosition();

                // A handler is added on each stitch and runs when the return tween ends. Only with
                // zero remaining colliders does stitching end. Fades are staggered by 0.2 s per
                // slot, so three slots finish at 0.2, 0.4 and 0.6 s.
                tool.drager.OnTweenOverActionOnce += (UGUIDrag obj) =>
                {
                    if (tool.targetColliderCount == 0)
                    {
                        for (int i = 0; i < wireSlots.Count; i++)
                        {
                            CommonToolLogicManager.DOFadeSlot(wireSlots[i], new Color(1, 1, 1, 0), 0.2f).SetDelay(i* 0.2f);
                        }

                        BlockLayer.Show("BlockLayer2");

                        needleTool.transform.DOScale(Vector3.zero, 0.3f);
                        // The diamond appears 0.5 s after the needle starts shrinking. Input stays
                        // blocked until it is fully shown.
                        diamondTool.transform.DOScale(Vector3.one, 0.3f).SetDelay(0.5f).OnComplete(()=> { 
                            BlockLayer.Remove(0f);
                        });
                    }
                };
            }).SetEase(Ease.InOutSine);

            CommonToolLogicManager.DOFadeSlot(currentTargetSlot, Color.white, 1f).SetDelay(0.5f);
            // Each stitch turns and narrows the tear by an equal share.
            parentBone.DORotate(new Vector3(0, 0, 24f / tool.totalColliderCount), 0.3f).SetRelative().SetDelay(0.5f);
            // With 4 colliders, each stitch adds 6 degrees and removes 0.0025 of X scale, reaching
            // 24 degrees and 0.01 after the last stitch.
            parentBone.DOScaleX(-0.01f / tool.totalColliderCount, 0.3f).SetRelative().SetDelay(0.5f);
            tool.RemoveCurrentCollider();
        });
    }

    public void OnDiamondHover(CollisionTriggerTool tool)
    {
        Transform curTarget = tool.currentCollider.transform;
        var currentTargetSlot = curTarget.GetComponentInParent<Bone2D.Slot>();

        var starImage = curTarget.Find("Star").GetComponent<Image>();
        var cacheScale = starImage.transform.localScale;

        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, ()=> {
            BlockLayer.Show("BlockLayer2");

            tool.gameObject.SetActive(false);
            currentTargetSlot.color = Color.white;

            starImage.transform.localScale = Vector3.zero;
            starImage.DOFade(1, 0.5f);
            starImage.transform.DOScale(cacheScale * 3, 1f).OnComplete(()=> {
                starImage.DOFade(0, 0.3f);
            });
            // The 2 s half-turn outlasts the 1.3 s grow-and-fade, so Complete starts after the
            // star has vanished.
            starImage.transform.DORotate(new Vector3(0,0,180), 2f).SetRelative().OnComplete(()=> {
                StartCoroutine(Complete());
            });
        });
    }

    protected override void OnShow()
    {
        base.OnShow();

        BlockLayer.Show("BlockLayer2");

        needleTool.transform.DOScale(Vector3.one, 0.5f).OnComplete(()=> {
            BlockLayer.Remove(0f);
        });
    }

    IEnumerator Complete()
    {
        if (doneParticle)
            doneParticle.Play();

        AudioManager.Instance.PlaySoundEffect("UI/shiny");

        yield return new WaitForSeconds(1.5f);

        // The message name comes from the object's name up to "Popup", e.g.
        // "FixPillowPopup(Clone)" gives "OnFixPillowDone". A name without "Popup" makes IndexOf
        // return -1, and Substring then throws.
        var gameName = this.name.Substring(0, this.name.IndexOf("Popup"));

        BlockLayer.Remove(0f);

        this.onCloseEvent.AddListener(()=> {
            GamePageManager.gamePageInstance.baseGameViewController.SendMessage("On" + gameName + "Done", this);
        });

        Close();
    }

    protected override void OnClose()
    {
        base.OnClose();
    }
}
