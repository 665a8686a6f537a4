/*
 * Runs the Level5 page. After loading is removed it may show the scene lock, then activates and
 * preloads the game view and reveals the UI once preloading finishes. Unlike Level4, the ShowStory
 * callback only shows the UI and starts no game.
 */
using UnityEngine;

namespace Level5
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
            Instance = this;
            uiController = baseGameUIController.GetComponent<GameUIController>();
            gameViewController = baseGameViewController.GetComponent<GameViewController>();
        }

        protected override void Init()
        {

        }

        protected override int GetLevelIndex()
        {
            string ns = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Namespace;
            // Parses the namespace's last character, so "Level5" yields 5.
            return int.Parse(ns.Substring(ns.Length - 1, 1));
        }

        protected override void OnLoadingRemoved()
        {
            base.OnLoadingRemoved();
            var level = "Level" + currentLevelIndex;
            // Index 1 skips ShowSceneLock and starts at once; any other index, such as 5 giving
            // "Level5", starts only from the lock's callback.
            if (level == "Level1")
            {
                StartGame();
                return;
            }
            ShowSceneLock(level, () =>
            {
                StartGame();
            });
        }

        public void StartGame()
        {
            BlockLayer.Show("BlockLayer2");
            gameViewController.gameObject.SetActive(true);
            // Attached before StartPreLoad so the preload completion reaches it.
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove(0f);
                gameViewController.ShowStory(() =>
                {

                    uiController.StartCoroutine(uiController.ShowUI(0.5f));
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
