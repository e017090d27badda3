// Stand-in for UnityEngine's coroutine types (Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, ...).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class YieldInstruction { }

	public sealed partial class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_root;
		internal string m_methodName;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		internal Engine.Wait m_wait;
		internal float m_until;
		internal int m_frame;
		internal Coroutine m_waitFor;
		internal Coroutine() { }
	}

	public sealed partial class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed partial class WaitForEndOfFrame : YieldInstruction { }
	public sealed partial class WaitForFixedUpdate : YieldInstruction { }
}
