/*
 * Forwards this object's 2D trigger-enter messages to OnTriggerEnter subscribers; with no
 * subscribers, nothing happens.
 */
using System;
using UnityEngine;

public class TriggerTarget : MonoBehaviour
{

    public event Action<Collider2D> OnTriggerEnter;
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (OnTriggerEnter != null)
        {
            OnTriggerEnter(col);
        }
    }
}
