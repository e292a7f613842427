/*
 * Level-up window that grants the new level's rewards and shows them. OnOpen wires the buttons and
 * blocks game input. It adds the level's bonus items, plus one ruby when connectionValid is true,
 * then starts init. init sets up the login button and post checkbox, then fills the labels and
 * item slots over several frames. OnClose removes the button wiring, shortens running garden-bed
 * timers and reports the level. It then posts or sends the score and re-enables input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UILevelUp : WindowBase
{
    public UIItemsList items;
    public Text levelName;

    public Text coinBonus;
    public Text rubyBonus;

    public CheckBoxButton checker;
    public Button loginButton;
    public Button closeButton;

    static int _currentLevel;

    public override void OnOpen()
    {
        levelName.text = Language.GetValue("NEW_LEVEL", Player.instance.level.ToString());

        closeButton.onClick.AddListener(delegate { Close(); });
        loginButton.onClick.AddListener(delegate
        {
            Close();
            WrapperBase.firstLogin = true;
            WrapperBase.instance.reLogin();
        });
        Control.Disable();

        // Items are added here, once per opening; init later reads the same bonus list only to
        // display it.
        ItemPrice[] bonuses = PlayerExperience.getBonus(Player.instance.level);
        foreach (ItemPrice b in bonuses)
        {
            PlayerItems.AddItem(b.typeName, b.count);
        }

        if (WrapperBase.instance.connectionValid())
        {
            PlayerItems.AddItem("ruby", 1);
        }

        StartCoroutine(init());
    }

    public IEnumerator init()
    {
        // Three cases: during training neither login nor posting is offered; when connected the
        // post checkbox shows, ticked by default above level 4; otherwise only the login button
        // shows.
        if (Traning.Active)
        {
            loginButton.gameObject.SetActive(false);
            checker.Active = false;
            checker.gameObject.SetActive(false);
        }
        else if (WrapperBase.instance.connectionValid()) // игрок авторизован через фейсбук
        {
            loginButton.gameObject.SetActive(false);
            if (Player.instance.level > 4) checker.Active = true;
            else checker.Active = false;
            checker.gameObject.SetActive(true);
        }
        else // не авторизован
        {
            loginButton.gameObject.SetActive(true);
            checker.Active = false;
            checker.gameObject.SetActive(false);
        }

        yield return null;

        ItemPrice[] bonuses = PlayerExperience.getBonus(Player.instance.level);

        coinBonus.text = "0";
        // Starts from the extra connected ruby, so a ruby bonus of 2 while connected shows +3,
        // matching what OnOpen added.
        rubyBonus.text = WrapperBase.instance.connectionValid() ? "+1" : "0";

        foreach (ItemPrice b in bonuses)
        {
            if (b.typeName == "coin")
            {
                // With several coin entries the last one wins.
                coinBonus.text = "+" + b.count;
            }
            else if (b.typeName == "ruby")
            {
                if (WrapperBase.instance.connectionValid())
                {
                    rubyBonus.text = "+" + (b.count + 1);
                }
                else
                {
                    rubyBonus.text = "+" + b.count;
                }
            }

            yield return null;
        }

        Dictionary<string, int> nowAvail = ShopTable.nowAvail(Player.instance.level);
        string[] newRecipe = Entities.getNewProduction(Player.instance.level);

        // Slots fill in order: every currently available shop entry first, then new recipes with
        // count 0 while fewer than 8 slots are used, so 5 shop entries leave room for 3 recipes.
        items.Clear(0);
        yield return null;
        int nr = 0;
        foreach (KeyValuePair<string, int> item in nowAvail)
        {
            ((UILevelUpItem)items.getElement(nr++))
                .Init(item.Key, item.Value);
        }
        yield return null;

        for (int i = 0; (i<newRecipe.Length)&&(nr<8); i++)
        {
            ((UILevelUpItem)items.getElement(nr++))
                .Init(newRecipe[i], 0);
        }

        yield return null;
    }

    public override void OnClose()
    {
        closeButton.onClick.RemoveAllListeners();
        loginButton.onClick.RemoveAllListeners();
        // From level 4 up, every garden bed whose timer is still in the future is set to finish
        // now, with myDeltaTime offset per bed: the first gets -1.57, the second -1.64, and so on.
        if (Player.instance.level > 3)
        {
            List<EntityGardenBed> gardenBeds = PlayerEntities.GetEntities<EntityGardenBed>(EntityTypes.GARDENBED, string.Empty);
            int cnt = 0;

            foreach (EntityGardenBed gb in gardenBeds)
            {
                if (gb.currentTimer > Clocks.time)
                {
                    cnt++;
                    gb.currentTimer = Clocks.time;
                    gb.myDeltaTime = -1.5f-(cnt*0.07f);
                }
            }
        }

        Mimenia.SDK.Plugins.Statistics.SetUserLevel(Player.instance.level);

        // A ticked checkbox posts the new-level story; otherwise only the score is sent.
        if ((checker != null) && (checker.Active))
        {
            WrapperBase.instance.doPost("new level",
                                 Language.GetValue("POST_NEW_LEVEL", Player.instance.level.ToString()),
                                 Language.GetValue("PICTURE_LEVEL"),
                                 Language.GetValue("LINK_LEVEL"),
                                 Language.GetValue("LINK_LEVEL_NAME"),
                                 Language.GetValue("LINK_LEVEL_CAPTION"),
                                 Language.GetValue("LINK_LEVEL_DESCRIPTION"));
        }
        else
        {
            WrapperBase.instance.PostScore();
        }

        Player.wasLevelUp();
        Control.Enable();
        GUID.instance.hideLevelUp();
    }
}
