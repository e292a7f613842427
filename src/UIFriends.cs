/*
 * Shows the player's friend list: on open it wires the close button, shows either a login button
 * or an add-friends button depending on whether an account is present, and fills the list. Both
 * buttons lead to SocOnClick, and every listener added on open is removed on close, which also
 * re-enables Control.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIFriends : WindowBase {
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button fbButton;
    [SerializeField]
    private Button addButton;
    [SerializeField]
    public UIItemsList ItemsList;

    private void LoadFriends()
    {
        var friendsToSort = new List<Friend>();
        foreach (var friend in Friends.instance.friends)
        {
            // Friends at level 1 or below are left out; the rest are sorted with Friends.compByLvl
            // before display.
            if (friend.Value.level > 1)
            {
                friendsToSort.Add (friend.Value);
            }
        }
        friendsToSort.Sort (Friends.compByLvl);
        // The list is cleared first, and getElement(i) then supplies the row for index i, which
        // Init fills with that friend.
        ItemsList.Clear(0);
        for (int i = 0; i < friendsToSort.Count; i++) {
            var item = ItemsList.getElement (i) as UIFriendsItem;
            item.Init (friendsToSort [i]);
        }
        Traning.changeState(EnableAction.FRIENDS_INIT);
    }

    /// <summary>
    /// Входит в соц. сеть или открывает окно приглашения друзей.
    /// </summary>
    private void SocOnClick()
    {
        // Nothing happens until training allows FRIEND_SEND_GIFT; then no account means login,
        // being online opens the invite window, and being offline shows a no-connection message.
        if (Traning.IsEnabled(EnableAction.FRIEND_SEND_GIFT))
        {
            if (WrapperBase.myAcc == null)
            {
                WrapperBase.instance.login ();
            } 
            else if (Onliner.isOnline)
            {
                GUID.instance.ShowInviteFriends ();
            } 
            else
            {
                GUID.instance.message (Language.GetValue ("INTERNET"), Language.GetValue ("NOT_CONNECTED"));
            }
        }
    }

    private void Init()
    {
        if (WrapperBase.myAcc == null)
        {
            fbButton.gameObject.SetActive (true);
            fbButton.onClick.AddListener (SocOnClick);
            addButton.gameObject.SetActive (false);
        } 
        else
        {
            fbButton.gameObject.SetActive (false);
            addButton.gameObject.SetActive (true);
            addButton.onClick.AddListener (SocOnClick);
        }
        LoadFriends ();
    }

    public override void OnOpen()
    {
        closeButton.onClick.AddListener(()=>Close());
        Init ();
        base.OnOpen();
    }
    public override void OnClose()
    {
        closeButton.onClick.RemoveAllListeners();
        fbButton.onClick.RemoveAllListeners();
        addButton.onClick.RemoveAllListeners();
        Control.Enable();
        base.OnClose();
    }
}
