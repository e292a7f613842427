/*
 * Modal message window with three entry points. Init offers buying a closed terrain piece, MSG
 * shows a plain title and text with an optional link, and init shows localized texts whose OK just
 * closes. Each adds its OK listener before calling Open. OnOpen blocks input and wires the close
 * button, and OnClose clears both buttons' listeners so they do not pile up between openings.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMessage : WindowBase {
	
	public Text nameLabel;
	public Text message;
	public Text price;
	public Button CloseButton;
	public Button OkButton;
	
	public static UIMessage instance;
	
	closedTerrain myTerrain;
	bool ActInfo;
    string link = string.Empty;

	public void Init(closedTerrain pTerr)
	{
        myTerrain = pTerr;
        // отображаем блок с ценой
        price.transform.parent.gameObject.SetActive(true);
        // цена покупки
        foreach (ItemPrice p in myTerrain.price)
        {
            // The first coin entry sets the label; without one the label keeps its earlier text.
            if (p.typeName == "coin")
            {
                price.text = p.count.ToString();
                break;
            }
        }

        // текст всплывающего окошка
        message.text = Language.GetValue("EXPAND_TERRITORY_TEXT_" + myTerrain.terrainNumber);
        // заголовок
        nameLabel.text = Language.GetValue("EXPAND_TERRITORY");

        OkButton.onClick.AddListener(DoIt);
        ActInfo = true;
		Open();
	}
	
	public void DoIt()
    {
	    // ActInfo is true only after Init, so OK buys the terrain; after MSG a non-empty link is
	    // opened and the application quits.
	    if (ActInfo)
        {
            myTerrain.buy();
	    }
        else if (link != string.Empty)
        {
            Application.OpenURL(link);
            Mimenia.SDK.Tools.NativeTools.QuitApplication();
        }
		
        Close();
    }

	public void MSG(string pTitle, string pText, string goButtonText="", string pLink="")
	{
	    nameLabel.text = pTitle;
	    message.text = pText;
	    price.transform.parent.gameObject.SetActive(false);
	    ActInfo = false;
        link = pLink;

        OkButton.onClick.AddListener(DoIt);

		Open();
	}	
	
	public void init(string windowNameKey, string messageKey, GameObject moveTo = null)
	{
        nameLabel.text = Language.GetValue(windowNameKey);
        message.text = Language.GetValue(messageKey);

        OkButton.onClick.AddListener(delegate { Close(); });

		Open();
	}
	
	protected override void Awake ()
	{
        instance = this;
	}
	
	public override void OnClose()
	{
		Control.Enable();
		CloseButton.onClick.RemoveAllListeners();
		OkButton.onClick.RemoveAllListeners();
	    base.OnClose();
	}
	
	public override void OnOpen()
	{
	    Control.Disable();
		CloseButton.onClick.AddListener(delegate() {Close();});
	    base.OnOpen();
	}	
}
