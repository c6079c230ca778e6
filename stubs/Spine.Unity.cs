// Stand-in for the Spine skeletal-animation runtime (Spine, Spine.Unity). Not the runtime; a plain
// stand-in that keeps only each track's clock, which runs with the frames.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class TrackEntry
    {
        public float EndTime = 1;
        public float time;
    }

    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry GetCurrent(int track)
        {
            if (!tracks.TryGetValue(track, out var entry)) tracks[track] = entry = new TrackEntry();
            return entry;
        }

        public void Update(float dt)
        {
            foreach (var entry in tracks.Values) entry.time += dt;
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        [System.NonSerialized]
        public Spine.AnimationState state = new Spine.AnimationState();

        void Update()
        {
            state.Update(Time.deltaTime);
        }
    }
}
