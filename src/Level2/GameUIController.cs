/*
 * Level 2's UI controller extends base tool unlocking to each tool that has a
 * CollisionTriggerTool, and slides the bath panel in and out.
 */
using UnityEngine;

using DG.Tweening;

namespace Level2
{
    public class GameUIController : BaseGameUIController
    {
        public RectTransform bathUI;


        protected override void Awake()
        {
            base.Awake();

        }

        public override void UnlockToolsAndDecoras()
        {
            base.UnlockToolsAndDecoras();

            // Tools without a CollisionTriggerTool are skipped, and only the base unlock applies
            // to them.
            foreach (var tool in tools)
            {
                CollisionTriggerTool triggerTool = tool.GetComponent<CollisionTriggerTool>();
                if (triggerTool)
                {
                    triggerTool.Unlock();
                }
            }

        }

        public void ShowBathUI()
        {
            // Shown sits at anchored y 0 and hidden at y -480, each reached by a 0.7 second tween.
            bathUI.DOAnchorPosY(0f, 0.7f);
        }

        public void HideBathUI()
        {
            bathUI.DOAnchorPosY(-480f, 0.7f);
        }
    }
}
