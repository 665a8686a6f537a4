/*
 * Runs a falling-note piano minigame. SetupMusic queues key indexes. After StartGame, Update
 * counts down musicInterval, and each expiry drops the next queued note from a pool as a child
 * above that key; the note then slides down over five seconds. Pressing a key plays its sound and
 * grades the note by how close it is to the key's first child, or counts a miss if no note is
 * there. Notes that finish falling also count as misses. CheckFinished fires OnGameOver once the
 * queue is empty and no notes remain spawned.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.Assertions;
using GameUtils;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Plugins;
using Bone2D;

public class PlayPianoGame : MonoBehaviour
{
	public enum PlayEffectState
	{
		Perfect,
		Good,
		Miss
	}

	public float musicInterval = 2f;
	/// <summary>
	/// The countdown starts at zero, so the first running Update drops a note at once and then
	/// resets the countdown to musicInterval.
	/// </summary>
	private float m_fInterval;

	public UnityEvent OnGameOver = new UnityEvent();

	public Transform dropMusicContainer;

	public Transform dropPrefab;

	public SpriteTouch[] keys;

	public Transform playStatePrefab;

	public Image playProgress;

	public ParticleSystem hitParticle;

	private int totalMusicCount;
	private int perfectMusicCount;

	/// <summary>
	/// This is the fraction of notes hit Perfect: 3 of 4 gives 0.75. With no music set up, the
	/// float division is 0/0 and yields NaN.
	/// </summary>
	public float Score {
		get { return (float)perfectMusicCount / totalMusicCount; }
	}
	/// <summary>
	/// Key indexes still to drop, taken from the front by GetCurrentMusicIndex.
	/// </summary>
	private List<int> nowMusicIndexes = new List<int>();
	private bool m_bIsStart;

	private bool m_bIsPause;

	private bool m_bIsFinish;

	private void Awake ()
	{
		if (playProgress) {
			playProgress.gameObject.SetActive (false);
		}
        // Each foreach iteration has its own key variable, so each listener reports its own key.
        keys = GetComponentsInChildren<SpriteTouch>();
        foreach (SpriteTouch key in keys)
        {
            key.onDown.AddListener(() => OnKeyDown(key));
            key.onUp.AddListener(() => OnKeyUp(key));
        }

	

        ObjectPool.CreatePool<Transform>(dropPrefab, 10);
        ObjectPool.CreatePool<Transform>(playStatePrefab, 10);
	}

	void Start ()
	{
	}

	public void SetupMusic (int[] music)
	{
		totalMusicCount = music.Length;
		nowMusicIndexes.Clear ();
		nowMusicIndexes.AddRange (music);
	}
	private void OnKeyDown (SpriteTouch key)
	{
		Slot slot = key.GetComponentInParent<Slot> ();
		// The key's slot gets displayIndex -1 while the key is held; OnKeyUp sets it back to 0.
		slot.displayIndex = -1;

		string soundName = "note/" + GameUtils.StringExtensions.LatterPart(key.name, "_");
		AudioManager.Instance.PlaySoundEffect(soundName);
		// Child 0 is the key's display sprite and dropped notes are parented after it, so a single
		// child means no note is on this key and the press is a miss.
		if (key.transform.childCount == 1) {
			PlayStateEffect (PlayEffectState.Miss);
		} else if (key.transform.childCount > 1) {
			Transform child1 = key.transform.GetChild (0);
			Transform child2 = key.transform.GetChild (1);
            
			Vector2 pos1 = child1.position;
			Vector2 pos2 = child2.position;
			// Grades by the world distance between the display sprite and the note at child 1:
			// below 0.3 is Perfect (only this adds to the score), below 0.6 is Good, otherwise
			// Miss. For example, 0.45 gives Good.
			float dis = Vector2.Distance (pos1, pos2);
            if (dis < 0.3f)
            {
                PlayStateEffect(PlayEffectState.Perfect);
                perfectMusicCount++;
			} else if (dis < 0.6f)
				PlayStateEffect (PlayEffectState.Good);	else
				PlayStateEffect (PlayEffectState.Miss);

            // The fall tween is killed before recycling so its OnComplete cannot also count a
            // miss; every graded note, even a Miss, is used up.
            child2.DOKill(false);
			ObjectPool.Recycle (child2);
			CheckFinished ();
		}

		if (hitParticle) {
			// Moves the particle to the pointer's world position and restarts it, so rapid presses
			// replay it from the beginning.
			hitParticle.transform.position = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			hitParticle.Stop ();
			hitParticle.Play ();
		}

		// refresh light
		Transform light = key.transform.GetChild (0).Find("light");
		 if (light) {

			SpriteRenderer lightRender = light.GetComponent<SpriteRenderer> ();
			// Killing earlier tweens on the renderer stops an older fade from overriding the new
			// random-hue flash, which fades out over 0.2 s after 0.1 s.
			DOTween.Kill (lightRender, false);
			Color c = Color.HSVToRGB (Random.Range (0, 1f), .5f, 1);
			lightRender.color = c;
			lightRender
				.DOFade (0, 0.2f)
				.SetDelay (0.1f)
				.OnComplete (() => lightRender.color = Color.clear);
			RefreshClickKeyDisplay (key.transform);
		}
	}

	private void OnKeyUp (SpriteTouch key)
	{
		Slot slot = key.GetComponentInParent<Slot> ();
		slot.displayIndex = 0;
	}

	private void PlayStateEffect (PlayEffectState state)
	{
		Transform effect = ObjectPool.Spawn<Transform> (playStatePrefab);
		// The popup starts at zero scale, grows with OutBack, waits 0.3 s, shrinks with InBack and
		// returns to the pool; it also rises 0.3 units after a 0.5 s delay.
		effect.localScale = Vector3.zero;
		effect.position = new Vector3(0,0.3f,0);
		effect.DOLocalMoveY (0.3f, 0.3f)
			.SetDelay (0.5f)
			.SetRelative ();

		DisplayGameObjects display = effect.GetComponent<DisplayGameObjects> ();
		// The enum order picks the popup: Perfect 0, Good 1, Miss 2.
		display.ChangeDisplayWithIndex ((int)state);

		effect.DOScale (Vector3.one, 0.2f).SetEase (Ease.OutBack)
			.OnComplete (() => {
				effect.DOScale (Vector3.zero, 0.2f)
					.SetEase (Ease.InBack)
					.OnComplete (() => ObjectPool.Recycle (effect))
					.SetDelay (0.3f);
			});
		switch (state) {
		case PlayEffectState.Perfect:
			break;
		case PlayEffectState.Good:
			break;
		case PlayEffectState.Miss:
			break;
		default:
			break;
		}
	}


	public void StartGame ()
	{
		m_bIsStart = true;
		m_bIsFinish = false;
		// Resets the perfect count but not the queue; notes come only from SetupMusic.
		perfectMusicCount = 0;
		if (playProgress) {
			playProgress.gameObject.SetActive (true);
			playProgress.fillAmount = 0;
		}
	}

	public void StopGame ()
	{
		m_bIsStart = false;
	}

	public void PauseGame ()
	{
		m_bIsPause = true;
	}

	public void ResumeGame ()
	{
		m_bIsPause = false;
	}
	private int GetCurrentMusicIndex ()
	{
		if (nowMusicIndexes.Count == 0) {
			return -1;
		}
		int index = nowMusicIndexes [0];
		nowMusicIndexes.RemoveAt (0);
		return index;
	}

	private void DropMusic ()
	{
		int index = GetCurrentMusicIndex ();

		if (index == -1) {
			// Stops further drops; OnGameOver waits for CheckFinished once the falling notes are
			// gone.
			m_bIsFinish = true;
			Debug.Log ("Game Over");
			return;
		}

		// Progress includes this note: with 4 notes, the first drop leaves 3 queued, giving 0.25,
		// filled linearly over one interval.
		float rate = 1 - (float)nowMusicIndexes.Count / totalMusicCount;
		if (playProgress) {
			playProgress
				.DOFillAmount (rate, musicInterval)
				.SetEase (Ease.Linear);
		}
		Transform musicKey = keys [index].transform;
		// The note spawns as a child of the key at local (0, 9) and moves to local y -3 over 5 s;
		// if it is never pressed, it counts as a miss when it arrives.
		Transform music = ObjectPool.Spawn<Transform> (dropPrefab, musicKey, new Vector2(0,9));
		RefreshClickKeyDisplay (musicKey);
		music.DOLocalMoveY (-3, 5)
			.OnComplete (() => {
				PlayStateEffect (PlayEffectState.Miss);
				ObjectPool.Recycle (music);
				RefreshClickKeyDisplay (musicKey);
				CheckFinished ();
			})
			.SetEase (Ease.Linear);
	}

	private void RefreshAllClickKeyDisplay ()
	{
		foreach (var key in keys) {
			RefreshClickKeyDisplay (key.transform);
		}
	}

	private void RefreshClickKeyDisplay (Transform key)
	{
		// The display turns white while a note is on the key and clear otherwise.
		if (key.childCount == 1) {
			key.GetChild (0).GetComponent<SpriteRenderer> ().color = Color.clear;
		} else {
			key.GetChild (0).GetComponent<SpriteRenderer> ().color = Color.white;
		}
	}

	private void CheckFinished ()
	{
		// Both checks are needed: the queue empties when the last note drops, but that note may
		// still be falling.
		if (ObjectPool.CountSpawned<Transform> (dropPrefab) == 0 && nowMusicIndexes.Count == 0) {
			Debug.Log ("all finish!!!!");
			OnGameOver.Invoke ();
			if (playProgress) {
				playProgress.gameObject.SetActive (false);
			}
		}
	}
	// Update is called once per frame
	void Update ()
	{
		if (!m_bIsStart) {
			return;
		}
		if (m_bIsPause) {
			return;
		}
		if (m_bIsFinish) {
			return;
		}
		// Pausing stops only this countdown; tweens of notes already falling keep running.
		m_fInterval -= Time.deltaTime;
		if (m_fInterval < 0) {
			m_fInterval = musicInterval;
			DropMusic ();
		}
	}
}
