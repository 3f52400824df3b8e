// Stands in for UnityEngine.Animator: a blank clip of clipLength seconds per state, timed by frames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string name) => this.name == name;
    }

    public class Animator : Behaviour
    {
        // Not Unity's, for the host: clip length of every state; MapTrigger(trigger, state) sets the
        // state a trigger enters (default: the trigger's name); SetExit(state, next) makes a state
        // move on after playing once (default: it loops). Kept as string pairs so clones copy them.
        public float clipLength = 1f;
        public float speed = 1f;
        public List<string> triggerPairs = new List<string>(), exitPairs = new List<string>();
        public Animator MapTrigger(string trigger, string state) { triggerPairs.Add(trigger); triggerPairs.Add(state); return this; }
        public Animator SetExit(string state, string next) { exitPairs.Add(state); exitPairs.Add(next); return this; }
        static string Lookup(List<string> pairs, string key)
        {
            if (pairs != null) for (int i = 0; i + 1 < pairs.Count; i += 2) if (pairs[i] == key) return pairs[i + 1];
            return null;
        }

        [NonSerialized] string state;
        [NonSerialized] float elapsed;
        [NonSerialized] int? lastTick, lastCommand;
        [NonSerialized] Dictionary<string, float> floats;
        [NonSerialized] Dictionary<string, int> ints;
        [NonSerialized] Dictionary<string, bool> bools;
        [NonSerialized] Dictionary<int, float> weights;

        public string currentState => state ?? "Idle"; // not Unity's: the layer-0 state name, for tests

        void Go(string name, float normalizedTime)
        {
            state = name; elapsed = normalizedTime * clipLength; lastCommand = Time.frameCount;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (float.IsNegativeInfinity(normalizedTime)) { if (currentState != stateName) Go(stateName, 0f); else lastCommand = Time.frameCount; }
            else Go(stateName, normalizedTime);
        }
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Go(stateName, 0f);
        public void SetTrigger(string name) => Go(Lookup(triggerPairs, name) ?? name, 0f);
        public void ResetTrigger(string name) { }

        public void SetFloat(string name, float value) => (floats ??= new Dictionary<string, float>())[name] = value;
        public float GetFloat(string name) => floats != null && floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetInteger(string name, int value) => (ints ??= new Dictionary<string, int>())[name] = value;
        public int GetInteger(string name) => ints != null && ints.TryGetValue(name, out var v) ? v : 0;
        public void SetBool(string name, bool value) => (bools ??= new Dictionary<string, bool>())[name] = value;
        public bool GetBool(string name) => bools != null && bools.TryGetValue(name, out var v) && v;
        public void SetLayerWeight(int layerIndex, float weight) => (weights ??= new Dictionary<int, float>())[layerIndex] = weight;
        public float GetLayerWeight(int layerIndex) => weights != null && weights.TryGetValue(layerIndex, out var v) ? v : (layerIndex == 0 ? 1f : 0f);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
        {
            name = currentState, length = clipLength,
            normalizedTime = clipLength > 0f ? elapsed / clipLength : 1f
        };

        // Once a frame while the object is active. A gap in ticks means the object was inactive:
        // as in Unity, it comes back in the default state unless a state was set since.
        internal override void EngineTick()
        {
            int now = Time.frameCount;
            if (lastTick == null || now - lastTick.Value > 1)
                if (!(lastCommand.HasValue && (lastTick == null || lastCommand.Value > lastTick.Value))) { state = null; elapsed = 0f; }
            lastTick = now;
            if (!enabled) return;
            // A state with an exit leaves only after one whole frame showed it finished.
            string next = elapsed >= clipLength ? Lookup(exitPairs, currentState) : null;
            if (next != null) { state = next; elapsed = 0f; }
            else elapsed += Time.deltaTime * speed;
        }
    }
}
