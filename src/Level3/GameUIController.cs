/*
 * Unlocks the base tools and decorations, then calls Unlock on each tool's CollisionTriggerTool,
 * skipping tools without one.
 */
using UnityEngine;

namespace Level3
{
    public class GameUIController : BaseGameUIController
    {

        protected override void Awake()
        {
            base.Awake();

        }

		public override void UnlockToolsAndDecoras()
		{
			base.UnlockToolsAndDecoras ();
			foreach (var tool in tools)
			{
				var ctt = tool.GetComponent<CollisionTriggerTool> ();
				if (ctt)
				{
					ctt.Unlock ();
				}
			}
		}
    }
}
