// Stand-in for Unity's MonoBehaviour: the base of the game's scripts. EngineHost sends its messages;
// coroutines run here as in Unity (they stop when the object is deactivated or destroyed).
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Begin(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			object routine;
			Messages.Send(this, methodName, null, out routine);
			return Begin(routine as IEnumerator, methodName);
		}

		internal Coroutine Begin(IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				return null;
			}
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine, methodName);
			EngineHost.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.owner == this)
			{
				routine.done = true;
			}
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in EngineHost.coroutines)
			{
				if (c.owner == this && c.routine == routine)
				{
					c.done = true;
				}
			}
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in EngineHost.coroutines)
			{
				if (c.owner == this && c.methodName == methodName)
				{
					c.done = true;
				}
			}
		}

		// Invoke runs the method after the delay, as a coroutine tagged with the method's name.
		public void Invoke(string methodName, float time)
		{
			Begin(Delayed(methodName, time), "Invoke " + methodName);
		}

		IEnumerator Delayed(string methodName, float time)
		{
			yield return new WaitForSeconds(time);
			Messages.Send(this, methodName, null);
		}

		public void CancelInvoke(string methodName)
		{
			StopCoroutine("Invoke " + methodName);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in EngineHost.coroutines)
			{
				if (ReferenceEquals(c.owner, this))
				{
					c.done = true;
				}
			}
		}
	}
}
