/*
 * Window listing social quest buttons. On open it wires the close button, rebuilds every button
 * with a callback that passes the button's type to Friends.FBButtonPressed, and disables map
 * control until it closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISuperFriendly : WindowBase
{
    public UISuperFriendlyButton[] buttons;
    public static UISuperFriendly instance;
    public Button CloseButton;
    private System.Action<int> onClick;

    protected override void Awake()
    {
        UISuperFriendly.instance = this;
    }

    public void Init()
    {
        // A single callback shared by all buttons; each button supplies its own type as the
        // argument.
        this.onClick = i => Friends.instance.FBButtonPressed(i);
        foreach (UISuperFriendlyButton button in this.buttons)
            button.Init(this.onClick);
    }

    public override void OnClose()
    {
        base.OnClose();
        Control.Enable();
        this.CloseButton.onClick.RemoveAllListeners();
    }

    public override void OnOpen()
    {
        base.OnOpen();
        this.CloseButton.onClick.AddListener(() => this.Close(false));
        this.Init();
        Control.Disable();
    }
}
