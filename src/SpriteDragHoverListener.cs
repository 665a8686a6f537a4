/*
 * Works with a SpriteDrag on the same object. SpriteDrag asks TargetAt for the collider under its
 * trigger point and calls Pick, Hover and Drop, which this class turns into UnityEvents.
 * Indicators are paired by index with targets: on pick they are shown for enabled targets, and on
 * drop all of them are hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SpriteDragHoverListener : MonoBehaviour
{
    [Serializable]
    public class GameObjectEvent : UnityEvent<GameObject> { }

    [Serializable]
    public class GameObjectPairEvent : UnityEvent<GameObject, GameObject> { }

    [Serializable]
    public class CallBack
    {
        public GameObjectEvent OnPickEvent = new GameObjectEvent();
        public GameObjectEvent OnDropEvent = new GameObjectEvent();
        public GameObjectPairEvent OnDropInEvent = new GameObjectPairEvent();
        public GameObjectPairEvent OnHoverEnterEvent = new GameObjectPairEvent();
    }

    public CallBack callBack = new CallBack();
    public List<Collider2D> specifiedTargets = new List<Collider2D>();
    public SpriteDrag dragger;

    /// <summary>
    /// Parallel to specifiedTargets by index, and kept aligned only through AddSpecifiedTarget.
    /// Targets set in the inspector have no indicator entry.
    /// </summary>
    List<Transform> m_Indicators = new List<Transform>();
    Collider2D m_Hovered;

    void Awake()
    {
        dragger = GetComponent<SpriteDrag>();
    }

    public void AddSpecifiedTarget(Collider2D target, Transform indicator = null)
    {
        specifiedTargets.Add(target);
        // A null indicator is still stored so the indexes stay aligned.
        m_Indicators.Add(indicator);
    }

    public void HideTargetIndicator(GameObject target)
    {
        for (int i = 0; i < m_Indicators.Count; i++)
        {
            if (m_Indicators[i] && specifiedTargets[i] && specifiedTargets[i].gameObject == target)
                m_Indicators[i].gameObject.SetActive(false);
        }
    }

    internal Collider2D TargetAt(Vector3 position, int mask)
    {
        // Returns the first match in overlap order, or null when no specified target is under the
        // point.
        return Array.Find(Physics2D.OverlapPointAll(position, mask), c => specifiedTargets.Contains(c));
    }

    internal void Pick()
    {
        // Reset so the first hover after a pick fires the enter event, even over the same target.
        m_Hovered = null;
        for (int i = 0; i < m_Indicators.Count; i++)
        {
            if (m_Indicators[i] && specifiedTargets[i] && specifiedTargets[i].enabled)
                m_Indicators[i].gameObject.SetActive(true);
        }
        callBack.OnPickEvent.Invoke(gameObject);
    }

    internal void Hover(Collider2D target)
    {
        // The enter event fires only when the target changes. Moving off to nothing fires nothing,
        // and coming back fires enter again.
        if (target == m_Hovered)
            return;
        m_Hovered = target;
        if (target)
            callBack.OnHoverEnterEvent.Invoke(gameObject, target.gameObject);
    }

    internal void Drop(Collider2D target)
    {
        m_Hovered = null;
        foreach (Transform indicator in m_Indicators)
        {
            if (indicator)
                indicator.gameObject.SetActive(false);
        }
        // OnDropEvent fires on every drop; OnDropInEvent fires after it, and only when a target
        // was hit.
        callBack.OnDropEvent.Invoke(gameObject);
        if (target)
            callBack.OnDropInEvent.Invoke(gameObject, target.gameObject);
    }
}
