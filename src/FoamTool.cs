/*
 * A tool that exposes an event for when adding completes.
 */
using UnityEngine.Events;

public class FoamTool : BaseTool
{
    public UnityEvent onAddComplete = new UnityEvent();
}
