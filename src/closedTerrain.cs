/*
 * Represents a land plot that stays locked until it is bought with resources. It reports whether a
 * map cell inside its LB–RT rectangle is outside the plot, closed, disabled or usable. It saves
 * and loads its open flag as JSON and mirrors that flag into TheMap.instance.enTerrs. A purchase
 * removes the price items, then has TheMap clear walls and rebuild its saved data.
 */
using UnityEngine;

[ExecuteInEditMode]
public class closedTerrain : MonoBehaviour, iClickable
{
    public int terrainNumber = 0;

    public bool terrainEnabled = false;
    public ItemPrice[] price;
    public Rect[] disabledAreas;

    public int width;
    public int height;
    /// <summary>
    /// LB and RT are not stored by Unity and must be assigned before any cell queries. LB is
    /// inclusive and RT exclusive.
    /// </summary>
    [System.NonSerialized]
    public Point LB;
    [System.NonSerialized]
    public Point RT;

    /// <summary>
    /// Unlike cellState, this ignores disabledAreas.
    /// </summary>
    public MapCellState isPointUsable(int pX, int pY)
    {
        if ((pX < LB.X) || (pX >= RT.X))
        { return MapCellState.NotMy; }

        if ((pY < LB.Y) || (pY >= RT.Y))
        { return MapCellState.NotMy; }

        if (!terrainEnabled)
            return MapCellState.Closed;

        return MapCellState.Usable;
    }

    public MapCellState cellState(int pX, int pY)
    {
        if ((pX < LB.X) || (pX >= RT.X))
        { return MapCellState.NotMy; }

        if ((pY < LB.Y) || (pY >= RT.Y))
        { return MapCellState.NotMy; }

        if (!terrainEnabled)
            return MapCellState.Closed;

        if (disabledAreas != null)
        {
            // Disabled areas include their right and top edges; a rect with x 2 and width 3 covers
            // X from 2 to 5 inclusive.
            for (int i = disabledAreas.Length - 1; i >= 0; i--)
            {
                if ((pX >= disabledAreas[i].x) && (pX <= disabledAreas[i].x + disabledAreas[i].width)
                    && (pY >= disabledAreas[i].y) && (pY <= disabledAreas[i].y + disabledAreas[i].height))
                {
                    return MapCellState.Disabled;
                }
            }
        }
        return MapCellState.Usable;
    }

    public JSONObject Serialize()
    {
        JSONObject terr = new JSONObject(JSONObject.Type.OBJECT);
        terr.AddField("terrainNumber", terrainNumber);
        terr.AddField("terrainEnabled", terrainEnabled);
        return terr;
    }

    public void loadData(JSONObject data)
    {
        if (data.HasField("terrainEnabled")) {
            terrainEnabled = data.GetField("terrainEnabled").b;
            // Keeps the map's table of open terrains in step with this plot.
            TheMap.instance.enTerrs[terrainNumber] = terrainEnabled;
        }
    }

    /// <summary>
    /// Every price item is checked before any is removed, so a shortage takes nothing. The
    /// needed-resources window receives buy as its callback so the purchase can be retried from
    /// there. An already open plot does nothing.
    /// </summary>
    public void buy()
    {
        if (!terrainEnabled)
        {
            foreach (ItemPrice p in price)
            {
                if (PlayerItems.itemCount(p.typeName) < p.count)
                {
                    UIManager.Instance.GetWindow<UINeedResources>().MainInit(price, buy, null, true, "NAWINDOW", "RUBY_LAND", "NAWBUTTON");
                    return;
                }
            }
            foreach (ItemPrice p in price)
                PlayerItems.RemoveItem(p.typeName, p.count, this.gameObject, "OpenTerrain");

            TheMap.instance.enTerrs[terrainNumber] = true;
            terrainEnabled = true;
            TheMap.instance.wallCleaner();
            // Passing true forces the map's saved data to rebuild with the new open state.
            TheMap.instance.Serialize(true);
        }
    }

    public bool operationEnabled()
    {
        if (terrainEnabled)
            return true;

        return false;
    }

    public void OnClick()
    {
        ShowMenu();
    }

    public void ShowMenu()
    {
        GUID.instance.showTerrainWindow(this);
        IsoCameraMove.SetTarget(this.gameObject.transform.position);
    }

    public EntityBase getElementAtPoint(Vector3 pPoint, PlaintState pState)
    {
        return null;
    }

    public void AnimateClick() { }

    public bool canMove()
    {
        return false;
    }

    /// <summary>
    /// Clicks are accepted only when Profile.MyFarm is true.
    /// </summary>
    public bool canClick()
    {
        if (Profile.MyFarm)
            return true;
        return false;
    }
}
