using System;
using System.Collections.Generic;

/// <summary>
/// A localisation key for the text of a story quest request of one type, limited to the names in
/// usageList (empty: any).
/// </summary>
[Serializable]
public class QuestTextKey
{
	public string name;
	public StoryQuestType type;
	public List<string> usageList = new List<string>();
}
