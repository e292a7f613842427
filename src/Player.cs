/*
 * Holds the player's experience, level, tutorial step and a few profile flags, and converts them
 * to and from the profile JSON. AddExperience and Unserialize both clamp experience to the last
 * threshold. Both then call UpdateLevel, which recomputes the level, sets the progress bounds in
 * PlayerExperience and runs the level-up reactions.
 */
using UnityEngine;
using System.Collections.Generic;

public delegate void PlayerHandler();

public class Player : MonoBehaviour {
    public static PlayerHandler ExperienceChangeEvent;
    public static PlayerHandler LevelUpEvent;
    
    public int experience;
    public int level;
    public int tutstep = 0;
    public int questGenNum = 0;
    public static Player instance;
    public string serializedProfile = string.Empty;

    public static int version;
	public string lastScene; 

	public static int BonusDayNo = 0;
	public static string lastBonusDay = "";

    public static bool needLike = true;
    
    public void Awake() {
        instance = this;
    }

    /// <summary>
    /// Once the level reaches the last table index, it is no longer recomputed. At the cap, the bar
    /// bounds are set to the last two thresholds, so the table needs at least two entries.
    /// </summary>
    public static void UpdateLevel()
    {
        int oldlevel = instance.level;
        if (oldlevel < PlayerExperience.instance.types.Length - 1)  instance.level = PlayerExperience.GetLevel(instance.experience);
        if (instance.experience >= PlayerExperience.instance.types[PlayerExperience.instance.types.Length - 1].experience)
        {
            instance.experience = PlayerExperience.instance.types[PlayerExperience.instance.types.Length - 1].experience;
            PlayerExperience.maxExp = PlayerExperience.instance.types[PlayerExperience.instance.types.Length - 1].experience;
            PlayerExperience.minExp = PlayerExperience.instance.types[PlayerExperience.instance.types.Length - 2].experience;
        }

        // Skipped when the old level is 0, as after loading a profile without a level field, and
        // also skipped before the profile has loaded.
        if (oldlevel != instance.level && oldlevel > 0 && Profile.loaded)
        {
            UIManager.Instance.OpenWindow<UILevelUp>();
            FestivalManager.Current.GenerateItems(true);
            instance.questGenNum = 0;
            Quests.fillQuests(false);
            foreach (Section _sect in Sections.instance.GetComponentsInChildren<Section>())
            {
                _sect.CheckCollider();
            }

			Mimenia.SDK.BannerRouter.BannerRouter.SetEvent(Mimenia.SDK.BannerRouter.RouterEvent.LEVEL, instance.level.ToString());
        }
        ExperienceChangeEvent();
    }

    public static void wasLevelUp()
    {
        if (LevelUpEvent != null) LevelUpEvent();
    }

    public static void AddExperience(int amount)
    {
        instance.experience += amount;
        if (instance.experience >= PlayerExperience.instance.types[PlayerExperience.instance.types.Length - 1].experience)
        {
            instance.experience = PlayerExperience.instance.types[PlayerExperience.instance.types.Length - 1].experience;
        }
        UpdateLevel();
    }

    public static void Unserialize() {
		JSONObject profile = new JSONObject(instance.serializedProfile);

        if (profile.HasField("experience")) {
            instance.experience = (int)profile.GetField("experience").n;
        }
        else {
            instance.experience = 0;
        }

        // Presence alone sets needLike. Serialize writes the field only while it is true, so the
        // flag survives a save and load.
        needLike = profile.HasField("needLike");

        if (profile.HasField("version"))
            version=(int)profile.GetField("version").n;
        else
            version = 0;

        if (profile.GetField("level") != null) {
			instance.level = (int)profile.GetField("level").n;
		}
		else {
			instance.level = 0;
		}

		// Story quest progress comes from sq_ keys only when StoryList has no data of its own; a
		// sq_seen_ key marks a quest as seen by its presence alone.
		if(StoryList.serializedData == string.Empty)
		{
			foreach (KeyValuePair<string,StoryQuest> sq in StoryList.instance.Quests)
			{
				if(profile.GetField("sq_"+sq.Key) != null)
				{
					sq.Value.isComplete = (int)profile.GetField("sq_"+sq.Key).n;
				}
				if(profile.GetField("sq_seen_"+sq.Key)!= null)
				{
					sq.Value.seen = true;
				}

			}
		}

        // Must run before tutstep is read, because the tutorial step is kept only below level 7.
        UpdateLevel();

		if (profile.GetField("tutstep")!=null && instance.level < 7) {
			instance.tutstep=(int)profile.GetField("tutstep").n;
		} else {
			instance.tutstep=0;
		}

        if (profile.GetField("qgennum") != null)
        {
            instance.questGenNum = (int)profile.GetField("qgennum").n;
        }
        else {
            instance.questGenNum = 0;
        }

        // Only switches training on; nothing here turns it off.
        if (instance.tutstep > 0 || instance.level<4) 
		{                                               
			Traning.Active=true;
		}
      
		if (profile.GetField("scene")!= null) {
			instance.lastScene=profile.GetField("scene").str;
		}else
		{
			instance.lastScene="start";
		}

		// The bonus-day values keep their current values when the fields are missing.
		if(profile.HasField("BONUSDAY"))
		{
			lastBonusDay = profile.GetField("BONUSDAY").str;
		}

		if(profile.HasField("BONUSDAYNO"))
		{
			BonusDayNo = (int)profile.GetField("BONUSDAYNO").n;
		}

		if (instance.experience >= PlayerExperience.instance.types[PlayerExperience.instance.types.Length - 1].experience)
		{
			instance.experience = PlayerExperience.instance.types[PlayerExperience.instance.types.Length - 1].experience;
		}


		if(BGObjects.instance)
		{
			BGObjects.resetSmoke();
		}
    }

    public static string Serialize() {
		// Incremented on every save, so two calls yield different versions.
		version++;
        JSONObject json=new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("experience",instance.experience);
        json.AddField("level",instance.level);
		json.AddField("BONUSDAY",lastBonusDay);

		json.AddField("BONUSDAYNO",BonusDayNo);

        json.AddField("qgennum", instance.questGenNum);
        // Written only when positive; a missing tutstep loads as 0.
        if(instance.tutstep>0) json.AddField("tutstep",instance.tutstep);
        
        json.AddField("version",version);
        if (needLike) json.AddField("needLike", 1);
        instance.serializedProfile = json.print();
        return instance.serializedProfile;
    }

    /// <summary>
    /// Opens the store page for Game.storePlace and clears needLike, so later saves omit that
    /// field.
    /// </summary>
    public void DoRate()
    {
        Application.OpenURL("market://details?id=" + Game.storePlace);
        needLike = false;
    }
}
