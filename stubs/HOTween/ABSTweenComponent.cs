// Stand-in for HOTween's tween base (Holoville.HOTween): loops of a fixed duration, the state at the
// end of each loop, OnComplete after the last loop (never for loops = -1, which run until killed).
using System;

namespace Holoville.HOTween
{
	public interface IHOTweenComponent
	{
		void Kill();
	}

	public abstract class ABSTweenComponent : IHOTweenComponent
	{
		protected float duration;
		protected int loops = 1;
		protected LoopType loopType;
		protected Action onComplete;
		float time;
		int loopsDone;

		public void Play()
		{
			HOTween.Run(this);
		}

		public void Kill()
		{
			HOTween.Stop(this);
		}

		protected void Restart()
		{
			time = 0f;
			loopsDone = 0;
		}

		// Advances the tween; true once it has completed.
		internal bool Tick(float dt)
		{
			time += dt;
			while (time >= duration)
			{
				time -= duration;
				loopsDone++;
				EndLoop(loopsDone, loops < 0 || loopsDone < loops);
				if ((loops >= 0 && loopsDone >= loops) || duration <= 0f)
				{
					if (onComplete != null)
						onComplete();
					return true;
				}
			}
			Reached(time);
			return false;
		}

		// Sets the state a loop ends in; more tells whether another loop follows.
		protected abstract void EndLoop(int loopNumber, bool more);

		// Sets what has ended by this time into the current loop.
		protected virtual void Reached(float loopTime)
		{
		}
	}
}
