// Stand-ins for Unity's Animator (keeps its parameters and current state, whose normalized time runs at
// `speed` with a one-second length), AnimatorStateInfo, Avatar, and the legacy Animation, AnimationClip and
// AnimationState (keeps clips and per-clip speed). No poses are computed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Avatar : Object
    {
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public Vector3 deltaPosition => Vector3.zero;
        Dictionary<string, float> parameters = new Dictionary<string, float>();
        float stateTime;

        public void SetBool(string name, bool value) => parameters[name] = value ? 1f : 0f;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => (int)Get(name);
        public void SetFloat(string name, float value) => parameters[name] = value;

        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            float current = Get(name);
            parameters[name] = dampTime <= 0f ? value : current + (value - current) * Mathf.Clamp01(deltaTime / dampTime);
        }

        /// <summary>
        /// Stores nothing here, so a trigger has no effect, whereas Unity sets the trigger
        /// parameter until a transition consumes it.
        /// </summary>
        public void SetTrigger(string name) { }

        /// <summary>
        /// The state name is ignored and only the shared state time restarts, whereas Unity
        /// switches to the named state.
        /// </summary>
        public void Play(string stateName)
        {
            stateTime = 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { normalizedTime = stateTime };

        float Get(string name) => parameters.TryGetValue(name, out float v) ? v : 0f;

        void Update() => stateTime += Time.deltaTime * speed;
    }

    public class AnimationClip : Object
    {
    }

    [Serializable]
    public class AnimationState
    {
        public AnimationClip clip;
        public string name;
        public float speed = 1f;
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        List<AnimationState> states = new List<AnimationState>();

        public AnimationState this[string name] => states.Find(s => s.name == name);

        public void AddClip(AnimationClip newClip, string newName)
        {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { clip = newClip, name = newName });
        }

        public void RemoveClip(AnimationClip oldClip) => states.RemoveAll(s => s.clip == oldClip);

        public bool Play() => clip != null && Play(clip.name);

        public bool Play(string animation) => this[animation] != null;

        public void Stop() { }
    }
}
