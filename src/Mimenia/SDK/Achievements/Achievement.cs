namespace Mimenia.SDK.Achievements
{
	using System.Collections.Generic;

	/// <summary>
	/// A counter with up to three levels. Level is the number of levels reached; the reward of each
	/// reached level is claimed separately, so Rewarded trails Level until GetReward catches up.
	/// </summary>
	public class Achievement
	{
		public string Name;
		public string Event;
		public List<AchievementLevel> Levels = new List<AchievementLevel>();
		public float Progress;
		public int Rewarded;

		public int Level
		{
			get
			{
				int level = 0;
				while (level < Levels.Count && Progress >= Levels[level].Target)
				{
					level++;
				}
				return level;
			}
		}

		public bool Finishded
		{
			get { return Level >= Levels.Count; }
		}

		public bool Done
		{
			get { return Level > 0; }
		}

		public bool RewardDone
		{
			get { return Rewarded >= Level; }
		}

		public float MaxProgress
		{
			get { return Levels[Finishded ? Levels.Count - 1 : Level].Target; }
		}

		/// <summary>
		/// Reached levels plus the share of the next one, as a part of all levels.
		/// </summary>
		public float PartCompleted
		{
			get
			{
				if (Finishded)
				{
					return 1f;
				}
				float from = Level > 0 ? Levels[Level - 1].Target : 0f;
				return (Level + (Progress - from) / (MaxProgress - from)) / Levels.Count;
			}
		}

		public void GetReward()
		{
			if (RewardDone)
			{
				return;
			}
			AchievementLevel level = Levels[Rewarded];
			Rewarded++;
			PlayerItems.AddItem(PlayerItems.ExperienceName, level.ExpirienceReward, null, false, false);
			PlayerItems.AddItem(PlayerItems.rubyName, level.RubyReward, null, false, false);
			AchievementManager.Instance.Notify();
		}
	}
}
