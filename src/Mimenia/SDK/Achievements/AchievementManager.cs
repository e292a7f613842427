namespace Mimenia.SDK.Achievements
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Holds the achievements listed in the "achievements" table (name, event, then the targets,
	/// experience and ruby rewards of each level as comma lists) and counts their progress from the
	/// game's events: "QUEST" for delivered orders, "MOB" for served visitors, "TOURIST" for served
	/// tourists, any other event name for that item gained.
	/// </summary>
	public class AchievementManager
	{
		public static AchievementManager Instance = new AchievementManager();
		public static string SerializedData = string.Empty;

		public int AppearLevel;
		public List<Achievement> Achievements = new List<Achievement>();

		public AchievementManager()
		{
			List<string> lines = Tables.GetTable("achievements").lines;
			AppearLevel = int.Parse(lines[0].Split('\t')[1]);
			for (int i = 1; i < lines.Count; i++)
			{
				string[] cells = lines[i].Split('\t');
				if (cells.Length < 5)
				{
					continue;
				}
				var achievement = new Achievement { Name = cells[0], Event = cells[1] };
				string[] targets = cells[2].Split(','), exp = cells[3].Split(','), ruby = cells[4].Split(',');
				for (int l = 0; l < targets.Length; l++)
				{
					achievement.Levels.Add(new AchievementLevel { Target = float.Parse(targets[l]), ExperienceReward = int.Parse(exp[l]), RubyReward = int.Parse(ruby[l]) });
				}
				Achievements.Add(achievement);
			}
			Quests.QuestDoneEvent += obj => AddProgress("QUEST", 1);
			EntityMOB.QuestDoneEvent += obj => AddProgress("MOB", 1);
			EntityTourist.QuestDoneEvent += obj => AddProgress("TOURIST", 1);
			PlayerItems.ItemUpdatedExtendedEvent += (name, count, obj) => { if (count > 0) AddProgress(name, count); };
		}

		public void AddProgress(string pEvent, int pCount)
		{
			if (!Profile.MyFarm)
			{
				return;
			}
			foreach (Achievement achievement in Achievements)
			{
				if (achievement.Event == pEvent && !achievement.Finished)
				{
					achievement.Progress += pCount;
				}
			}
			Notify();
		}

		public int GetDoneAchievementsCount()
		{
			int count = 0;
			foreach (Achievement achievement in Achievements)
			{
				count += achievement.Level;
			}
			return count;
		}

		/// <summary>
		/// Shows on the home the medal of the highest level whose reward waits to be claimed.
		/// </summary>
		public void Notify()
		{
			int best = -1;
			foreach (Achievement achievement in Achievements)
			{
				if (achievement.Done)
				{
					best = Mathf.Max(best, achievement.Level);
				}
			}
			if (EntityHome.Instance != null)
			{
				EntityHome.Instance.NotifyAchievement(best);
			}
		}

		public void Deserialize()
		{
			JSONObject data = new JSONObject(string.IsNullOrEmpty(SerializedData) ? "{}" : SerializedData);
			foreach (Achievement achievement in Achievements)
			{
				achievement.Progress = 0;
				achievement.Level = 0;
				if (data.HasField(achievement.Name))
				{
					JSONObject saved = data.GetField(achievement.Name);
					achievement.Progress = saved.GetField("p").n;
					achievement.Level = (int)saved.GetField("r").n;
				}
			}
			Notify();
		}

		public string Serialize()
		{
			JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
			foreach (Achievement achievement in Achievements)
			{
				JSONObject saved = new JSONObject(JSONObject.Type.OBJECT);
				saved.AddField("p", achievement.Progress);
				saved.AddField("r", achievement.Level);
				data.AddField(achievement.Name, saved);
			}
			SerializedData = data.print();
			return SerializedData;
		}
	}
}
