// Stand-in for uniSWF's pumpkin.swf.TextureManager: the swf materials by name.
using System.Collections.Generic;
using UnityEngine;

namespace pumpkin.swf
{
	public class TextureManager
	{
		public static readonly TextureManager instance = new TextureManager();

		public Dictionary<string, Material> materials = new Dictionary<string, Material>();
	}
}
