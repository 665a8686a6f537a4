/*
 * Base for a game page. Awake records the level index from GetLevelIndex and then publishes the
 * page as gamePageInstance. Start listens for "event_unlock_content", runs Init, caches the
 * sprites named by the second-icon configs, marks preloading done, and then waits for the Loading
 * object, if there is one, to hand over. ShowSceneLock either runs a callback at once when the
 * content is bought or holds it until the unlock event arrives. SetLevelComplete saves the level
 * and returns to the map scene.
 */
using System;
using System.Collections;
using GameUtils;
using UnityEngine;

public class GamePageManager : BasePageManager
{
    public static GamePageManager gamePageInstance;

    public BaseGameUIController baseGameUIController;
    public BaseGameViewController baseGameViewController;
    public int currentLevelIndex;
    public DyCreateSecondIconConfig[] dyCreateSecondIconConfig;

    static readonly string[] praiseSounds = { "Vo/good", "Vo/great", "Vo/wonderful" };

    /// <summary>
    /// Callback held by ShowSceneLock until the content is bought. It is cleared when used, so it
    /// runs at most once per ShowSceneLock call.
    /// </summary>
    Action m_OnSceneUnlocked;

    protected override void Awake()
    {
        currentLevelIndex = GetLevelIndex();
        // Set last: BaseGameUIController starts using this page, its references and index, once it appears.
        gamePageInstance = this;
    }

    void Start()
    {
        // Paired with the removal in OnDestroy, so a destroyed page is taken off the Messenger.
        Messenger.AddListener("event_unlock_content", OnUnlockContentEvent);
        Init();
        if (dyCreateSecondIconConfig != null)
        {
            foreach (var config in dyCreateSecondIconConfig)
            {
                if (config == null)
                    continue;
                // A path listed in several configs is loaded again each time and overwrites the
                // same cache entry. A path with no sprite in Resources caches null.
                foreach (var path in config.sprites)
                    cachedSprite[path] = Resources.Load<Sprite>(path);
            }
        }
        preLoaded = true;
        PreLoadComplete();
        // When a Loading object brought this scene in, OnLoadingRemoved runs only after that
        // object has held its input block for its stay time; otherwise it runs at once.
        if (Loading.current)
            Loading.current.Remove(OnLoadingRemoved);
        else
            OnLoadingRemoved();
    }

    protected override void OnDestroy()
    {
        Messenger.RemoveListener("event_unlock_content", OnUnlockContentEvent);
    }

    /// <summary>
    /// Subclasses override this to give their level's index; the default is 0.
    /// </summary>
    protected virtual int GetLevelIndex()
    {
        return 0;
    }

    protected void ShowSceneLock(string levelName, Action onUnlocked)
    {
        // If the content is already bought, the callback runs immediately, no popup opens, and any
        // earlier held callback is left as it was.
        if (UnlockManager.instance.IsContentBought())
        {
            onUnlocked();
            return;
        }
        // A second call before the purchase replaces the earlier callback.
        m_OnSceneUnlocked = onUnlocked;
        BasePopUp.Show<IapPopUp>("IapPopUp");
    }

    void OnUnlockContentEvent()
    {
        // The broadcast is ignored unless the purchase is now recorded.
        if (!UnlockManager.instance.IsContentBought())
            return;
        OnUnlockContents();
        OnUnlockLevels();
        // The held callback is copied and cleared before the call, so a callback that calls
        // ShowSceneLock again keeps its new callback.
        var onUnlocked = m_OnSceneUnlocked;
        m_OnSceneUnlocked = null;
        if (onUnlocked != null)
            onUnlocked();
    }

    protected virtual void OnUnlockContents()
    {
    }

    protected virtual void OnUnlockLevels()
    {
    }

    public virtual void SetLevelComplete()
    {
        StartCoroutine(ShowLevelComplete());
    }

    IEnumerator ShowLevelComplete()
    {
        // Input stays blocked during the one-second wait; progress is saved before that wait.
        BlockLayer.Show("BlockLayer2");
        UnlockManager.instance.SetLevelDone(currentLevelIndex);
        UnlockManager.instance.SaveLvCompleteCount();
        yield return new WaitForSeconds(1f);
        BlockLayer.Remove(0f);
        // A stay time of 0 lets the map page drop the block as soon as it calls Remove.
        Loading.Create("MapPage", 0f);
    }

    public void PlayQuanpingsmallParticleAt(Component target)
    {
        PlayQuanpingsmallParticleAt(target.transform.position, true);
    }

    public void PlayQuanpingsmallParticleAt(Vector3 pos, bool sound)
    {
        var prefab = Resources.Load<ParticleSystem>("QuanpingsmallParticle");
        // When Resources has no such prefab, an empty ParticleSystem is created, so positioning,
        // playing and destroying still work.
        var particle = prefab ? Instantiate(prefab) : new GameObject("QuanpingsmallParticle").AddComponent<ParticleSystem>();
        particle.transform.position = pos;
        particle.Play();
        // The instance is destroyed after one second, whatever its own duration.
        StartCoroutine(Util.DelayCall(1f, () => Destroy(particle.gameObject)));
        if (sound)
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
    }

    public void PlayRandomSound()
    {
        AudioManager.Instance.PlaySoundEffect(RandomPraise(), 1f, 0.5f);
    }

    public void PlayRandomSoundImmediately()
    {
        AudioManager.Instance.PlaySoundEffect(RandomPraise());
    }

    string RandomPraise()
    {
        // The int overload of Range excludes its upper bound, so the index is 0, 1 or 2.
        return praiseSounds[UnityEngine.Random.Range(0, praiseSounds.Length)];
    }
}
