/*
 * Level table: each ExperienceType holds a level's experience threshold and rewards.
 * PlayerExperience maps experience to a level and keeps the current level's bounds in maxExp and
 * minExp for the progress label and bar.
 */
using UnityEngine;

[System.Serializable]
public class ExperienceType
{
    public int experience = 100;
    public ItemPrice[] Bonus;
    public float challengeChance = 0.05f;
    public QuestType[] premadeQuests;
    public int tutorialQuests;
    public int easyQuests;
}

public class PlayerExperience : MonoBehaviour {
    public ExperienceType[] types;
    public static PlayerExperience instance;

    public static int maxExp = 0;
    public static int minExp = 0;

    public void Awake() {
        instance = this;
    }

    /// <summary>
    /// Takes the first threshold above the experience, or the last entry, and stores the bounds as
    /// a side effect. With thresholds 100, 300, 600: 250 gives level 1 with bounds 100–300, 50
    /// gives index 0 raised to level 1 with bounds 0–100, and 700 gives level 2.
    /// </summary>
    public static int GetLevel(int experience) {
        int level = 0;
        for (int i = 0; i < instance.types.Length; i++) {
            if (instance.types[i].experience > experience ||
                i == instance.types.Length - 1) {
                level = i; maxExp = instance.types[i].experience;
                if (i > 0) minExp = instance.types[i - 1].experience; else minExp = 0;
                break;
            }
        }
        if (level >= instance.types.Length) level = instance.types.Length - 1;
        if (level == 0) level = 1;
        return level;
    }
    public static ItemPrice[] getBonus(int pLevel)
    {
        // Level n reads entry n - 1; levels past the table get null.
        if (pLevel - 1 < instance.types.Length)
            return instance.types[pLevel-1].Bonus;
        else
            return null;
    }
    public static string getLabel(int exp) {
        if (Player.instance == null || instance == null) return string.Empty;
        if (Player.instance.level < instance.types.Length - 1)
        {
            int gained = exp - minExp;
            return gained.ToString() + " / " + (maxExp - minExp).ToString();
        }
        else
            return "Max";
    }
    /// <summary>
    /// Percent through the current bounds: 250 between 100 and 300 gives 75.
    /// </summary>
    public static float GetProgress(int experience) {
        return (float)(experience - minExp) / (maxExp - minExp) * 100;
    }
    public static int tillLevelUp
    {
        get
        {
            if (Player.instance.level < instance.types.Length - 1)
                return maxExp - Player.instance.experience;
            else
                return 0;
        }
    }
}
