/*
 * Show binds the skip button and starts the reveal coroutine. End sets a flag that both stops
 * further reveals and blocks a second result.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pops the summary items in one by one; ends with exactly one of OnFinished or OnSkiped.
/// </summary>
public class SummaryDisplayUI : MonoBehaviour
{
    public event Action OnFinished;
    public event Action OnSkiped;

    public RectTransform[] items;
    public Button btnSkip;
    public float itemTime = 1f;

    bool m_Ended;

    public void Show()
    {
        m_Ended = false;
        // Old listeners are removed so that repeated Show calls do not stack skip handlers.
        btnSkip.onClick.RemoveAllListeners();
        btnSkip.onClick.AddListener(() => End(OnSkiped));
        StartCoroutine(ShowItems());
    }

    IEnumerator ShowItems()
    {
        foreach (var item in items)
        {
            // The flag is checked before each item, so a skip stops the reveal within one
            // itemTime.
            if (m_Ended)
                yield break;
            item.localScale = Vector3.zero;
            item.gameObject.SetActive(true);
            item.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
            yield return new WaitForSeconds(itemTime);
        }
        // After the last item there is one more wait. For example, 3 items with itemTime 1 reach
        // OnFinished at 4 s.
        yield return new WaitForSeconds(itemTime);
        End(OnFinished);
    }

    void End(Action result)
    {
        // After a skip, the coroutine's later End(OnFinished) does nothing.
        if (m_Ended)
            return;
        m_Ended = true;
        if (result != null)
            result();
    }
}
