namespace Mimenia.SDK.Achievements
{
	using System.Collections.Generic;

	/// <summary>
	/// A counter with up to three levels. Level is the number of levels whose reward was claimed;
	/// the next level is Done once Progress reaches its target, and GetReward claims it.
	/// </summary>
	public class Achievement
	{
		public string Name;
		public string Event;
		public List<AchievementLevel> Levels = new List<AchievementLevel>();
		public float Progress;
		public int Level;

		public bool Finished
		{
			get { return Level >= Levels.Count; }
		}

		public bool Done
		{
			get { return !Finished && Progress >= Levels[Level].Target; }
		}

		public bool RewardDone
		{
			get { return !Done; }
		}

		public float MaxProgress
		{
			get { return Levels[Finished ? Levels.Count - 1 : Level].Target; }
		}

		/// <summary>
		/// Claimed levels plus the share of the next one, as a part of all levels.
		/// </summary>
		public float PartCompleted
		{
			get
			{
				if (Finished)
				{
					return 1f;
				}
				float from = Level > 0 ? Levels[Level - 1].Target : 0f;
				return (Level + System.Math.Min(1f, (Progress - from) / (MaxProgress - from))) / Levels.Count;
			}
		}

		public void GetReward()
		{
			if (!Done)
			{
				return;
			}
			AchievementLevel level = Levels[Level];
			Level++;
			PlayerItems.AddItem(PlayerItems.ExperienceName, level.ExperienceReward, null, false, false);
			PlayerItems.AddItem(PlayerItems.rubyName, level.RubyReward, null, false, false);
			AchievementManager.Instance.Notify();
		}
	}
}
