/*
 * Shows one achievement: its name and description from localisation keys, three medals, the reward
 * for the next level, and either a claim button or a progress bar. GetReward claims the reward,
 * redraws this line and re-runs the whole window's Init, which re-sorts every line.
 */
using Mimenia.SDK.Achievements;
using UnityEngine;
using UnityEngine.UI;

public class UIAchievementLine : UIItems
{
    public Text NameLabel;
    public Text DescriptionLabel;
    public Image Icon;
    public Button GetRewardButton;
    public Text progressText;
    public ExpSlider slider;
    public Sprite achievementIconDefault;
    public Text LabelExp;
    public Text LabelRuby;

    private Achievement _myAchievement;

    public Image[] medals = new Image[3];
    public Sprite[] medalsSprite = new Sprite[4];

    public void Init(Achievement achievement)
    {
        _myAchievement = achievement;

        // Medal i uses its own sprite once the achievement is finished or Level exceeds i,
        // otherwise the fourth sprite; e.g. Level 2 earns medals 0 and 1 and gives medal 2
        // medalsSprite[3].
        for (int i = 0; i <= medals.Length - 1; i++)
        {
            if(_myAchievement.Finished || _myAchievement.Level > i)
            {
                medals[i].sprite = medalsSprite[i];
            }
            else
            {
                medals[i].sprite = medalsSprite[3];
            }
        }

        // Past the last level there is no next reward, so the reward labels are left unchanged.
        if(_myAchievement.Level < _myAchievement.Levels.Count)
        {
            LabelExp.text = _myAchievement.Levels[_myAchievement.Level].ExperienceReward.ToString();
            LabelRuby.text = _myAchievement.Levels[_myAchievement.Level].RubyReward.ToString();
        }

        NameLabel.text = Language.GetValue(achievement.Name);
        DescriptionLabel.text = Language.GetValue(achievement.Name + "_DESCRIPTION");

        if (Done())
        {
            GetRewardButton.gameObject.SetActive(true);
        }
        else
        {
            GetRewardButton.gameObject.SetActive(false);
            if (_myAchievement.Finished)
            {
                // Hides the bar's parent so the bar and its text disappear together.
                slider.transform.parent.gameObject.SetActive(false);
                return;
            }
            slider.transform.parent.gameObject.SetActive(true);

            float progress = _myAchievement.Progress;
            float maxProgress = _myAchievement.MaxProgress;

            progressText.text = string.Format("{0}/{1}", progress, maxProgress);
            // Both values are floats, so 3 of 10 gives 0.3 rather than integer 0.
            slider.value = progress / maxProgress;
        }
    }

    public void GetReward()
    {
        if(Done())
        {
            _myAchievement.GetReward();
            Init(_myAchievement);
            UIAchievement.Instance.Init();
        }
    }

    /// <summary>
    /// True only while the achievement is done but its reward is not yet taken; it drives the
    /// button and guards GetReward.
    /// </summary>
    public bool Done()
    {
        return _myAchievement.Done && !_myAchievement.RewardDone;
    }

    public void Awake()
    {
        // Registered once per line object, so re-running Init does not stack listeners.
        GetRewardButton.onClick.AddListener(GetReward);
    }
}
