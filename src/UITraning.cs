/*
 * Tutorial dialog with a character, text and a next button. OnOpen starts a coroutine that waits
 * for the next button to become active, pauses half a second and points an arrow at it. It also
 * starts the character's animation loop and wires the next button. A click reports TRANING_OK to
 * Traning and then runs the optional nextButtonClick callback, which OnClose clears.
 * SetWindowsPosition moves the panel to a screen corner and mirrors the background and parrot on
 * the right-hand corners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITraning : WindowBase
{
    [SerializeField]private RectTransform panel;
    [SerializeField] private Transform bg;
    [SerializeField] private RectTransform frame;
    [SerializeField]  private Transform parrot;
    public Text UItext;
    public UnityEngine.Animator mob;
    public List<string> animations = new List<string>();
    [SerializeField]
    private GameObject Button;
    public Button nextButton;
    public GameObject CarBut;
    public GameObject SpeedBut;
    public GameObject FactorySpeedUp;
    private System.Action nextButtonClick;
    private Vector2 bgScale;
    private Vector2 pivotFrame;
    private Vector2 anchorPanel;

    private IEnumerator WaitButtonActive()
    {
        while (true)
        {
            // Polls every frame; after one arrow is shown the coroutine ends.
            if (nextButton.gameObject.activeInHierarchy)
            {
                yield return new WaitForSeconds(0.5f);
                List<Vector3> coords = new List<Vector3>();
                // The arrow targets the Button object of the window held by
                // GUID.instance.traningWindow.
                coords.Add(TArrow.WorldToScreenCoord(GUID.instance.traningWindow.Button.transform.position));
                TArrow.PlayAnim(coords, TAroowPos.right);
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Hides or shows the button; showing it also points the arrow at it at once.
    /// </summary>
    public void SetButtonActive(bool en = false)
    {
        this.Button.SetActive(en);
        if (!en)
            return;
        List<Vector3> coords = new List<Vector3>();
        coords.Add(TArrow.WorldToScreenCoord(GUID.instance.traningWindow.Button.transform.position));
        TArrow.PlayAnim(coords, TAroowPos.right);
    }

    public override void OnClose()
    {
        this.nextButton.onClick.RemoveAllListeners();
        this.nextButtonClick = null;
        base.OnClose();
    }

    public override void OnOpen()
    {
        this.StartCoroutine(this.WaitButtonActive());
        this.PlayMobAnim();
        this.nextButton.onClick.AddListener(this.NextButtonClick);
        base.OnOpen();
    }

    public void NextButtonClick()
    {
        Control.GUIClick = true;
        Traning.changeState(EnableAction.TRANING_OK, null);
        // The callback is optional; the training state change above happens either way.
        if (this.nextButtonClick == null)
            return;
        this.nextButtonClick();
    }

    public void faceInit(string charName)
    {
    }

    public static void SetWindowsPosition(UITraning.TutorialPosition pos)
    {
        GUID.instance.traningWindow.SetPosition(pos);
    }

    /// <summary>
    /// Builds a Rect from the corner position and size and passes it to the highlight controller.
    /// </summary>
    public static void ShowPlace(Vector2 position, Vector2 size)
    {
        HighlightController.Instance.ShowHighlight(new Rect(position, size));
    }

    /// <summary>
    /// Each corner sets the panel's pivot and anchors to that corner and the frame's pivot and
    /// anchors to the middle of its left or right edge. Example: TopRight gives the panel (1, 1),
    /// the frame (1, 0.5), and the background and parrot a scale of (-1, 1).
    /// </summary>
    private void SetPosition(UITraning.TutorialPosition pos)
    {
        switch (pos)
        {
            case UITraning.TutorialPosition.TopLeft:
                this.bgScale.Set(1f, 1f);
                this.anchorPanel.Set(0.0f, 1f);
                this.pivotFrame.Set(0.0f, 0.5f);
                break;
            case UITraning.TutorialPosition.TopRight:
                this.bgScale.Set(-1f, 1f);
                this.anchorPanel.Set(1f, 1f);
                this.pivotFrame.Set(1f, 0.5f);
                break;
            case UITraning.TutorialPosition.BottomLeft:
                this.bgScale.Set(1f, 1f);
                this.anchorPanel.Set(0.0f, 0.0f);
                this.pivotFrame.Set(0.0f, 0.5f);
                break;
            case UITraning.TutorialPosition.BottomRight:
                this.bgScale.Set(-1f, 1f);
                this.anchorPanel.Set(1f, 0.0f);
                this.pivotFrame.Set(1f, 0.5f);
                break;
        }
        // A value not covered by the switch leaves the previous vectors, so the last corner is
        // applied again.
        this.frame.pivot = this.pivotFrame;
        this.frame.anchorMin = this.pivotFrame;
        this.frame.anchorMax = this.pivotFrame;
        this.panel.pivot = this.anchorPanel;
        this.panel.anchorMin = this.anchorPanel;
        this.panel.anchorMax = this.anchorPanel;
        this.bg.localScale = this.bgScale;
        this.parrot.localScale = this.bgScale;
    }

    /// <summary>
    /// Cycles through the animations forever, switching instantly and holding each one for 3
    /// seconds.
    /// </summary>
    public IEnumerator PlayAnim()
    {
        while (true)
        {
            foreach (string view in this.animations)
            {
                this.mob.CrossFade(view, 0.0f);
                yield return new WaitForSeconds(3f);
            }
        }
    }

    private void PlayMobAnim()
    {
        // With an empty list the loop in PlayAnim would never yield, so it is started only when
        // there is at least one animation.
        if (this.mob == null || this.animations.Count == 0)
            return;
        this.StartCoroutine(this.PlayAnim());
    }

    public enum TutorialPosition
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
    }
}
