/*
 * Wharf status window showing the time to arrival or departure, progress, boost price and the list
 * of visitors. Prepare hides the boost button while a task runs, starts a per-frame refresh
 * coroutine and fills one grid item per mob. Clicking a visitor focuses the camera on its entity
 * and closes the window. Boost closes the window and then calls EntityWharf.boost.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIWharf : WindowBase
{
    public ExpSlider slider;
    public Text timeLabel;
    public Text costLabel;
    public Text textLabel;
    public Image rubyIcon;
    public Button boostButton;
    public Button closeButton;
    public UIItemsList Items;

    public void Prepare()
    {
        if (EntityWharf.instance.isTask)
            this.boostButton.gameObject.SetActive(false);
        else
            this.boostButton.gameObject.SetActive(true);
        this.StartCoroutine(this.SetTime());
        this.Items.Clear(0);
        int index = 0;
        foreach (MobItem mob in EntityWharf.instance.mobs)
        {
            var element = this.Items.getElement(index, true) as UIWharfItem;
            // TaskDone is asked by the mob's position in the list, which is also its grid slot.
            element.Init(EntityWharf.TaskDone(index), mob, this.OnTouristClick);
            ++index;
        }
    }

    private void OnTouristClick(EntityBase myEntity)
    {
        // A null entity only closes the window, without moving the camera.
        if (myEntity != null)
            IsoCameraMove.SetTarget(myEntity.texturedObject, true, false);
        this.Close(false);
    }

    private IEnumerator SetTime()
    {
        // Refreshes every frame while the component stays enabled.
        while (this.enabled)
        {
            this.timeLabel.text = EntityWharf.instance.timeToReady();
            EntityWharf.instance.timeToReady();
            // percent is on a 0 to 100 scale; 45 becomes a slider value of 0.45.
            this.slider.value = EntityWharf.instance.percent / 100f;
            int price = EntityWharf.instance.boostPrice();
            this.costLabel.text = price.ToString();
            // A price of zero shows the FREE text and hides the ruby icon; the icon's enabled
            // state is written only when it changes.
            if (price == 0)
            {
                this.costLabel.text = Language.GetValue("FREE");
                if (this.rubyIcon.enabled)
                    this.rubyIcon.enabled = false;
            }
            else if (!this.rubyIcon.enabled)
                this.rubyIcon.enabled = true;
            yield return null;
        }
    }

    public override void OnOpen()
    {
        // The text says time to escape while a task runs, otherwise time to arrive.
        this.textLabel.text = !EntityWharf.instance.isTask ? Language.GetValue("TIME_TO_ARRIVE") : Language.GetValue("TIME_TO_ESCAPE");
        this.closeButton.onClick.AddListener(() => this.Close(false));
        this.boostButton.onClick.AddListener(this.DoBoost);
        this.Prepare();
        Control.Disable();
        base.OnOpen();
    }

    public override void OnClose()
    {
        this.closeButton.onClick.RemoveAllListeners();
        this.boostButton.onClick.RemoveAllListeners();
        Control.Enable();
        base.OnClose();
    }

    private void DoBoost()
    {
        this.Close(false);
        EntityWharf.instance.boost();
    }
}
