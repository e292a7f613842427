namespace Mimenia.SDK.GameData
{
	/// <summary>
	/// How hard the delivery orders generated for a level are.
	/// </summary>
	public enum QuestComplexity
	{
		Premade,
		Tutorial,
		Easy,
		Normal,
		Challenge
	}
}
