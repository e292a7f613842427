/*
 * Fills the achievements window with one line per achievement, ordered from most to least
 * completed, and shows an overall count of earned levels. Opening disables Control, wires the
 * close button and runs Init. Init starts a coroutine that sorts once and then fills one pooled
 * line per frame, while the progress label is set straight away. Closing re-enables Control and
 * drops the close listener, so a later open does not add a second one.
 */
using Mimenia.SDK.Achievements;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIAchievement : WindowBase
{
    public UIItemsList ItemsList;
    public Text ProgressLabel;
    public Button CloseButton;

    /// <summary>
    /// Set in Awake so each achievement line can refresh the whole window after its reward is
    /// claimed.
    /// </summary>
    public static UIAchievement Instance;

    protected override void Awake()
    {
        Instance = this;
    }

    public IEnumerator OrderAchievements()
    {
        int i = 0;
        var achievements = GetSortedAchievements();
        // Waits one frame before filling lines, then yields after each line, spreading the work
        // over frames.
        yield return null;
        foreach (var achievement in achievements)
        {
            (ItemsList.getElement(i, true) as UIAchievementLine).Init(achievement);
            i++;
            yield return null;
        }
    }

    /// <summary>
    /// Bubble sort, descending by PartCompleted, on a copied array so the manager's list keeps its
    /// order; e.g. 0.2, 0.9, 0.5 comes out as 0.9, 0.5, 0.2, and equal values never swap.
    /// </summary>
    public Achievement[] GetSortedAchievements()
    {
        var sortedAchievements = AchievementManager.Instance.Achievements.ToArray();

        for (int step = 0; step < sortedAchievements.Length; ++step)
        {
            for (int i = 0; i < sortedAchievements.Length - step-1; ++i)
            {
                if(sortedAchievements[i].PartCompleted < sortedAchievements[i + 1].PartCompleted)
                {
                    Achievement temp = sortedAchievements[i];
                    sortedAchievements[i] = sortedAchievements[i + 1];
                    sortedAchievements[i + 1] = temp;
                }
            }
        }
        return sortedAchievements;
    }

    public string GetProgress()
    {
        int doneCount = AchievementManager.Instance.GetDoneAchievementsCount();
        // Three per achievement, matching the three medals each line shows.
        int total = AchievementManager.Instance.Achievements.Count * 3;
        return string.Format("{0}: {1}/{2}", Language.GetValue("DONE"), doneCount, total);
    }

    public void Init()
    {
        StartCoroutine(OrderAchievements());
        ProgressLabel.text = GetProgress();
    }

    public override void OnOpen()
    {
        Control.Disable();
        Init();
        CloseButton.onClick.AddListener(() => Close(false));
        base.OnOpen();
    }

    public override void OnClose()
    {
        Control.Enable();
        CloseButton.onClick.RemoveAllListeners();
        base.OnClose();
    }
}
