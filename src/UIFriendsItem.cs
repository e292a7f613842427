/*
 * One row of the friend list: Init stores the friend, which through the property setter starts
 * loading the avatar, then fills name and level and wires the visit and friend buttons. Avatars
 * come from the friend's picture address or from the Facebook Graph picture endpoint with
 * redirect=false, whose JSON answer carries the image address that picLoader fetches in a second
 * pass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class UIFriendsItem : UIItems {
    [SerializeField]
    protected RawImage face;
    [SerializeField]
    protected Texture2D defaultFace;
    [SerializeField]
    protected Button visitButton;
    [SerializeField]
    protected Button friendButton;
    [SerializeField]
    protected Text nm;
    [SerializeField]
    protected Text level;
    [SerializeField]
    protected Text price;

    private Friend _friend;
    public Friend friend
    {
        get
        {
            return _friend;
        }
        set
        {
            // Every assignment restarts the avatar load, so the first line of Init also sets the
            // face.
            _friend = value;
            LoadPic();
        }
    }

    public GameObject priceSprite;
    bool lvlPrice = false;
    IEnumerator picLoader(string url)
    {
        yield return new WaitForSeconds(0.2f);
        WWW www = new WWW(url);
        yield return www;
        if (!string.IsNullOrEmpty(www.error)) Game.Log("error loading " + www.error);
        // A body containing "http" is treated as JSON; its url field, read directly or under data,
        // is loaded by a new picLoader call, and only a body without it is used as the texture.
        if (!string.IsNullOrEmpty(www.text) && www.text.Contains("http"))
        {
            JSONObject data = new JSONObject(www.text);
            if (data.HasField("data")) data = data["data"];
            if (data.HasField("url")) 
                StartCoroutine(picLoader(data["url"].str));
        }
        else if (www.texture != null)
            face.texture = www.texture;
    }
    private void LoadPic()
    {
        // The friend whose FBid equals Friends.James, and any friend without an FBid, get the
        // default face instead of a network request.
        if (friend != null && !string.IsNullOrEmpty(friend.FBid) && friend.FBid != Friends.James)
        {
            if (!string.IsNullOrEmpty(friend.picture))
                StartCoroutine(picLoader(friend.picture));
            else
                StartCoroutine(picLoader("https://graph.facebook.com/" + friend.FBid + "/picture?redirect=false&access_token=" + AccessToken.CurrentAccessToken.TokenString));
        }
        else
        {
            face.texture = defaultFace;
        }
    }

    public void Init(Friend pFriend)
    {
        friend = pFriend;

        if (friend == null)
        {
            Debug.LogError("null friend!");
            return;
        }
        visitButton.onClick.AddListener(() => 
            {
                if (Traning.IsEnabled(EnableAction.FRIEND_VISIT))
                {
                    NetworkProfile.Load(friend);
                    Control.Disable();
                    Control.GUIClick = true;
                    WindowBase.Close<UIFriends>();
                }
            }
        );
        friendButton.onClick.AddListener(() => 
            {
                Control.GUIClick = true;
                if (lvlPrice)
                {
                    // Costs 25 rubies per friend.works: with works 2, a player holding fewer than
                    // 50 rubies is sent to the bank, otherwise shown an invitation message.
                    if (PlayerItems.itemCount("ruby") < 25 * friend.works)
                        GUID.instance.ShowBank("ruby", true, "Social - Assign Friend");
                    else
                        GUID.instance.message(Language.GetValue("FRIEND_INVITION_TITLE"), Language.GetValue("INVITE_FRIEND", friend.Name));
                }
            }
        );

        level.text = friend.level.ToString();
        lvlPrice = false;
        if (friend.FBid == Friends.James)
        {
            nm.text = Language.GetValue("NAME_FERMER");
            face.texture = defaultFace;
        }
        else
        {
            var names = friend.Name.Split(' ');
            if (names.Length > 0)
            {
                // Only the first word of the name is shown; a word longer than 9 characters is cut
                // to 7 plus "..", so "Christopher" becomes "Christo..".
                if (names[0].Length > 9)
                    names[0] = names[0].Substring(0, 7) + "..";
                nm.text = names[0];
            }
            else
                nm.text = friend.Name;
        }
        price.gameObject.SetActive(false);
        priceSprite.SetActive(false);
        visitButton.gameObject.SetActive(true);
    }
}
