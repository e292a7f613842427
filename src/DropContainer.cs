/*
 * Sends resource changes through HUD particles. A positive count flies icons from the cursor to
 * the matching counter icon. A negative count spends the absolute amount from the given object's
 * position, or from the cursor, with no target icon.
 */
using UnityEngine;

public class DropContainer : MonoBehaviour 
{
    public StoreIcon MainStar;
    public StoreIcon CoinIcon;
    public StoreIcon RubyIcon;
    public StoreIcon StorageIcon;

    private Vector3 _pos;
	
    public void DropItem(string pType, GameObject obj, int pCount)
    {
        // Taken from the cursor first; Use may replace it with the object's position.
        _pos = HUD.instance.ScreenToWorld(Input.mousePosition);
        if (pCount < 0)
            Use(pType, obj, -pCount);
        else
            Drop(pType, obj, pCount);
    }
	
    private void Drop(string pType, GameObject obj, int count)
    {
        // Any type other than experience, coin or ruby flies to the storage icon. For example,
        // "coin" with a count of 5 goes to CoinIcon.
        StoreIcon targetIcon = StorageIcon;
		switch (pType)
        {
            case "experience":
                                targetIcon=MainStar;
                                break;
            case "coin":
                                targetIcon=CoinIcon;
                                break;
            case "ruby":
                                targetIcon=RubyIcon;
                                break;
        }
        HUD.instance.SetupResourceParticles(Sprites.GetSpriteByName(pType), _pos,count, targetIcon);          
    }

    private void Use(string pType, GameObject obj, int count)
    {
        if (obj != null)
        {
            Vector3 aScreenPos = HUD.instance.WorldToScreen(obj.transform.position);
            // Passes the object's world position through screen space and back through the HUD, so
            // it lines up with the HUD's own world space.
            _pos = HUD.instance.ScreenToWorld(aScreenPos);
        }
        HUD.instance.SetupResourceParticles(Sprites.GetSpriteByName(pType), _pos, count, null);
    }
}
