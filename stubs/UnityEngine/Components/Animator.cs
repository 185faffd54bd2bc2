// Stand-in for Unity's Animator: no animation; keeps the controller, the state last played, the parameters set (bools, triggers, floats) and this animator's own StateMachineBehaviour instances; a state played raises its clip's animation events.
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

		// The behaviour of type T on this animator's controller: one instance per animator (a copy of this animator
		// makes its own), made when first asked for.
		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			behaviours.RemoveAll(b => b.m_AnimatorId != GetInstanceID());
			foreach (StateMachineBehaviour behaviour in behaviours)
				if (behaviour is T)
					return (T)behaviour;
			T made = ScriptableObject.CreateInstance<T>();
			made.m_AnimatorId = GetInstanceID();
			behaviours.Add(made);
			return made;
		}

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }

		public void Play(string stateName, int layer, float normalizedTime)
		{
			AnimatorStateInfo left = new AnimatorStateInfo(this.stateName);
			this.stateName = stateName;
			AnimatorStateInfo entered = new AnimatorStateInfo(stateName);
			behaviours.RemoveAll(b => b.m_AnimatorId != GetInstanceID());
			foreach (StateMachineBehaviour behaviour in behaviours.ToArray())
			{
				behaviour.OnStateExit(this, left, Math.Max(layer, 0));
				behaviour.OnStateEnter(this, entered, Math.Max(layer, 0));
			}
			string function;
			if (controller != null && controller.events.TryGetValue(stateName, out function))
				gameObject.SendMessage(function, SendMessageOptions.DontRequireReceiver);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(stateName); }

		public void SetTrigger(string name) { bools[name] = true; }
		public void ResetTrigger(string name) { bools[name] = false; }
		public void SetBool(string name, bool value) { bools[name] = value; }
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

		// Stand-in only: the animation event of a state's clip (the function it calls on the animator's object when played).
		public void SetEvent(string stateName, string functionName) { events[stateName] = functionName; }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		internal int m_AnimatorId;   // the animator this instance belongs to

		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
