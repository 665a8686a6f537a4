/*
 * Controls the level page. It publishes itself as the static Instance, finds the level's UI and
 * game-view controllers in Awake, and starts play once loading is removed. StartGame blocks input,
 * activates the game view and subscribes to its preload event before starting the preload, so even
 * an immediate completion reaches the handler. The handler unblocks input and plays the story;
 * when the story ends, the UI is shown and the game starts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using GameUtils;
using DG.Tweening;

namespace Level3
{
	public class LevelPageManager : GamePageManager
	{
		public static LevelPageManager Instance;

		[Space]
		public GameUIController uiController;
		public GameViewController gameViewController;

		protected override void Awake ()
		{
			base.Awake ();
			Instance = this;
			uiController = baseGameUIController.GetComponent<GameUIController> ();
			gameViewController = baseGameViewController.GetComponent<GameViewController> ();
		}

		protected override void Init ()
		{
			
		}

		protected override int GetLevelIndex ()
		{
			string nameSpace = MethodBase.GetCurrentMethod ().DeclaringType.Namespace;
			// Reads the last character of this class's namespace as the level number, so "Level3"
			// gives 3.
			return int.Parse (nameSpace.Substring (nameSpace.Length - 1, 1));
		}

		protected override void PreLoadComplete ()
		{
			base.PreLoadComplete ();
		}

		protected override void OnLoadingRemoved ()
		{
			base.OnLoadingRemoved ();

			StartGame ();
		}

		public void StartGame ()
		{
			//lock ui
			BlockLayer.Show ("BlockLayer2");

			//active game view
			gameViewController.gameObject.SetActive (true);

			//after all preload complete
			gameViewController.OnPreloaded += ()=> { 

				//unlock ui
				BlockLayer.Remove (0); 

				//start story
				gameViewController.ShowStory (()=>{
					uiController.StartCoroutine (uiController.ShowUI (0.5f));
					gameViewController.StartGame ();
				});
			};

			//start preload
			gameViewController.StartPreLoad ();
		}

		protected override void OnUnlockContents ()
		{
            uiController.UnlockToolsAndDecoras();
		}
	}
}
