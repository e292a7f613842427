/*
 * Citizen mob: a click opens its quest view and centres the camera when its state asks for items,
 * and execQuest always succeeds.
 */
using UnityEngine;

public class EntityCitizen : EntityMOBBase {

    public override void OnClick()
    {

        if (currentState.requiredItems.Length > 0)
        {
            GUID.instance.showMobQuest(this);
            IsoCameraMove.SetTarget(transform.position);
        }
    }

    public override bool execQuest(bool firstStart)
    {
        return true;
    }

    public override void ShowMenu()
    {
    }
}
