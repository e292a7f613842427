/*
 * Visitor entry in the wharf list. It shows the mob's sprite named with a "_small" suffix and a
 * done mark, and only when the item has a mob does a click pass that mob to the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIWharfItem : UIItemsSprite
{
    public Image taskDone;
    public Button button;
    private EntityBase myEntity;

    public void Init(bool done, MobItem entity, System.Action<EntityBase> click)
    {
        this.Init(Sprites.GetSpriteByName(entity.name + "_small"));
        this.taskDone.enabled = done;
        // Removing listeners first keeps a reused element from firing a previous visitor's
        // handler.
        this.button.onClick.RemoveAllListeners();
        if (entity.mob == null)
            return;
        this.button.onClick.AddListener(() => Extensions.Execute<EntityBase>(click, entity.mob));
    }
}
