// Stand-in for Unity's Animator: no animation; keeps the controller, the current state, the parameters set (bools, triggers, floats) and this animator's own instances of its controller's StateMachineBehaviours; entering a state (played, or reached by a controller's transition on a parameter) calls that state's behaviours and raises its clip's animation events.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private RuntimeAnimatorController controller;
		private Dictionary<string, bool> bools = new Dictionary<string, bool>();
		private Dictionary<string, float> floats = new Dictionary<string, float>();
		private List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
		private string stateName = "";

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return controller; }
			set
			{
				if (controller == value)
					return;
				controller = value;
				behaviours.Clear();
			}
		}

		// This animator's instances of its controller's behaviours: made once per animator (a copy of this animator makes its own).
		private List<StateMachineBehaviour> Behaviours()
		{
			if (behaviours.Count > 0 && behaviours[0].m_AnimatorId == GetInstanceID())
				return behaviours;
			behaviours = new List<StateMachineBehaviour>();
			if (controller != null)
				foreach (KeyValuePair<string, Type> state in controller.behaviours)
				{
					StateMachineBehaviour made = (StateMachineBehaviour)ScriptableObject.CreateInstance(state.Value);
					made.m_AnimatorId = GetInstanceID();
					made.m_State = state.Key;
					behaviours.Add(made);
				}
			return behaviours;
		}

		// The first behaviour of type T on this animator's controller, or null.
		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			foreach (StateMachineBehaviour behaviour in Behaviours())
				if (behaviour is T)
					return (T)behaviour;
			return null;
		}

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { Enter(stateName, Math.Max(layer, 0)); }

		private void Enter(string state, int layer)
		{
			stateName = state;
			foreach (StateMachineBehaviour behaviour in Behaviours().ToArray())
				if (behaviour.m_State == state)
					behaviour.OnStateEnter(this, new AnimatorStateInfo(state), layer);
			string function;
			if (controller != null && controller.events.TryGetValue(state, out function))
				gameObject.SendMessage(function, SendMessageOptions.DontRequireReceiver);
			Transit(layer);
		}

		// Takes the controller's transition out of the current state whose parameter is set, if any.
		private void Transit(int layer)
		{
			if (controller == null)
				return;
			foreach (string[] transition in controller.transitions)
				if (transition[0] == stateName && GetBool(transition[1]))
				{
					Enter(transition[2], layer);
					return;
				}
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(stateName); }

		public void SetTrigger(string name) { SetBool(name, true); }
		public void ResetTrigger(string name) { bools[name] = false; }
		public void SetBool(string name, bool value) { bools[name] = value; Transit(0); }
		public bool GetBool(string name) { bool value; bools.TryGetValue(name, out value); return value; }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { float value; floats.TryGetValue(name, out value); return value; }
	}

	public struct AnimatorStateInfo
	{
		private string name;

		internal AnimatorStateInfo(string name) { this.name = name; }

		public bool IsName(string name) { return this.name == name; }
	}

	public class RuntimeAnimatorController : Object
	{
		internal readonly Dictionary<string, string> events = new Dictionary<string, string>();
		internal readonly List<KeyValuePair<string, Type>> behaviours = new List<KeyValuePair<string, Type>>();
		internal readonly List<string[]> transitions = new List<string[]>();

		// Stand-in only, what the controller asset holds: the animation event of a state's clip (the function it calls on
		// the animator's object when played), a behaviour on a state, and a transition from a state to another taken while a
		// bool (or trigger) parameter is set.
		public void SetEvent(string stateName, string functionName) { events[stateName] = functionName; }
		public void AddBehaviour(string stateName, Type behaviour) { behaviours.Add(new KeyValuePair<string, Type>(stateName, behaviour)); }
		public void AddTransition(string fromState, string parameter, string toState) { transitions.Add(new[] { fromState, parameter, toState }); }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		internal int m_AnimatorId;   // the animator this instance belongs to
		internal string m_State;     // the state it is on

		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
