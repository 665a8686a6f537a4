/*
 * Runs a two-step repair minigame with two drag tools that start hidden. The wrench scales in
 * first, and each hovered target is screwed, shaken and faded out. The wrench's collider-removal
 * callback then swaps the wrench out and the string tool in. The string tool whitens each slot it
 * touches. Its collider-removal callback starts the finish sequence, which reports "On<name>Done"
 * to the game view like the music popup.
 */
using System;
using System.Collections;
using UnityEngine;
using Bone2D;
using DG.Tweening;

public class FixPianoPopupController : BasePopUp
{
	public Armature mainArmature;

	public RectTransform handTip;
	public RectTransform clickTip;

	public CollisionTriggerTool wrenchTool;
	public CollisionTriggerTool stringTool;

	[Space]
	public ParticleSystem doneParticle;
	void Awake()
	{
		wrenchTool.onHoverCollisionsEvt.AddListener (() => {
			OnWrenchHover(wrenchTool);
		});

		stringTool.onHoverCollisionsEvt.AddListener (() => {
			OnStringHover(stringTool);
		});

		// Both tools start at zero scale; OnShow reveals the wrench and the wrench flow later
		// reveals the string tool.
		wrenchTool.transform.localScale = Vector3.zero;
		stringTool.transform.localScale = Vector3.zero;

	}

	protected override IEnumerator Start()
	{
		checkViewLoaded = GamePageManager.gamePageInstance.baseGameViewController;

		return base.Start();
	}

	protected override void OnUnlockContents()
	{

	}

	protected override void OnStart()
	{
		base.OnStart ();
	}

	public void OnWrenchHover(CollisionTriggerTool tool)
	{
		Transform currentTarget = tool.currentCollider.transform;

		// The target and its slot are captured now, so the delayed callbacks below act on this
		// hover's collider even if the tool moves on.
		Slot currentTargetSlot = currentTarget.GetComponentInParent<Slot>();

		CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () => 
			{
				Slot slot = currentTarget.GetComponentInParent<Slot>();

				///晃晃
				Transform shakeTarget = slot.currentDisplay.transform;
				// Shakes 0.2s with 0.2 units of strength on x and y, repeated 3 times (about 0.6s)
				// while the tool works.
				shakeTarget.DOShakePosition(0.2f, new Vector3(0.2f, 0.2f, 0), 10, 90, false, true).SetLoops(3).OnComplete(() =>{});
				AudioManager.Instance.PlaySoundEffect("screw");
				AudioManager.Instance.PlaySoundEffect("screw", 1f, 0.5f);
				AudioManager.Instance.PlaySoundEffect("screw", 1f, 1f);

				//创建个tween
				//DO摇摆
				tool.transform.DORotate(new Vector3(0, 0, -15), 0.3f).SetLoops(4, LoopType.Yoyo).OnComplete(() =>
					{
						// The tool rocks to -15° and back twice (4 yoyo loops of 0.3s), then is
						// made draggable again and sent back.
						tool.SetDragEnable(true);
						tool.drager.BackPosition();
						// Runs once, after the return tween ends; the removal callback hides the
						// wrench and grows the string tool, with input blocked during the 0.5s
						// swap.
						tool.drager.OnTweenOverActionOnce += (obj)=>
						{
							tool.RemoveCurrentCollider(()=>
								{
									BlockLayer.Show("BlockLayer2");
									stringTool.transform.DOScale(Vector3.one, 0.5f);
									wrenchTool.transform.DOScale(Vector3.zero, 0.5f).OnComplete(()=>
											{
												BlockLayer.Remove();
											});
								}, true);
						};

						GamePageManager.gamePageInstance.PlayQuanpingsmallParticleAt(currentTarget);
					}).SetEase(Ease.InOutSine);
				
				///淡出
				CommonToolLogicManager.DOFadeSlot(currentTargetSlot, Color.clear, 1, Ease.OutQuad, null).SetDelay(0.5f);


				///轻微旋转24°
				shakeTarget.DORotate(new Vector3(0, 0, 24 / tool.totalColliderCount), 0.3f).SetRelative(true).SetDelay(0.5f);

				///像扇子渐变关合
				shakeTarget.DOScaleX(-0.01f / tool.totalColliderCount, 0.3f).SetRelative(true).SetDelay(0.5f);

			}, 0.2f);
	}

	public void OnStringHover(CollisionTriggerTool tool)
	{
		Transform currentTarget = tool.currentCollider.transform;
		Slot currentTargetSlot = currentTarget.GetComponentInParent<Slot>();

		CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () => 
			{
				tool.SetDragEnable(true);

				// Hidden at once; while targets remain, BackPosition with the TweenScale effect
				// over 0.5s is called to bring it back.
				tool.transform.localScale = Vector3.zero;

				currentTargetSlot.color = Color.white;

				GamePageManager.gamePageInstance.PlayQuanpingsmallParticleAt(currentTarget);

				tool.RemoveCurrentCollider(()=>
					{
						BlockLayer.Show("BlockLayer2");
						StartCoroutine(Complete());
					}, true);

				if (tool.targetColliderCount != 0)
				{
					tool.drager.BackPosition(UGUIDrag.DragBackEffect.TweenScale, 0.5f);
				}
			}, 0.2f);
	}
 

	protected override void OnShow()
	{
		base.OnShow();

		// Input stays blocked until the wrench has finished scaling in.
		BlockLayer.Show("BlockLayer2");
		wrenchTool.transform.DOScale(Vector3.one, 0.5f).OnComplete(()=>
			{
				BlockLayer.Remove();
			});
	}

	IEnumerator Complete()
	{
		if (doneParticle)
		{
			doneParticle.Play();
		}
		AudioManager.Instance.PlaySoundEffect("UI/shiny");
		yield return new WaitForSeconds(1.5f);

		// Same naming rule as the music popup: the name must contain "Popup".
		string gameName = name.Substring(0, name.IndexOf("Popup"));

		BlockLayer.Remove();

		onCloseEvent.AddListener(() => 
			{
				GamePageManager.gamePageInstance.baseGameViewController.SendMessage("On" + gameName + "Done", this);
			});

		Close();
	}

	protected override void OnClose()
	{
		base.OnClose ();
	}
}
