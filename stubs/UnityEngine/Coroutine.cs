// Stand-in for Unity's Coroutine: a running coroutine (a stack of nested IEnumerators) stepped by EngineLoop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal object m_Wait;        // what the coroutine waits on
		internal int m_WaitFrame;      // frame in which it yielded
		internal float m_WaitUntil;    // for WaitForSeconds(Realtime)
		internal bool m_Running;       // guards re-entrant stepping

		internal Coroutine() { }
	}
}
