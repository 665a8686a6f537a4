/*
 * A drag tool that hovers over target colliders. While dragged, it checks which remaining target
 * lies under its position, raising hover events and particles, and callers remove targets as they
 * are finished. When the last one goes, the callback passed to RemoveCurrentCollider runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CollisionTriggerTool : BaseTool
{
    public UnityEvent onHoverCollisionsEvt = new UnityEvent();
    public UnityEvent onHoverOutCollisionsEvt = new UnityEvent();
    public Collider2D currentCollider;
    public Collider2D[] colliders;
    public Transform[] draggingTips;
    public string startDragSoundPath;
    public AudioClip startDragVoice;
    public ParticleSystem dragingParticle;
    public ParticleSystem hoverParticle;

    List<Collider2D> m_Removed = new List<Collider2D>();
    bool m_Hovering;
    AudioSource m_Sound;
    AudioClip m_Clip;

    public UGUIDrag drager
    {
        get { return GetComponent<UGUIDrag>(); }
    }

    public int totalColliderCount
    {
        get { return colliders == null ? 0 : colliders.Length; }
    }

    public int targetColliderCount
    {
        get { return colliders == null ? 0 : Array.FindAll(colliders, IsTarget).Length; }
    }

    /// <summary>
    /// A collider is a target while it is listed in colliders and has not been removed.
    /// </summary>
    bool IsTarget(Collider2D c)
    {
        return c != null && !m_Removed.Contains(c) && Array.IndexOf(colliders, c) >= 0;
    }

    public void SetDragEnable(bool enable)
    {
        drager.SetDragEnable(enable);
    }

    /// <summary>
    /// Does nothing unless the current collider is still a target, so each target is removed only
    /// once.
    /// </summary>
    public void RemoveCurrentCollider(Action callback = null, bool disableCollider = true)
    {
        Collider2D target = currentCollider;
        if (!IsTarget(target))
            return;
        m_Removed.Add(target);
        currentCollider = null;
        // With disableCollider false the collider stays enabled but is still counted as removed
        // and is no longer hit.
        if (disableCollider)
        {
            target.enabled = false;
            Transform arrow = target.transform.Find("Arrow");
            if (arrow)
                arrow.gameObject.SetActive(false);
        }
        // The callback runs only for the removal that leaves no targets.
        if (targetColliderCount == 0 && callback != null)
            callback();
    }

    public void TempRemoveCurrentCollider(Action callback)
    {
        RemoveCurrentCollider(callback, false);
    }

    public void StopSounds()
    {
        // Pooled sources get reused, so a source is stopped only if it still holds the clip this
        // tool started.
        if (m_Sound && m_Sound.clip == m_Clip)
            m_Sound.Stop();
    }

    internal override void DragBegan()
    {
        m_Hovering = false;
        if (!string.IsNullOrEmpty(startDragSoundPath))
        {
            m_Sound = AudioManager.Instance.PlaySoundEffect(startDragSoundPath);
            m_Clip = m_Sound ? m_Sound.clip : null;
        }
        if (startDragVoice)
            AudioManager.Instance.PlaySoundEffect(startDragVoice);
        if (dragingParticle)
            dragingParticle.Play();
        base.DragBegan();
    }

    internal override void Dragged()
    {
        // The first remaining target under the tool's position wins. While over a target, the
        // particle and hover event fire on every drag call, not only on entry.
        Collider2D hit = colliders == null ? null : Array.Find(Physics2D.OverlapPointAll(transform.position), IsTarget);
        if (hit)
        {
            currentCollider = hit;
            m_Hovering = true;
            if (hoverParticle)
                hoverParticle.Play();
            onHoverCollisionsEvt.Invoke();
        }
        else
        {
            HoverOut();
        }
    }

    internal override void DragEnded()
    {
        if (dragingParticle)
            dragingParticle.Stop();
        HoverOut();
        base.DragEnded();
    }

    void HoverOut()
    {
        // The hovering flag makes hover-out fire once per exit.
        if (!m_Hovering)
            return;
        m_Hovering = false;
        if (hoverParticle)
            hoverParticle.Stop();
        onHoverOutCollisionsEvt.Invoke();
    }
}
