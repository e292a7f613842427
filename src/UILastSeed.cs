/*
 * Confirmation window listing item sprites before an action: init opens it and stores the target
 * in static fields, and onConfirm carries out the stored action and closes. The action is an
 * entity job switch, a mob quest, a supplied callback or, with none of these,
 * UIDeskOrder.runQuest; opening disables Control and closing re-enables it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class UILastSeed : WindowBase
{
    public UIItemsList seeds;
    public Button okButton;
    public Button noButton;
    private static EntityBase myEntity = null;
    private static string newState;

    private static bool noEntity = false;
    private static System.Action acceptAction;

    public static bool confirmed = false;
    public void init(List<string> names, EntityBase pEntity = null, string pState = "")
    {
        Open();
        myEntity = pEntity;
        newState = pState;
        noEntity = pEntity == null;
        acceptAction = null;

        seeds.Clear();
        for(int i=0; i<names.Count;i++)
        {
            (seeds.getElement(i) as UIItemsSprite).Init (Sprites.GetSpriteByName(names[i]));
        }
    }

    public void init(List<string> names, System.Action pAction)
    {
        // Calls the first init, which clears acceptAction, so the callback has to be stored
        // afterwards.
        init(names);
        acceptAction = pAction;
    }

    public void onConfirm()
    {
        // Static flag set true on every confirm; this class never resets it.
        confirmed = true;
        if(noEntity)
        {
            if(acceptAction != null) acceptAction(); else UIDeskOrder.runQuest();
        }
        else if(myEntity.WhoAmI == EntityTypes.MOB)
        {
            myEntity.gameObject.GetComponent<EntityMOBBase>().execQuest(false);
        }
        else
        {
            myEntity.setJob(newState);
        }
        Close(false);
    }
    #region BaseActions
    public override void OnOpen()
    {
        okButton.onClick.AddListener(onConfirm);
        noButton.onClick.AddListener(()=>Close());
        Control.Disable();
        base.OnOpen();
    }
    public override void OnClose()
    {
        okButton.onClick.RemoveAllListeners();
        noButton.onClick.RemoveAllListeners();
        Control.Enable();
        base.OnClose();
    }
    #endregion
}
