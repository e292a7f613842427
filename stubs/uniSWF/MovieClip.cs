// Stand-in for uniSWF's pumpkin.display.MovieClip: a symbol of an exported swf, here only its frame
// labels (label -> 1-based frame). No swf art is loaded, so the labels are whatever the start
// registers in frameLabels for the symbol; an unknown label answers 0.
using System.Collections.Generic;

namespace pumpkin.display
{
	public class MovieClip
	{
		public static readonly Dictionary<string, Dictionary<string, int>> frameLabels = new Dictionary<string, Dictionary<string, int>>();

		readonly Dictionary<string, int> labels;

		public MovieClip(string swf, string symbolName)
		{
			if (!frameLabels.TryGetValue(swf + "/" + symbolName, out labels))
				labels = new Dictionary<string, int>();
		}

		public int getFrameLabel(string label)
		{
			int frame;
			return labels.TryGetValue(label, out frame) ? frame : 0;
		}
	}
}
