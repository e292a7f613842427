// Stand-in for Unity's HideFlags: editor visibility flags; kept, with no editor to read them.
using System;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideAndDontSave = 61
	}
}
