/*
 * Level5 UI controller that only forwards Awake to the base class.
 */
using UnityEngine;
using DG.Tweening;


namespace Level5
{
    public class GameUIController : BaseGameUIController
    {
        protected override void Awake()
        {
            base.Awake();
        }
    }
}
