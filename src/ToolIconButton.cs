using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A second-bar icon. A locked icon offers the content purchase instead of its click event.
/// </summary>
public class ToolIconButton : MonoBehaviour, IPointerClickHandler
{
    public UnityEvent onClickEvent = new UnityEvent();

    public bool locked;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (locked)
        {
            BasePopUp.Show<IapPopUp>("IapPopUp");
            return;
        }
        onClickEvent.Invoke();
    }

    public void Unlock(bool withEffect)
    {
        locked = false;
    }
}
