/*
 * Base for components that pause and resume on global messages. While enabled, it listens through
 * Messenger for EVENT_PAUSE and EVENT_RESUME and nests them with a counter. Subclasses get
 * OnDirectorPause on the first pause, and OnDirectorResume only once every pause has been matched
 * by a resume.
 */
using UnityEngine;

public abstract class Director : MonoBehaviour
{
    public static string EVENT_PAUSE = "DIRECTOR_ON_PAUSE_EVENT";

    public static string EVENT_RESUME = "DIRECTOR_ON_RESUME_EVENT";

    private int _pauseCount;

    public abstract void OnDirectorPause();

    public abstract void OnDirectorResume();

    protected virtual void OnEnable()
    {
        Messenger.AddListener(EVENT_PAUSE, _OnPause);
        Messenger.AddListener(EVENT_RESUME, _OnResume);
    }

    protected virtual void OnDisable()
    {
        Messenger.RemoveListener(EVENT_PAUSE, _OnPause);
        Messenger.RemoveListener(EVENT_RESUME, _OnResume);
    }

    private void _OnPause()
    {
        // Post-increment: only the step from 0 to 1 pauses, so pause, pause, resume leaves the
        // director paused until a second resume.
        if (_pauseCount++ == 0)
        {
            OnPause();
        }
    }

    private void _OnResume()
    {
        _pauseCount--;
        if (_pauseCount == 0)
        {
            OnResume();
        }
    }

    private void OnPause()
    {
        OnDirectorPause();
    }

    private void OnResume()
    {
        OnDirectorResume();
    }


    void Update()
    {

    }
}
