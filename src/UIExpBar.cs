/*
 * Shows the player's experience as a slider fill, an experience text and a level number. It
 * refreshes once in Start and again on every Player.ExperienceChangeEvent, and instance points to
 * the last bar that woke.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIExpBar : MonoBehaviour
{
    public static UIExpBar instance;
    public ExpSlider Fill;
    public Text expLabel;
    public Text levelLabel;

    private float mProgress;

    private void Awake()
    {
        instance = this;
        Player.ExperienceChangeEvent += OnExperienceChange;
    }

    private void Start()
    {
        OnExperienceChange();
    }

    private void OnDestroy()
    {
        // Unsubscribes so the static event stops calling a bar that has been destroyed.
        Player.ExperienceChangeEvent -= OnExperienceChange;
    }

    private void OnExperienceChange()
    {
        progress = PlayerExperience.GetProgress(Player.instance.experience);
        expLabel.text = PlayerExperience.getLabel(Player.instance.experience);
        levelLabel.text = Player.instance.level.ToString();
    }

    public float progress
    {
        get
        {
            return mProgress;
        }
        set
        {
            mProgress = value;
            // Progress is a percent, so a progress of 40 fills the slider to 0.4.
            Fill.value = value / 100.0f;
        }
    }
}
