/*
 * Drives the Level4 page. Once loading is removed, it activates the game view and waits for its
 * preload. It then plays the opening story, reveals the UI and starts the game. Awake publishes
 * the static Instance and fetches the level-specific controllers from the base ones.
 */
using UnityEngine;

namespace Level4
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
            // GetComponent returns null if the Level4 component is absent on that object.
            uiController = baseGameUIController.GetComponent<GameUIController>();
            gameViewController = baseGameViewController.GetComponent<GameViewController>();
        }

        protected override void Init()
        {

        }

        protected override int GetLevelIndex()
        {
            string ns = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Namespace;
            // Takes the last character of this class's namespace: "Level4" gives 4, and a
            // namespace not ending in a digit makes int.Parse throw.
            return int.Parse(ns.Substring(ns.Length - 1, 1));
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
            // Subscribing before StartPreLoad keeps the handler in place whenever the preload
            // reports completion.
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove(0f);
                gameViewController.ShowStory(() =>
                {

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
