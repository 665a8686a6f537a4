/*
 * A tool that exposes an event for when cleaning completes.
 */
using UnityEngine.Events;

public class FoamCleanTool : BaseTool
{
    public UnityEvent onCleanComplete = new UnityEvent();
}
