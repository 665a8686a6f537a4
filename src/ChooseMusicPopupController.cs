/*
 * Lets the player pick a piano tune from the buttons under musicParent. A tap stores the tune,
 * plays a particle burst and a sound, then closes the popup after a pause. The game view is told
 * the choice is done through a message built from this popup's name.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ChooseMusicPopupController : BasePopUp
{
	[Space]
	public ParticleSystem doneParticle;
	public RectTransform musicParent;
	public GameObject btnNext;

	public PianoMusics.Music music = PianoMusics.Music.None;

	void Awake()
	{
		var touches = musicParent.GetComponentsInChildren<UITouchScale>();
		for (int i = 0; i < touches.Length; i++)
		{
			var touch = touches [i];
			// Each lambda captures its own touch local, so every button reports itself.
			touch.onTouchClick.AddListener (() => {
				OnMusicClick (touch);
			});
		}
	}

	protected override IEnumerator Start()
	{
		checkViewLoaded = GamePageManager.gamePageInstance.baseGameViewController;

		return base.Start();
	}

	protected override void OnUnlockContents()
	{
	}
	public void ShowNextBtn()
	{
		 
		btnNext.SetActive(true);
	}
	void OnMusicClick(UITouchScale touch)
	{
		// Child order under musicParent must match the PianoMusics.Music order, because the
		// sibling index is cast straight to the enum; the third child gives value 2.
		int index = touch.transform.GetSiblingIndex ();
		music = (PianoMusics.Music)index;

		doneParticle.transform.position =  touch.transform.position;

		StartCoroutine(Complete());
	}

	IEnumerator Complete()
	{
		BlockLayer.Show("BlockLayer2");
		if (doneParticle)
		{
			doneParticle.Play();
		}
		AudioManager.Instance.PlaySoundEffect("UI/shiny");
		yield return new WaitForSeconds(1.5f);

		// The GameObject name must contain "Popup": "ChooseMusicPopup" yields "ChooseMusic" and so
		// the message "OnChooseMusicDone".
		string gameName = name.Substring(0, name.IndexOf("Popup"));

		BlockLayer.Remove();

		// Queued on onCloseEvent before Close, so the message carrying this popup is sent when
		// that event fires.
		onCloseEvent.AddListener(() => 
			{
				GamePageManager.gamePageInstance.baseGameViewController.SendMessage("On" + gameName + "Done", this);
			});

		Close();
	}

	protected override void OnStart()
	{
		base.OnStart ();
	}

	protected override void OnShow()
	{
		base.OnShow();
	}

	protected override void OnClose()
	{
		base.OnClose ();
		BlockLayer.Remove ();
	}
}
