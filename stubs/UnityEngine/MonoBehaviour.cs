// Stand-in for the Unity engine: MonoBehaviour (messages by name, coroutines) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public partial class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;

		// Calls a message method found by name on this component's type (any access level, most derived first).
		internal bool CallMessage(string methodName)
		{
			return CallMessage(methodName, null, false);
		}

		internal bool CallMessage(string methodName, object value, bool hasValue)
		{
			MethodInfo m = EngineHost.FindMessage(GetType(), methodName, value, hasValue);
			if (m == null) return false;
			object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
			object result;
			try
			{
				result = m.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				EngineHost.LogException(e.InnerException ?? e);
				return true;
			}
			catch (ArgumentException e)
			{
				EngineHost.LogException(e);
				return true;
			}
			IEnumerator routine = result as IEnumerator;
			if (routine != null) StartCoroutine(routine);
			return true;
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineHost.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null, false);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			return StartCoroutine(methodName, value, true);
		}

		Coroutine StartCoroutine(string methodName, object value, bool hasValue)
		{
			MethodInfo m = EngineHost.FindMessage(GetType(), methodName, value, hasValue);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
			IEnumerator routine;
			try
			{
				routine = (IEnumerator)m.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				EngineHost.LogException(e.InnerException ?? e);
				return null;
			}
			return EngineHost.StartCoroutine(this, routine, methodName);
		}

		// Stops the coroutines of this behaviour that were started by that name.
		public void StopCoroutine(string methodName)
		{
			EngineHost.StopCoroutines(this, methodName);
		}

		public void StopAllCoroutines()
		{
			EngineHost.StopCoroutines(this, null);
		}

		// Stops the coroutine of this behaviour that runs that enumerator.
		public void StopCoroutine(IEnumerator routine)
		{
			EngineHost.StopCoroutines(this, null, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null) EngineHost.StopCoroutines(this, null, routine.m_routine);
		}
	}

	public partial class YieldInstruction
	{
	}

	// Returned by StartCoroutine; yielding it waits until that coroutine ends.
	public sealed partial class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_methodName;
		internal bool m_done;
		internal bool m_stopped;
		internal int m_wait;		// WaitFrame, WaitSeconds, WaitEndOfFrame or WaitCoroutine
		internal int m_readyFrame;
		internal double m_until;
		internal List<Coroutine> m_waiters;
		// As in Unity, a coroutine is registered by name only once its first step (run inside StartCoroutine) has
		// returned: StopCoroutine(name) called from that first step doesn't stop it (StaticUI.openPopupMenuRoutine
		// calls closePopupMenu, which stops "openPopupMenuRoutine", before it waits for a choice).
		internal bool m_starting;

		internal const int WaitFrame = 0, WaitSeconds = 1, WaitEndOfFrame = 2, WaitCoroutine = 3;

		internal Coroutine() { }
	}

	public sealed partial class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public sealed partial class WaitForEndOfFrame : YieldInstruction
	{
		public WaitForEndOfFrame() { }
	}
}
