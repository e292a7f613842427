/*
 * Yes/no prompt that runs a required callback on OK and an optional one on Cancel. init opens the
 * window and then stores the text and callbacks. The buttons have listeners only while the window
 * is open, and map control is disabled meanwhile.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIVote : WindowBase
{
    public static UIVote instance;
    public static bool wasLikeReq;
    public Text text;
    public Button okButton;
    public Button noButton;
    private System.Action clicker;
    private System.Action canceler;

    protected override void Awake()
    {
        UIVote.instance = this;
        base.Awake();
        // Assigned after base.Awake, so this setting is the one kept.
        this.Settings = WindowBase.WindowSettings.ManualCloseOnly;
    }

    public void init(string pText, System.Action byClick, System.Action byCancel = null)
    {
        // The callbacks are stored after opening; they are read only later, when a button is
        // clicked.
        this.Open();
        this.clicker = byClick;
        this.canceler = byCancel;
        this.text.text = pText;
    }

    public override void OnOpen()
    {
        this.okButton.onClick.AddListener(this.Ok);
        this.noButton.onClick.AddListener(this.Cancel);
        Control.Disable();
        base.OnOpen();
    }

    public override void OnClose()
    {
        this.okButton.onClick.RemoveAllListeners();
        this.noButton.onClick.RemoveAllListeners();
        Control.Enable();
        base.OnClose();
    }

    public void Ok()
    {
        // OK closes first and then calls clicker, which must not be null; Cancel calls canceler
        // first and closes afterwards.
        this.Close(false);
        this.clicker();
    }

    public void Cancel()
    {
        if (this.canceler != null)
            this.canceler();
        this.Close(false);
    }
}
