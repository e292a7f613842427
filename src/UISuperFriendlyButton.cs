/*
 * One quest button labelled from "FB_QUEST_" plus FBType. It shows the reward text and is
 * clickable only while the quest stage is below FBType; otherwise it shows the done flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISuperFriendlyButton : MonoBehaviour
{
    public int FBType;
    public Text buttonText;
    public Text rewardText;
    public Image doneFlag;
    public Button button;

    public void Init(System.Action<int> onClick)
    {
        this.buttonText.text = Language.GetValue("FB_QUEST_" + this.FBType.ToString());
        // Clears old listeners so repeated Init calls never stack callbacks.
        this.button.onClick.RemoveAllListeners();
        // Example: at questStage 2, types 3 and above stay clickable while types 1 and 2 show as
        // done.
        if (Friends.questStage < this.FBType)
        {
            this.rewardText.text = Language.GetValue("FB_REWARD");
            this.rewardText.gameObject.SetActive(true);
            this.doneFlag.gameObject.SetActive(false);
            this.button.onClick.AddListener(() => onClick(this.FBType));
        }
        else
        {
            this.doneFlag.gameObject.SetActive(true);
            this.rewardText.gameObject.SetActive(false);
        }
    }
}
