/*
 * A BaseTool that adds a public OnCheckComplete event; nothing here invokes it.
 */
using UnityEngine.Events;

public class ScribbleTool : BaseTool
{
    public UnityEvent OnCheckComplete = new UnityEvent();
}
