/*
 * Base for popups: Show loads a prefab under the canvas, and Start grows it into place while the
 * block layer stops input. Close shrinks and destroys it, firing onCloseEvent just before
 * destruction.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class BasePopUp : MonoBehaviour
{
    public UnityEvent onCloseEvent = new UnityEvent();

    protected BaseView checkViewLoaded;

    Transform m_StartPos;
    bool m_Closing;

    /// <summary>
    /// Opens the popup prefab under the canvas, growing from startPos (or the centre) to the centre.
    /// </summary>
    public static T Show<T>(string prefabName, Transform startPos = null)
    {
        var prefab = Resources.Load<Transform>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("no popup named: " + prefabName);
            return default(T);
        }
        var popup = Instantiate(prefab);
        popup.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        popup.localScale = Vector3.one;
        popup.localPosition = Vector3.zero;
        // The prefab root must carry a BasePopUp, since the start position is stored on it.
        popup.GetComponent<BasePopUp>().m_StartPos = startPos;
        return popup.GetComponent<T>();
    }

    protected virtual IEnumerator Start()
    {
        Messenger.AddListener("event_unlock_content", OnUnlockContents);
        // When a view to wait for is set, the popup does not appear until that view has preloaded.
        while (checkViewLoaded != null && !checkViewLoaded.preLoaded)
        {
            yield return null;
        }
        OnStart();
        BlockLayer.Show("BlockLayer2");
        if (m_StartPos)
            transform.position = m_StartPos.position;
        // The popup starts at startPos at zero scale, then moves to the canvas centre while
        // growing over 0.4 seconds.
        transform.localScale = Vector3.zero;
        transform.DOLocalMove(Vector3.zero, 0.4f);
        transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            BlockLayer.Remove(0f);
            OnShow();
        });
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnShow()
    {
    }

    protected virtual void OnClose()
    {
    }

    protected virtual void OnUnlockContents()
    {
    }

    /// <summary>
    /// The guard makes repeated Close calls do nothing, so the close event fires once.
    /// </summary>
    public void Close()
    {
        if (m_Closing)
            return;
        m_Closing = true;
        OnClose();
        BlockLayer.Show("BlockLayer2");
        // Completing the open tween here runs its callback, whose Remove balances the open's Show,
        // so the block count returns to zero after the close.
        transform.DOKill(true);
        transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            BlockLayer.Remove(0f);
            onCloseEvent.Invoke();
            Destroy(gameObject);
        });
    }

    protected virtual void OnDestroy()
    {
        Messenger.RemoveListener("event_unlock_content", OnUnlockContents);
    }
}
