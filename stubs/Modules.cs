// Stand-in for Unity's UI and Audio modules (UnityEngine.UI, UnityEngine.Audio): what the game calls.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public RectTransform rectTransform => transform as RectTransform;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        /// <summary>The time given to the last TransitionTo, or null before any.</summary>
        public float? lastTransitionTime { get; private set; }

        public void TransitionTo(float timeToReach) => lastTransitionTime = timeToReach;
    }
}
