/*
 * Reward notice for the wharf. Both the close and take buttons only close the window, and OnClose
 * grants the wharf reward, so either button claims it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWharfGift : WindowBase
{
    public Button closeButton;
    public Button takeButton;

    public override void OnOpen()
    {
        this.closeButton.onClick.AddListener(() => this.Close(false));
        this.takeButton.onClick.AddListener(() => this.Close(false));
        Control.Disable();
        base.OnOpen();
    }

    public override void OnClose()
    {
        this.closeButton.onClick.RemoveAllListeners();
        this.takeButton.onClick.RemoveAllListeners();
        Control.Enable();
        EntityWharf.instance.GetReward();
        base.OnClose();
    }
}
