// Stand-in for UnityEngine.Animator, AnimatorStateInfo and StateMachineBehaviour (Unity engine, absent here): holds parameter values, layer weights and the state last played; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int Hash;
        internal float Start;
        internal float StartTime;
        internal float Speed;

        public float normalizedTime { get { return Start + (Time.time - StartTime) * Speed; } }

        public bool IsName(string name)
        {
            int dot = name.LastIndexOf('.');
            return Animator.StringToHash(name) == Hash || (dot >= 0 && Animator.StringToHash(name.Substring(dot + 1)) == Hash);
        }
    }

    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> Names = new Dictionary<int, string>();
        private readonly Dictionary<int, object> _values = new Dictionary<int, object>();
        private readonly List<AnimatorControllerParameter> _parameters = new List<AnimatorControllerParameter>();
        private readonly Dictionary<int, float> _layerWeights = new Dictionary<int, float>();
        private readonly Dictionary<int, AnimatorStateInfo> _states = new Dictionary<int, AnimatorStateInfo>();

        public float speed { get; set; } = 1f;
        public bool isInitialized { get { return true; } }
        public AnimatorControllerParameter[] parameters { get { return _parameters.ToArray(); } }

        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name)
            {
                hash = (hash ^ c) * 16777619;
            }
            lock (Names)
            {
                Names[(int)hash] = name;
            }
            return (int)hash;
        }

        /// <summary>
        /// Setting a parameter that is not yet known adds it to parameters here, under the name
        /// last hashed for that id; Unity instead only has the parameters defined in its
        /// controller, and setting an unknown one logs a warning and changes nothing.
        /// </summary>
        private void Set(int id, object value, AnimatorControllerParameterType type)
        {
            if (!_values.ContainsKey(id))
            {
                string name;
                lock (Names)
                {
                    Names.TryGetValue(id, out name);
                }
                _parameters.Add(new AnimatorControllerParameter { name = name, type = type });
            }
            _values[id] = value;
        }

        private T Get<T>(int id)
        {
            return _values.TryGetValue(id, out object value) && value is T t ? t : default(T);
        }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { Set(id, value, AnimatorControllerParameterType.Float); }
        public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
        public float GetFloat(int id) { return Get<float>(id); }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { Set(id, value, AnimatorControllerParameterType.Bool); }
        public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
        public bool GetBool(int id) { return Get<bool>(id); }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { Set(id, value, AnimatorControllerParameterType.Int); }
        public int GetInteger(string name) { return Get<int>(StringToHash(name)); }
        public int GetInteger(int id) { return Get<int>(id); }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        /// <summary>
        /// A trigger set here stays true until ResetTrigger is called, because nothing in this stub
        /// consumes it; in Unity, a transition that uses a trigger resets it.
        /// </summary>
        public void SetTrigger(int id) { Set(id, true, AnimatorControllerParameterType.Trigger); }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { Set(id, false, AnimatorControllerParameterType.Trigger); }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            _layerWeights[layerIndex] = weight;
        }

        public float GetLayerWeight(int layerIndex)
        {
            return _layerWeights.TryGetValue(layerIndex, out float weight) ? weight : (layerIndex == 0 ? 1f : 0f);
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName.Substring(stateName.LastIndexOf('.') + 1)), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            _states[System.Math.Max(layer, 0)] = new AnimatorStateInfo
            {
                Hash = stateNameHash,
                Start = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime,
                StartTime = Time.time,
                Speed = speed
            };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return _states.TryGetValue(layerIndex, out AnimatorStateInfo info) ? info : new AnimatorStateInfo { StartTime = Time.time };
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
