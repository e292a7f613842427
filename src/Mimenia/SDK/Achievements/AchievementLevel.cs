namespace Mimenia.SDK.Achievements
{
	/// <summary>
	/// One medal of an achievement: the progress it needs and the rewards it gives.
	/// </summary>
	public class AchievementLevel
	{
		public float Target;
		public int ExperienceReward;
		public int RubyReward;
	}
}
