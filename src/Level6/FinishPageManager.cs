/*
 * Manages the Level6 finishing page. After the scene lock it plays the closing story and shows the
 * UI. When the game reports completion, it saves progress and loads the map.
 * FinishGameViewController.OnGameDone calls SetLevelComplete through the static Instance, which
 * Awake sets.
 */
using System.Collections;
using UnityEngine;

namespace Level6
{
    public class FinishPageManager : GamePageManager
    {
        public static FinishPageManager Instance;


        [Space]
        public FinishUIController uiController;
        public FinishGameViewController gameViewController;

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
            // GameObject.Find only finds active objects with these exact names; if either is
            // missing, GetComponent is called on null and Awake throws.
            uiController = GameObject.Find("Canvas").GetComponent<FinishUIController>();
            gameViewController = GameObject.Find("GameView").GetComponent<FinishGameViewController>();
        }

        protected override void Init()
        {

        }

        protected override int GetLevelIndex()
        {
            string ns = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Namespace;
            // "Level6" ends in 6, so the index is 6.
            return int.Parse(ns.Substring(ns.Length - 1, 1));
        }

        protected override void OnLoadingRemoved()
        {
            base.OnLoadingRemoved();
            var level = "Level" + currentLevelIndex;
            // Unlike Level5 there is no Level1 shortcut: the scene lock is always shown first.
            ShowSceneLock(level, () =>
            {
                StartFinish();
            });
        }

        public void StartFinish()
        {
            BlockLayer.Show("BlockLayer2");
            gameViewController.gameObject.SetActive(true);
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove(0f);
                gameViewController.ShowStory(() =>
                {

                    uiController.StartCoroutine(uiController.ShowUI(2f));
                });
            };
            gameViewController.StartPreLoad();
        }

        /// <summary>
        /// Empty overrides replace the base unlocking hooks with no action.
        /// </summary>
        protected override void OnUnlockContents()
        {
        }

        protected override void OnUnlockLevels()
        {
        }

        public override void SetLevelComplete()
        {
            StartCoroutine(ShowLevelComplete());
        }


        /// <summary>
        /// Input stays blocked for the one second between saving the completion count and loading
        /// MapPage, whose manager reads that count for the rating prompt.
        /// </summary>
        IEnumerator ShowLevelComplete()
        {
            BlockLayer.Show("BlockLayer2");
            UnlockManager.instance.SaveLvCompleteCount();
            yield return new WaitForSeconds(1f);
            BlockLayer.Remove(0f);
            Loading.Create("MapPage", 0f);
        }
    }
}
