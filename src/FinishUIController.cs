/*
 * Adds no behaviour of its own; FinishPageManager finds it on the object named Canvas.
 */
using UnityEngine;
using DG.Tweening;


public class FinishUIController : BaseGameUIController
{
    protected override void Awake()
    {
        base.Awake();
    }
}
