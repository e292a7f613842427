/*
 * Shows a quest's remaining cooldown and its gem price, refreshed once a second by a coroutine.
 * The button spends gems through UIDeskOrder.SpeedUpCoolDown. When the price reaches zero or less,
 * it stops updating and makes the desk refill its stickers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIDeskOrderTimer : MonoBehaviour
{
    public QuestType myQuest;

    [SerializeField]
    Text timer;
    [SerializeField]
    Text label;
    [SerializeField]
    Text price;
    [SerializeField]
    UnityEngine.UI.Button speedUpButton;
    [SerializeField]
    ExpSlider slider;

    public bool Active
    {
        set
        {
            gameObject.SetActive(value);
        }
    }

    void Awake()
    {
        speedUpButton.onClick.AddListener(OnSpeedUpClick);
    }

    public void Init(QuestType myQuest)
    {
        this.myQuest = myQuest;
        label.text = Language.GetValue("CAR_COOLDOWN", " ");
        StartCoroutine(UpdateData());
    }

    void SetProgress()
    {
        int costInGems = UIDeskOrder.SpeedUpPrice(myQuest);
        // At zero price the texts are not written; the refill rebuilds the stickers and the
        // selection instead.
        if(costInGems <= 0)
        {
            StopAllCoroutines();
            UIDeskOrder.instance.FillQuests();
            return;
        }
        // The remaining time is coolDown minus Clocks.time, formatted by Clocks.secToStr.
        timer.text = Clocks.secToStr(myQuest.coolDown - Clocks.time);
        price.text = costInGems.ToString();
    }

    IEnumerator UpdateData()
    {
        var sec = new WaitForSeconds(1);
        // The loop runs while the component is enabled and ticks once per second from a single
        // cached WaitForSeconds.
        while (enabled)
        {
            SetProgress();
            yield return sec;
        }
    }

    void OnSpeedUpClick()
    {
        UIDeskOrder.instance.SpeedUpCoolDown(myQuest);
    }
}
