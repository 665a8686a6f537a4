using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene change behind an input block. The next scene's page hands itself over with Remove once it
/// has preloaded; the block stays stayTime longer, then the page is told the loading is gone.
/// </summary>
public class Loading : MonoBehaviour
{
    public static Loading current;

    public event Action<Loading> OnLoadStart;

    string m_SceneName;
    float m_StayTime;

    public static Loading Create(string sceneName, float stayTime)
    {
        var loading = new GameObject("Loading").AddComponent<Loading>();
        DontDestroyOnLoad(loading.gameObject);
        loading.m_SceneName = sceneName;
        loading.m_StayTime = stayTime;
        current = loading;
        BlockLayer.Show("BlockLayer2");
        return loading;
    }

    void Start()
    {
        if (OnLoadStart != null)
            OnLoadStart(this);
        SceneManager.LoadScene(m_SceneName);
    }

    public void Remove(Action onRemoved)
    {
        StartCoroutine(RemoveAfterStay(onRemoved));
    }

    IEnumerator RemoveAfterStay(Action onRemoved)
    {
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(m_StayTime);
        BlockLayer.Remove(0f);
        current = null;
        Destroy(gameObject);
        onRemoved();
    }
}
