// Stand-ins for UnityEngine.Animator, AnimatorStateInfo and StateMachineBehaviour. There is no animation data:
// the animator keeps the parameters and settings scripts give it; no state machine runs, so no
// StateMachineBehaviour callbacks are sent and root motion is zero.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        internal readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        internal readonly HashSet<string> triggers = new HashSet<string>();
        private bool _applyRootMotion;
        private float _speed = 1f;
        private RuntimeAnimatorController _controller;

        public bool applyRootMotion { get { return _applyRootMotion; } set { _applyRootMotion = value; } }

        public float speed { get { return _speed; } set { _speed = value; } }

        public RuntimeAnimatorController runtimeAnimatorController { get { return _controller; } set { _controller = value; } }

        public Vector3 deltaPosition { get { return new Vector3(0f, 0f, 0f); } }

        public void SetBool(string name, bool value) { bools[name] = value; }

        public void SetInteger(string name, int value) { ints[name] = value; }

        public void SetTrigger(string name) { triggers.Add(name); }
    }

    public struct AnimatorStateInfo { }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
