// Stands in for UnityEngine's AudioSource and AudioListener (state only, no sound; starts and stops are traced).
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        /// <summary>
        /// volume is only stored here and changes nothing; in Unity it scales the source's output.
        /// </summary>
        public float volume { get; set; } = 1;
        public bool isPlaying { get; private set; }
        float time;
        internal override void Added() => Driver.ticking.Add(this);

        public void Play()
        {
            if (!clip) return;
            time = 0;
            isPlaying = true;
            Driver.Print("[sound] play " + clip.name);
        }

        public void Stop()
        {
            if (isPlaying && clip) Driver.Print("[sound] stop " + clip.name);
            isPlaying = false;
            time = 0;
        }

        internal override void Tick(float dt)
        {
            if (!isPlaying || !go.activeInHierarchy) return;
            time += dt;
            if (clip && time >= clip.length)
            {
                if (loop && clip.length > 0) time %= clip.length;
                else { isPlaying = false; time = 0; }
            }
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
    }
}
