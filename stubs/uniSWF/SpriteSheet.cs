// Stand-in for uniSWF's sprite-sheet player (pumpkin.display): named animations of frame ids and
// which one plays. Bookkeeping only; nothing is drawn.
using System.Collections;
using UnityEngine;

namespace pumpkin.display
{
	public class SpriteSheet
	{
		public Hashtable animNameMap = new Hashtable();
		public ArrayList anims = new ArrayList();
		public bool loop;
		public int currentAnim = -1;
		public bool playing;

		public int addAnim(string name)
		{
			anims.Add(new AnimInfo());
			animNameMap[name] = anims.Count - 1;
			return anims.Count - 1;
		}

		public void playAnim(int id)
		{
			currentAnim = id;
			playing = true;
		}

		public void playAnim(string name)
		{
			if (animNameMap.ContainsKey(name))
				playAnim((int)animNameMap[name]);
			else
				Debug.LogWarning("SpriteSheet: no animation " + name);
		}

		public void stop()
		{
			playing = false;
		}
	}
}
