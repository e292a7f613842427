/*
 * A singleton window showing an entity's progress, time left and boost price. It refreshes these
 * every frame and closes itself when progress reaches 100. Init refuses null or finished entities.
 * Opening is gated by the tutorial state, and closing clears the target so Update stops.
 */
using UnityEngine.UI;
using UnityEngine;

public class UIProgress : WindowBase
{
    public Text nameLabel;
    public Text timeLabel;
    public Text costLabel;
    public Button speedUpButton;
    public Image rubyImage;
    #region Private Fields
    private float mProgress;
    #endregion
    public static UIProgress instance;

    #region Public
    public ExpSlider slider;
    /// <summary>
    /// Percent from 0 to 100; the slider gets the same value scaled to 0–1.
    /// </summary>
    public float progress
    {
        get { return mProgress; }
        set
        {
            mProgress = value;
            slider.value = mProgress / 100f;
        }
    }
    #endregion

    EntityBase myTarget;

    public void Init(EntityBase pEntity)
    {
        if (pEntity == null || pEntity.percent >= 100)
        {
            return;
        }
        myTarget = pEntity;
        // Fruit states are titled by the entity's own name; any other state is titled by the state
        // name.
        if (myTarget.currentState.name == "fruit")
        {
            nameLabel.text = Language.GetValue(myTarget.name);
        }
        else
        {

            nameLabel.text = Language.GetValue(myTarget.currentState.name);
        }
        Open();
    }

    public void Update()
    {
        if (myTarget != null)
        {
            timeLabel.text = myTarget.timeToReady();
            progress = myTarget.percent;

            int bPrice = myTarget.boostPrice();
            if (bPrice <= 0)
            {
                costLabel.text = Language.GetValue("FREE");
                rubyImage.enabled = false;
            }
            else
            {
                costLabel.text = bPrice.ToString();
                rubyImage.enabled = true;
            }
            // Closing here clears myTarget through OnClose, so later frames do nothing until Init
            // is called again.
            if (progress >= 100)
            {
                Close();
            }
        }
    }

    protected override bool TryOpen()
    {
        return Traning.IsEnabled(EnableAction.PROGRESS_OPEN, string.Empty);
    }

    public void doBoost()
    {
        if (myTarget)
        {
            myTarget.boost();
        }
        Close();
    }

    public override void OnOpen()
    {
        // Tells the tutorial that an entity timer is being shown.
        Traning.changeState(EnableAction.ENTITY_TIMER_SHOW, null);
        speedUpButton.onClick.AddListener(doBoost);
        Control.Disable();
        base.OnOpen();
    }

    public override void OnClose()
    {
        base.OnClose();
        speedUpButton.onClick.RemoveAllListeners();
        Control.Enable();
        myTarget = null;
    }

    protected override void Awake()
    {
        progress = 0;
        instance = this;
    }
}
