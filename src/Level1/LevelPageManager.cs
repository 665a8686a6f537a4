/*
 * Drives level 1's page flow. Awake publishes a static Instance and caches the level's concrete UI
 * and view controllers. After loading, level 1 starts directly and other levels go through a scene
 * lock first. StartGame blocks input, preloads the view, plays the story, then reveals the UI and
 * starts play.
 */
using System.Collections.Generic;
using System.Reflection;
using GameUtils;
using UnityEngine;

namespace Level1
{
    public class LevelPageManager : GamePageManager
    {
        public static LevelPageManager Instance;
        [Space]
        [HideInInspector]
        public GameUIController uiController;
        [HideInInspector]
        public GameViewController gameViewController;
        

        protected override void Awake()
        {
            base.Awake();
            
            Instance = this;
            // The base references are typed generically, so GetComponent fetches the Level1
            // subclasses that StartGame and OnUnlockContents use.
            uiController = baseGameUIController.GetComponent<GameUIController>();
            gameViewController = baseGameViewController.GetComponent<GameViewController>();
        }

        protected override void Init()
        {

        }

        protected override int GetLevelIndex()
        {
            // The index comes from this class's own namespace: for "Level1" the last character '1'
            // parses to 1. Only one character is read, so the index is a single digit.
            string name = MethodInfo.GetCurrentMethod().DeclaringType.Namespace;
            return int.Parse(name.Substring(name.Length - 1, 1));
        }

        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }

        protected override void OnLoadingRemoved()
        {
            base.OnLoadingRemoved();

            string level = "Level" + currentLevelIndex;
            if (level == "Level1")
            {
                StartGame();
            }
            else
            {
                ShowSceneLock(level, delegate ()
                {
                    StartGame();
                });
            }
        }

        public void StartGame()
        {
            BlockLayer.Show("BlockLayer2");

            gameViewController.gameObject.SetActive(true);

            // The handler is attached before StartPreLoad so a preload that completes during that
            // call is still caught. It lifts the block layer, and once the story callback fires it
            // shows the UI after 0.5 seconds and starts the game.
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove(0f);
                gameViewController.ShowStory(() => {
                    uiController.StartCoroutine(uiController.ShowUI(0.5f));
                    gameViewController.StartGame();
                });
            };

            gameViewController.StartPreLoad();
        }

        protected override void OnUnlockContents()
        {
            uiController.UnlockToolsAndDecoras();
        }




    }

}
