/*
 * Keeps BaseGameUIController's behaviour unchanged; Awake only forwards to the base.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameUtils;

namespace Level4
{
    public class GameUIController : BaseGameUIController
    {
        protected override void Awake()
        {
            base.Awake();
        }
    }
}
