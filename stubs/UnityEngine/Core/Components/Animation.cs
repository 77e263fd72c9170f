// Stand-ins for UnityEngine.Animator, AnimatorStateInfo and StateMachineBehaviour. There is no animation data:
// the animator keeps the parameters and settings scripts give it and root motion is zero. A trigger, or a bool
// turned on, plays the state named after it for a fixed time: in the frame's animation step the state's
// StateMachineBehaviours get OnStateEnter, and OnStateExit once the time is over. A state holds the behaviours whose
// name (less "StateBehaviour") starts its name: trigger "Attack" -> AttackStateBehaviour, bool "AbilityThrow" ->
// AbilityStateBehaviour.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        internal readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        private bool _applyRootMotion;
        private float _speed = 1f;
        private RuntimeAnimatorController _controller;

        public bool applyRootMotion { get { return _applyRootMotion; } set { _applyRootMotion = value; } }

        public float speed { get { return _speed; } set { _speed = value; } }

        public RuntimeAnimatorController runtimeAnimatorController { get { return _controller; } set { _controller = value; } }

        public Vector3 deltaPosition { get { return new Vector3(0f, 0f, 0f); } }

        public void SetBool(string name, bool value)
        {
            bool old;
            bools.TryGetValue(name, out old);
            bools[name] = value;
            if (value && !old) Play(name);
        }

        public void SetInteger(string name, int value) { ints[name] = value; }

        public void SetTrigger(string name) { Play(name); }

        /// <summary>Seconds (scaled time, times speed) a triggered state lasts.</summary>
        internal const float StateLength = 0.25f;
        internal static readonly List<Animator> playing = new List<Animator>();
        static Type[] behaviourTypes;
        private string nextState;
        private List<StateMachineBehaviour> stateBehaviours;
        private float stateTime;

        private void Play(string state)
        {
            nextState = state;
            if (!playing.Contains(this)) playing.Add(this);
        }

        /// <summary>The frame's animation step for every animator playing a state.</summary>
        internal static void Tick()
        {
            foreach (Animator a in playing.ToArray())
            {
                if (a == null) { playing.Remove(a); continue; }
                if (!a.isActiveAndEnabled) continue;
                if (a.nextState != null)
                {
                    a.ExitState();
                    a.stateBehaviours = BehavioursOf(a.nextState);
                    a.nextState = null;
                    a.stateTime = 0f;
                    foreach (StateMachineBehaviour b in a.stateBehaviours) Call(() => b.OnStateEnter(a, new AnimatorStateInfo(), 0));
                }
                else
                {
                    a.stateTime += Time.deltaTime * a._speed;
                    if (a.stateTime >= StateLength) a.ExitState();
                }
                if (a.stateBehaviours == null && a.nextState == null) playing.Remove(a);
            }
        }

        private void ExitState()
        {
            List<StateMachineBehaviour> exiting = stateBehaviours;
            stateBehaviours = null;
            if (exiting != null)
                foreach (StateMachineBehaviour b in exiting) Call(() => b.OnStateExit(this, new AnimatorStateInfo(), 0));
        }

        private static List<StateMachineBehaviour> BehavioursOf(string state)
        {
            if (behaviourTypes == null)
                behaviourTypes = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                    .Where(t => !t.IsAbstract && typeof(StateMachineBehaviour).IsAssignableFrom(t)).ToArray();
            return behaviourTypes.Where(t => state.StartsWith(t.Name.Replace("StateBehaviour", ""), StringComparison.OrdinalIgnoreCase))
                .Select(t => (StateMachineBehaviour)Activator.CreateInstance(t)).ToList();
        }

        private static void Call(Action callback)
        {
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public struct AnimatorStateInfo { }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
