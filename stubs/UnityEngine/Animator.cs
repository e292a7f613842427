// Stand-in for Unity's Animator, AnimatorClipInfo and RuntimeAnimatorController: no state machine
// runs. Play and CrossFade enter the named state; a trigger is taken at once by the state of its name,
// as the game's controllers name them; the current clip is named after the current state.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get; internal set; }
	}

	public class Animator : Behaviour
	{
		AnimationClip current;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		void Enter(string stateName)
		{
			if (current == null || current.name != stateName)
			{
				current = new AnimationClip();
				current.name = stateName;
			}
		}

		public void Play(string stateName)
		{
			Enter(stateName);
		}

		public void CrossFade(string stateName, float transitionDuration)
		{
			Enter(stateName);
		}

		// The trigger is taken at once, so none is left pending for ResetTrigger to clear.
		public void SetTrigger(string name)
		{
			Enter(name);
		}

		public void ResetTrigger(string name)
		{
		}

		// Recorder playback is never on here.
		public void StopPlayback()
		{
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			if (current == null)
			{
				return new AnimatorClipInfo[0];
			}
			AnimatorClipInfo info = new AnimatorClipInfo();
			info.clip = current;
			return new AnimatorClipInfo[] { info };
		}
	}
}
