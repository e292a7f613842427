// Stand-in for Unity's Behaviour: a component that can be enabled and disabled; a MonoBehaviour hears
// OnEnable/OnDisable when that changes on an active object.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
				{
					return;
				}
				isEnabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && mb.awoken && !destroyed && gameObject.activeInHierarchy)
				{
					Messages.Send(mb, value ? "OnEnable" : "OnDisable", null);
				}
			}
		}
	}
}
