// Stands in for the Spine runtime (spine-unity's SkeletonRenderer and SkeletonAnimation components).
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        // Not Spine API: the shared data a scene builder gives through SetSkeletonData; a copy made by
        // Instantiate shares it and builds its own skeleton and state in Awake.
        internal SkeletonData skeletonData;
        [NonSerialized] public Skeleton skeleton;

        protected virtual void Awake()
        {
            if (skeleton == null && skeletonData != null)
                SetSkeletonData(skeletonData);
        }

        // Not Spine API: gives the component its data and builds this instance's skeleton (and state).
        public virtual void SetSkeletonData(SkeletonData data)
        {
            skeletonData = data;
            skeleton = new Skeleton(data);
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        [NonSerialized] public Spine.AnimationState state;
        public float timeScale = 1;

        public override void SetSkeletonData(SkeletonData data)
        {
            base.SetSkeletonData(data);
            state = new Spine.AnimationState(data);
        }

        void Update()
        {
            if (state != null)
                state.Update(Time.deltaTime * timeScale);
        }
    }
}
