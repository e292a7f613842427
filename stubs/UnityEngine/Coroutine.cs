// Stand-in for Unity's Coroutine, YieldInstruction, WaitForSeconds and WaitForEndOfFrame: a running
// IEnumerator and what it waits for. A yielded IEnumerator runs nested; a yielded Coroutine or WWW is
// waited for; anything else waits a frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingFor;
		double resumeAt;
		int steppedFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
			stack.Push(routine);
		}

		// Runs the routine up to its next wait.
		internal void Step()
		{
			steppedFrame = EngineHost.frame;
			while (!done && stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				try
				{
					if (!top.MoveNext())
					{
						stack.Pop();
						continue;
					}
				}
				catch (Exception e)
				{
					Debug.LogError(e.ToString());
					break;
				}
				if (top.Current is IEnumerator)
				{
					stack.Push((IEnumerator)top.Current);
					continue;
				}
				waitingFor = top.Current;
				if (waitingFor is WaitForSeconds)
				{
					resumeAt = Time.now + ((WaitForSeconds)waitingFor).seconds;
				}
				return;
			}
			done = true;
		}

		internal bool Ready(bool endOfFrame)
		{
			if (waitingFor is WaitForEndOfFrame)
			{
				return endOfFrame;
			}
			if (endOfFrame || steppedFrame == EngineHost.frame)
			{
				return false;
			}
			if (waitingFor is WaitForSeconds)
			{
				return Time.now >= resumeAt - 1E-06;
			}
			if (waitingFor is WWW)
			{
				return ((WWW)waitingFor).isDone;
			}
			if (waitingFor is Coroutine)
			{
				return ((Coroutine)waitingFor).done;
			}
			return true;
		}
	}
}
