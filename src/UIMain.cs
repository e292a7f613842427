/*
 * Main-screen HUD that shows coin and ruby counts and routes its buttons to the bank, settings,
 * offers, friends, shop and special-offer windows. Start wires every button and subscribes to item
 * updates so the counters follow PlayerItems. It also sets the shop icon when the game finishes
 * loading. Most handlers first ask Traning.IsEnabled and set Control.GUIClick before acting.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIMain : MonoBehaviour
{
    [SerializeField]
    private Text coinText;
    [SerializeField]
    private Text rubyText;

    [SerializeField]
    private Button rubyButton;
    [SerializeField]
    private Button coinButton;
    private int exMoney;

    [SerializeField]
    private Button settingButton;
    [SerializeField]
    private Button tapJoyButton;

    [SerializeField]
    private Button fbButton;
    [SerializeField]
    private Button friendsButton;

    [SerializeField]
    public Button shopButton;
    [SerializeField]
    public Image shopButtonImage;
    [SerializeField]
    public Sprite[] shopButtonSprite;

    [SerializeField]
    private Button specialOfferButton;

    public static UIMain Instance;

    private void OpenBank(bool ruby)
    {
        Control.GUIClick = true;

        GUID.instance.ShowBank(ruby ? "ruby" : "coin", true, "Bank Button");
    }


    private void OnItemsUpdate()
    {
        coinText.text = PlayerItems.itemCount("coin").ToString();
        rubyText.text = PlayerItems.itemCount("ruby").ToString();
    }

    private void OpenSettingsWindow()
    {
		if(Traning.IsEnabled(EnableAction.UI_OPEN))
        {
            Control.GUIClick = true;
            WindowBase.Open<UISettings>();
        }
    }

    private void OnClickTapJoy()
    {
        if (Traning.IsEnabled(EnableAction.UI_OPEN))
        {
            Control.GUIClick = true;
            TapjoyMimenia.ShowOffers();
        }
    }

    private void OnClickFB()
    {
        Control.GUIClick = true;
        Friends.instance.showQuestWindow();
    }

    private void OnClickFriends()
    {
        if (Traning.IsEnabled(EnableAction.UI_OPEN))
        {
            Control.GUIClick = true;
            UIManager.Instance.OpenWindow<UIFriends>();
        }
    }

    private void OnClickShop()
    {
		if(Traning.IsEnabled(EnableAction.SHOP_OPEN))
        {
            // Outside the player's own farm the shop button returns home instead of opening the
            // shop.
            if (Profile.MyFarm)
            {
                Control.GUIClick = true;
                // When changeState returns true the shop window is not opened; only a false result
                // opens it.
                if (!Traning.changeState(EnableAction.SHOP_OPEN, this.gameObject))
                {
                    UIManager.Instance.OpenWindow<UIShop>();
                }
            }
            else
            {
                Profile.instance.goHome();
            }
        }
    }

    private void OnClickSpecialOffer()
    {
        // Unlike the other handlers, this one neither checks training nor sets GUIClick.
        SpecialOffer.showOffer();
    }

    private void Start()
    {
        // Each button keeps these listeners for the object's lifetime; none are removed in this
        // class.
        rubyButton.onClick.AddListener(delegate { OpenBank( true ); });
        coinButton.onClick.AddListener(delegate { OpenBank( false ); });

        settingButton.onClick.AddListener(OpenSettingsWindow);

        tapJoyButton.onClick.AddListener(OnClickTapJoy);
        fbButton.onClick.AddListener(OnClickFB);
        friendsButton.onClick.AddListener(OnClickFriends);
        shopButton.onClick.AddListener(OnClickShop);
        specialOfferButton.onClick.AddListener(OnClickSpecialOffer);

        PlayerItems.ItemsUpdatedEvent += OnItemsUpdate;
        // Sprite 0 is used on the player's own farm and sprite 1 elsewhere, so shopButtonSprite
        // needs at least two entries.
        Game.gameLoaded += delegate
            {
                shopButtonImage.sprite = Profile.MyFarm ? shopButtonSprite[0] : shopButtonSprite[1];
            };
        // Fills the counters once now; later changes arrive through ItemsUpdatedEvent.
        OnItemsUpdate();

        Instance = this;
    }
}
