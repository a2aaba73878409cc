// Stand-in for UnityEngine.Coroutine: a running iterator that the engine loop resumes by what it yields.
using System;
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait
		{
			None,
			NextFrame,
			Seconds,
			EndOfFrame,
			Routine,
			Instruction
		}

		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal readonly string m_Name;
		internal bool m_Done;
		internal bool m_Nested;
		internal Wait m_Wait;
		internal int m_YieldFrame;
		internal int m_YieldPhase;
		internal float m_Until;
		internal Coroutine m_WaitOn;
		internal Coroutine m_Waiter;
		internal YieldInstruction m_Instruction;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			m_Owner = owner;
			m_Routine = routine;
			m_Name = name;
		}

		/// Runs the iterator to its next yield.
		internal void Step()
		{
			if (m_Done)
				return;
			m_Wait = Wait.None;
			m_Instruction = null;
			bool more;
			try
			{
				more = m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (m_Done)
				return;
			if (!more)
			{
				Finish();
				return;
			}
			Yielded(m_Routine.Current);
		}

		void Yielded(object current)
		{
			m_YieldFrame = EngineLoop.s_Frame;
			m_YieldPhase = EngineLoop.s_Phase;
			WaitForSeconds seconds = current as WaitForSeconds;
			Coroutine routine = current as Coroutine;
			IEnumerator nested = current as IEnumerator;
			if (seconds != null)
			{
				m_Wait = Wait.Seconds;
				m_Until = Time.time + seconds.m_Seconds;
			}
			else if (current is WaitForEndOfFrame)
			{
				m_Wait = Wait.EndOfFrame;
			}
			else if (routine == null && nested != null)
			{
				routine = m_Owner.StartRoutine(nested, null, true);
				if (routine != null)
					routine.m_Nested = true;
			}
			else if (routine == null && current is YieldInstruction)
			{
				m_Wait = Wait.Instruction;
				m_Instruction = (YieldInstruction)current;
				return;
			}
			if (m_Wait != Wait.None)
				return;
			if (routine == null || routine.m_Done)
			{
				m_Wait = Wait.NextFrame;
				return;
			}
			m_Wait = Wait.Routine;
			m_WaitOn = routine;
			routine.m_Waiter = this;
		}

		/// Whether the loop resumes it in the phase after Update.
		internal bool IsDueAfterUpdate(int frame, float time)
		{
			if (m_Done || frame <= m_YieldFrame)
				return false;
			switch (m_Wait)
			{
				case Wait.NextFrame:
					return true;
				case Wait.Seconds:
					return time >= m_Until;
				case Wait.Instruction:
					return !m_Instruction.KeepWaiting;
				default:
					return false;
			}
		}

		internal void Stop()
		{
			if (m_Done)
				return;
			m_Done = true;
			m_Owner.m_Coroutines.Remove(this);
			if (m_WaitOn != null && m_WaitOn.m_Nested)
				m_WaitOn.Stop();
		}

		void Finish()
		{
			m_Done = true;
			m_Owner.m_Coroutines.Remove(this);
			Coroutine waiter = m_Waiter;
			if (waiter != null && !waiter.m_Done && waiter.m_WaitOn == this)
			{
				waiter.m_WaitOn = null;
				waiter.Step();
			}
		}
	}
}
