// Stand-in for the engine's animation and audio: an Animator records the states and triggers it is told; Animation
// and AudioSource play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object { }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; set; }
    }

    /// <summary>Plays nothing; it keeps the state each layer was last told to play (the controller's "Entry" before that).</summary>
    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
        public readonly List<string> Played = new List<string>();
        public readonly List<string> Triggers = new List<string>();
        readonly Dictionary<int, string> states = new Dictionary<int, string>();

        public string CurrentState(int layer = 0) { return states.TryGetValue(layer, out var s) ? s : "Entry"; }
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            states[layer < 0 ? 0 : layer] = stateName;
            Played.Add(stateName);
        }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Play(stateName, layer);
        }
        public void SetTrigger(string name) { Triggers.Add(name); }
        public void SetLayerWeight(int layerIndex, float weight) { }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new[] { new AnimatorClipInfo { clip = new AnimationClip { name = CurrentState(layerIndex) } } };
        }
    }

    public class Animation : Behaviour { }

    public class AudioSource : Behaviour
    {
        public bool mute { get; set; }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }
}
