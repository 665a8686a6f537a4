/*
 * Level-2 page manager that exposes itself as a static Instance and resolves the level-specific UI
 * and view controllers. Once the loading screen is gone it preloads the view behind a block layer.
 * It then plays the story, and only afterwards shows the UI and starts the game.
 */
using UnityEngine;

namespace Level2
{
    public class LevelPageManager : GamePageManager
    {
        public static LevelPageManager Instance;
        [Space]
        public GameUIController uiController;
        public GameViewController gameViewController;

        protected override void Awake()
        {
            base.Awake();

            // Set after base.Awake, so Instance is only usable once the base setup has run.
            Instance = this;


            // The base controllers are re-fetched as their Level2 subclasses for level-specific
            // calls.
            uiController = baseGameUIController.GetComponent<GameUIController>();
            gameViewController = baseGameViewController.GetComponent<GameViewController>();
        }

        protected override void Init()
        {
        }

        protected override int GetLevelIndex()
        {
            var className = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Namespace; //namespace = "Level2"
            // Only the last character is read, so just single-digit levels parse: "Level2" gives
            // 2, but "Level12" would also give 2.
            return int.Parse(className.Substring(className.Length - 1, 1)); //get number in both namespace string end.
        }

        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }


        protected override void OnLoadingRemoved()
        {
            base.OnLoadingRemoved();

            StartGame();
        }

        public void StartGame()
        {
            BlockLayer.Show("BlockLayer2");

            gameViewController.gameObject.SetActive(true);

            // Subscribed before StartPreLoad, so the completion event cannot be missed.
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove();

                gameViewController.ShowStory(() =>
                {
                    // The UI appears 0.5s after the story ends, while the game starts immediately.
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
