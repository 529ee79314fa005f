// Stand-in for the engine's animation and audio: Animator, Animation and AudioSource record what they are told.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object { }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; set; }
        public float weight { get; set; }
    }

    /// <summary>Plays nothing; it keeps the state each layer was last told to play (the controller's "Entry" before that).</summary>
    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
        public readonly List<string> Played = new List<string>();
        public readonly List<string> Triggers = new List<string>();
        readonly Dictionary<int, string> states = new Dictionary<int, string>();
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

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
        public void ResetTrigger(string name) { Triggers.Remove(name); }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && (bool)v; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }
        public float GetLayerWeight(int layerIndex) { return layerWeights.TryGetValue(layerIndex, out var w) ? w : layerIndex == 0 ? 1f : 0f; }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new[] { new AnimatorClipInfo { clip = new AnimationClip { name = CurrentState(layerIndex) }, weight = 1f } };
        }
    }

    public class Animation : Behaviour
    {
        public readonly List<string> Played = new List<string>();
        public bool isPlaying { get { return Played.Count > 0; } }
        public bool Play() { Played.Add("default"); return true; }
        public bool Play(string animation) { Played.Add(animation); return true; }
        public void Stop() { }
        public bool IsPlaying(string name) { return Played.LastOrDefault() == name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        public readonly List<string> Played = new List<string>();
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { Played.Add(clip == null ? "(none)" : clip.name); }
        public void Play() { isPlaying = true; Played.Add(clip == null ? "(none)" : clip.name); }
        public void Stop() { isPlaying = false; }
    }
}
