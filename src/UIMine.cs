/*
 * Repair window that shows the resources, coin cost and time needed to move an entity into a named
 * state. Init opens the window, unmutes the entity's sound and calls Refresh, which starts
 * loadItems to fill one buy button per non-coin item, one per frame. OK runs Repair, which pays
 * and switches state or opens the missing-resources window; the window closes either way.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class UIMine : WindowBase {
	
	public static UIMine instance;
	
	public UIItemsList Items;
	public Text coinLabel;
	public Text timeLabel;
	public Button OkButton;
	public Button CloseButton;
	
	string newName;
	
	EntityBase myEntity;
	
	public void Init(EntityBase pEntity, string pNewName)
	{
		myEntity = pEntity;
		Open();
		if (myEntity.GetComponent<AudioSource>())
		{
			myEntity.GetComponent<AudioSource>().mute = false;
		}
		// An empty name keeps the state name from the previous Init.
		if (!string.IsNullOrEmpty(pNewName))
		{
			newName = pNewName;
		}
		Refresh();
	}

	private IEnumerator loadItems(EntityStateType newState)
    {
        int cnt = 0;
	    foreach (ItemPrice price in newState.requiredItems)
	    {
	        // Coin goes to coinLabel instead of a slot, so slot indexes count only non-coin items;
	        // Refresh is handed to each buy button as its callback.
	        if (price.typeName != "coin")
	        {
	            ((UIItemsBuyButton)Items.getElement(cnt)).Init(price.typeName, price.count, Refresh);
                cnt++;
	            yield return null;
	        }
	        else
	        {
                coinLabel.text = price.count.ToString();
            }
	    }
	    yield return null;
	}
	
	private void Refresh()
    {
        EntityStateType newState = myEntity.GetStateByName(newName);
        if (newState != null)
        {
            // Stops a fill still running from an earlier Refresh before starting a new one;
            // nothing changes if the state is not found.
            StopAllCoroutines();
            timeLabel.text = Clocks.secToStr(newState.timer);
            StartCoroutine(loadItems(newState));
        }
	}
	
	public void Repair()
    {
        EntityStateType newState = myEntity.GetStateByName(newName);

        if (PlayerItems.Enough(newState.requiredItems))
        {
            PlayerItems.pay(newState.requiredItems, myEntity.gameObject);
            myEntity.ChangeState(newName);
            Sections.changed = true;
        }
        else
        {
            // Repair itself is passed as the callback to the missing-resources window.
            UIManager.Instance.GetWindow<UINeedResources>().MainInit(newState.requiredItems, Repair, null, true, "NAWINDOW", UINeedResources.TextTag(myEntity), "NAWBUTTON");
        }

        Close();
	}
	
	public override void OnOpen()
	{
		Control.Disable();
		Traning.changeState(EnableAction.UI_OPEN, null);
		OkButton.onClick.AddListener(Repair);
		CloseButton.onClick.AddListener(delegate() { Close(); } );
	}
	
	public override void OnClose()
    {
        OkButton.onClick.RemoveAllListeners();
        CloseButton.onClick.RemoveAllListeners();

        Control.Enable();
    }
	
	protected override void Awake()
	{
		instance = this;
		base.Awake();
	}
}
