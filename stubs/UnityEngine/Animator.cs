// Stands in for UnityEngine.Animator: plays named states whose lengths come from the controller's clips.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    public sealed class Animator : Behaviour
    {
        public float speed { get; set; } = 1;
        string state;
        float t;
        RuntimeAnimatorController ctrl;
        internal override void Added() => Driver.ticking.Add(this);

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => ctrl;
            // Setting the controller here plays its first clip; Unity starts the default state set
            // in the controller.
            set { ctrl = value; if (state == null && ctrl && ctrl.animationClips.Length > 0) Play(ctrl.animationClips[0].name, 0, 0); }
        }

        float Length
        {
            get
            {
                if (ctrl) foreach (var c in ctrl.animationClips) if (c.name == state) return c.length;
                return 1;
            }
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            t = normalizedTime * Length;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float l = Length;
            return new AnimatorStateInfo { normalizedTime = l > 0 ? t / l : 0 };
        }

        internal override void Tick(float dt)
        {
            if (isActiveAndEnabled) t += dt * speed;
        }
    }
}
