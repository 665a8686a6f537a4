/*
 * Extends the base tool unlocking with a per-tool Unlock call. Its other members only forward to
 * the base class.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

namespace Level1{
    public class GameUIController : BaseGameUIController
    {
        protected override void Awake()
        {
            base.Awake();
        }

        public override IEnumerator ShowUI(float delay = 0)
        {
            yield return base.ShowUI(delay);
        }

        public override void UnlockToolsAndDecoras()
        {
            base.UnlockToolsAndDecoras();

            foreach(var tool in tools)
            {
                var ct = tool.GetComponent<CollisionTriggerTool>();
                // Tools without a CollisionTriggerTool are skipped.
                if (ct)
                    ct.Unlock();
            }
        }
    }

}
