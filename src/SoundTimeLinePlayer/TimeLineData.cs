using System;

namespace SoundTimeLinePlayer
{
    /// <summary>
    /// One line of a story: a voice (resource path) and the role animation played with it.
    /// </summary>
    [Serializable]
    public class TimeLineData
    {
        public string filePath;
        public string animation;
    }
}
