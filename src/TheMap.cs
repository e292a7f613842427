/*
 * Grid occupancy map for placed objects, also active in edit mode. World positions convert to
 * cells of cellW by cellH, measured from the transform. usePlace stamps an object's footprint into
 * _map with its mapID, unUse zeroes it, and Remove also drops the object from the registry. Cell
 * freedom combines that grid with the terrain list, where the first Usable, Disabled or Closed
 * answer decides. The unlock flags in enTerrs decide which fence walls and sale tabs wallCleaner
 * keeps, and static state relies on the instance set in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
[ExecuteInEditMode]
public class TheMap : MonoBehaviour {
	[System.NonSerialized]
	public 			GameObject 		fence;
	public static 	GameObject 		actualTab;
	public 			closedTerrain[] terrains;
	public static 	int[] 			terrLevels 			= new int[] {0, 4, 8, 12, 18, 23, 29, 36, 43};
	/// <summary>
	/// Unlock flag per terrain index; only the first starts enabled.
	/// </summary>
	public 			bool[] 			enTerrs				= new bool[] {true, false, false, false, false, false, false, false, false};
	public 			bool[] 			isForSale			= new bool[] {false, false, false, false, false, false, false, false, false};
	public static string 		  	SerializedObjects   = string.Empty;
	public static 	TheMap 			instance;	
	public static 	float 			cellW = 0.25f;
	public static 	float 			cellH = 0.25f;
	public 			int 			width, height;	
	/// <summary>
	/// 0 marks a free cell; any other value is the occupying object's mapID.
	/// </summary>
	static int[,] 					_map;
	private static  Dictionary<int, MapObject> objects = new Dictionary<int, MapObject>();
	private static int last_id = 1;
	/// <summary>
	/// Pre-increments, so after last_id is set to 1 the first id handed out is 2.
	/// </summary>
	private static int nextID {
		get {
			return last_id = last_id + 1;
		}
	}    
	void SetUpTerrains() {
		foreach(closedTerrain terr in terrains) {
			terr.LB = WorldToMap(terr.transform.position);
			// RT is LB offset by the terrain's width and height in cells.
			terr.RT = new Point(terr.LB.X + terr.width, terr.LB.Y + terr.height);
		}
	}	
    void  Awake() {
        instance = this;
        SetUpTerrains();
        clear();
    }
	static public void clear() {
		// Marks every registered object as unplaced before the registry is emptied, so each gets a
		// fresh id when placed again.
		for(int i = 0; i <= last_id; i++)
			if(objects.ContainsKey(i) && objects[i] != null)
				objects[i].mapID = -1;
		objects.Clear();
        // _map is sized on first use from the instance; later clears only zero it.
        if (_map == null)
			_map = new int[instance.width, instance.height];
        else
			System.Array.Clear(_map, 0, instance.width * instance.height);
        last_id = 1;
	}
	static public void usePlace(MapObject pObject) {
		// An object gets an id and registry entry only once, and repeated calls just restamp its
		// footprint; cells outside the map are skipped.
		if (pObject.mapID <= 0) {
			pObject.mapID = nextID;
			objects.Add(pObject.mapID, pObject);
		}
		for (int i = 0; i < (int)pObject.Gaborites.x; i++)
			for (int j = 0; j < (int)pObject.Gaborites.y; j++) {
				if(inArea(i + pObject.pos.X, j + pObject.pos.Y)) 
					_map[i + pObject.pos.X, j + pObject.pos.Y] = pObject.mapID;
			}
    }
	private static bool inArea(int pX, int pY) {
		if(pX >= instance.width || pX < 0) return false;
		if(pY >= instance.height || pY < 0) return false;
		return true;
	}
	static public void unUse(MapObject pObject) {
		// Zeroes the footprint but keeps the mapID and registry entry.
		if(pObject.mapID > -1)
			for (int i = 0; i < (int)pObject.Gaborites.x; i++)
				for (int j = 0; j < (int)pObject.Gaborites.y; j++)
					if(inArea(i + pObject.pos.X, j + pObject.pos.Y)) _map[i + pObject.pos.X, j + pObject.pos.Y] = 0;
	}
	static public void Remove(MapObject pObject) {
		if(pObject.mapID > -1) {
			unUse(pObject);
			objects.Remove(pObject.mapID);
			pObject.mapID = -1;
		}
	}
    /// <summary>
    /// An occupied cell counts as free only for the object whose id is pID, so an object can test
    /// its own spot. An empty cell needs a terrain answering Usable before any answers Disabled or
    /// Closed; if none answers, the cell is not free.
    /// </summary>
    public static bool cellIsFree(int pX, int pY, int pID = 0) {
		if(pX >= instance.width || pX < 0) return false;
		if(pY >= instance.height || pY < 0) return false;
		if (_map[pX, pY] == 0) {
			MapCellState state = MapCellState.NotMy;
			foreach(closedTerrain terr in instance.terrains) {
				state = terr.cellState(pX, pY);
				if( state == MapCellState.Disabled || state == MapCellState.Closed) return false;
                else if (state == MapCellState.Usable) return true;
			}
		} else
			return _map[pX, pY] == pID;
		return false;
	}
	static public bool pointEnabled(int pX, int pY) {
		MapCellState state = MapCellState.NotMy;
		foreach(closedTerrain terr in instance.terrains) {
			state = terr.isPointUsable(pX, pY);
			if( state == MapCellState.Disabled || state == MapCellState.Closed) return false;
            else if (state == MapCellState.Usable) return true;
		}
		return false;
	}
	/// <summary>
	/// Passing the object's own id keeps its current cells from blocking a move onto overlapping
	/// ones.
	/// </summary>
	static public bool free(Point XY, MapObject pObject) {		
		for (int i = 0; i < pObject.Gaborites.x; i++)
			for (int j = 0; j < pObject.Gaborites.y; j++)
                if (!cellIsFree(XY.X + i, XY.Y + j, pObject.mapID)) return false;
		return true;
	}
	static public bool free(Point XY, int pWidth, int pHeight, bool pConsiderHeight = false) {		
		for (int i = 0; i < pWidth; i++)
			for (int j = 0; j < pHeight; j++)
				if(!cellIsFree(XY.X + i, XY.Y + j, 0)) return false;
		// With pConsiderHeight, objects on the three cells stepping back by Point.One block when
		// half their height exceeds the step; for example, height 5 blocks steps 1 and 2.
		if (pConsiderHeight)
			for(int i = 1; i < 4; i++) {
				MapObject other = getObjectAtCell(XY - Point.One * i);
				if(other != null && other.Gaborites.z / 2f > i) return false;
			}
		return true;
	}
	/// <summary>
	/// Walks an outward square spiral from pPos, two cells per step, with legs of 1, 1, 2, 2, 3, 3
	/// steps. It returns the first free cell's world position, or pPos unchanged once legs reach
	/// the smaller map side.
	/// </summary>
	static public Vector3 FindFreePlace(Vector3 pPos, int pWidth, int pHeight, bool pConsiderHeight = false) {
		Point p = WorldToMap(pPos);
		int dx = 0, dy = -1, t;
        int n = instance.height >= instance.width ? instance.width : instance.height;
		for (int cnt = 0; cnt < n;) {
			t = dy;
			dy = dx;
			dx = t;
			if (dx != 0) {
				dx = -dx;
				cnt++;
			}
			for (int e = -1; ++e < cnt;) {
				if(free(p, pWidth, pHeight, pConsiderHeight)) return MapToWorld(p); // вы нашли точку
				p.X += dx + dx;
				p.Y += dy + dy;
			}
		}
		return pPos; // пустого места нет, вернем на место
	}
    public static Vector3 FindRandomFreePlace(int pWidth, int pHeight) {
		Rect r = instance.availRect;
		// availRect keeps the maximum corner in width and height, so this is the midpoint: x from
		// 4 to 20 gives 12, then an offset from -8 to 7.
		int x0 = (int)((r.width - r.x) / 2f + r.x);
		int y0 = (int)((r.height - r.y) / 2f + r.y);
		Point p = new Point(x0, y0);
		x0 -= (int)r.x;
		y0 -= (int)r.y;
		p.X += Random.Range(-x0, x0);
		p.Y += Random.Range(-y0, y0);
		return FindFreePlace( MapToWorld(p), pWidth, pHeight, true);
	}
	/// <summary>
	/// Scans cells p + i for i from -6 to 1, skipping objects of height at most 1 except at the
	/// clicked cell. It keeps the object whose centre is nearest a point shifted up by the offset,
	/// so tall objects near the click can be picked.
	/// </summary>
	static public GameObject GetObjectAtPoint(Vector3 pPoint, string seekObj = "") {
		if(instance == null) return null;
        float minDistance = float.MaxValue;
		MapObject result = null;
        float distance;
		// get cell coordinates
		Point p = WorldToMap(pPoint);
		MapObject cur = null;
		for (int i = -6; i < 2; i++) {
			Vector3 pos = MapToWorld(p + i);
			cur = getObjectAtCell(p + i);
			if(cur == null)
				continue;
			if (cur.Gaborites.z <= 1f && i != 0)
				continue;
            if(!string.IsNullOrEmpty(seekObj) && seekObj != cur.name)
                continue;
			distance = Vector3.Magnitude(cur.ObjectWorldCenter - (pos - Vector3.up * cellH / 2f * ((i <= -1) ? i : -1)));
			if (distance < minDistance) {
				minDistance = distance;
				result = cur;
			}
		}
		// A nearest centre within 0.36 units, or a name equal to seekObj, wins. Otherwise the
		// clicked cell's object is used, then a Closed terrain there.
		if (minDistance < 0.36f || (result != null ? result.name : " ") == seekObj)
			return result.gameObject;
	
		result = getObjectAtCell(p);		
		if (result != null)
			return result.gameObject;
		foreach(closedTerrain terr in instance.terrains) {
			if(terr.cellState(p.X, p.Y) == MapCellState.Closed)
				return terr.gameObject;
		}
		return null;
	}
	public static MapObject getObjectAtCell(Point pCell) {
		if(instance != null){
			if(pCell.X >= instance.width || pCell.X < 0) return null;
			if(pCell.Y >= instance.height || pCell.Y < 0) return null;
			int i = _map[pCell.X, pCell.Y];
			// Ids start at 2, so a free cell's 0 finds no registry entry.
			if (i >= 0) {
				if (objects.ContainsKey(i))
					return objects[i];
			} 
		}
		return null;
	}
	public static Point WorldToMap(Vector3 pPos) {
		// Rounds to the nearest cell: with cellW 0.25, an offset of 0.6 gives 2.4, which is cell
		// 2.
		return new Point(Mathf.RoundToInt((pPos.x - instance.transform.position.x) / cellW), 
		                 Mathf.RoundToInt((pPos.z - instance.transform.position.z) / cellH));
	}
	public static Vector3 MapToWorld(Point pPos) {
		Vector3 pos = instance.transform.position;
		// Inverse of WorldToMap up to rounding, flattened to y 0.
		return new Vector3(pos.x + pPos.X * cellW, 0, instance.transform.position.z + pPos.Y * cellH);
	}
    public Rect availRect {
		get {
			// Starts inverted so the first enabled terrain sets every bound. x and y hold the
			// minimum LB, while width and height hold the maximum RT rather than sizes; with no
			// enabled terrain, the extremes come back.
			Rect r = new Rect(int.MaxValue, int.MaxValue, int.MinValue, int.MinValue);
			foreach(closedTerrain terr in terrains) {
				if (terr.terrainEnabled) {
                    if (terr.LB.X < r.x) r.x = terr.LB.X;
                    if (terr.LB.Y < r.y) r.y = terr.LB.Y;
                    if (terr.RT.X > r.width) r.width = terr.RT.X;
                    if (terr.RT.Y > r.height) r.height = terr.RT.Y;
				}
			}
			return r;
		}
	}	
	public void wallCleaner() {
		if (fence != null)
			Destroy(fence);
		fence = Instantiate(Game.instance.fencePrefab);
		fence.name = fence.name.Replace("(Clone)", string.Empty);
		fence.transform.parent = gameObject.transform;
		GameObject[] tabs = fence.GetComponent<SaleTabs>().Tabs;
		// A wall stays if its own terrain is open and it borders no other, or if it is on a closed
		// terrain bordering an open one; its terrain is then flagged in isForSale. Other walls are
		// destroyed.
		foreach(Wall w in fence.GetComponentsInChildren<Wall>())
            if ((enTerrs[w.myTerr] && w.nextTo < 0) || (w.nextTo >= 0 && !enTerrs[w.myTerr] && enTerrs[w.nextTo])) {
				w.gameObject.SetActive(true);
				isForSale[w.myTerr] = true;
			} else
				Destroy(w.gameObject);
		// delete tabs
		bool tabFound = false;
		// Tab i belongs to terrain i+1. The first tab whose terrain is still locked becomes
		// actualTab; tabs after it, and tabs of unlocked terrains, are destroyed.
		for(int i = 0; i < tabs.Length; i++) {
			if(tabFound || instance.enTerrs[i + 1]) {
					if(tabs[i] != null)
						Destroy(tabs[i]);
			} else {
				tabFound = true;
				actualTab = tabs[i];
			}
		}
        disableColliders();
	}
	public bool checkElders(int count) {
		// True when the first count terrains are all unlocked; count 0 gives true.
		for(int i = 0; i < count; i++)
			if(!enTerrs[i]) return false;
		return true;
	}
	public string Serialize(bool reBuild = false) {
		// The cached string is reused until reBuild is set; terrains returning null are left out.
		if(SerializedObjects == string.Empty || reBuild) {
			SerializedObjects = string.Empty;
			JSONObject terrainsJson = new JSONObject(JSONObject.Type.ARRAY);
			foreach(closedTerrain terr in terrains) {
				JSONObject jso = terr.Serialize();
				if(jso != null) terrainsJson.Add(jso);
			}
			SerializedObjects = terrainsJson.print();
		}
		return SerializedObjects;
	}
	public void doLoadData(JSONObject data) {
		foreach (JSONObject obj in data.list) {
			// Each entry goes to the terrain with the same terrainNumber, and unmatched entries
			// are ignored; walls and tabs are rebuilt once all entries are loaded.
			int number = (int) obj.GetField("terrainNumber").n;
			foreach(closedTerrain t in terrains) {
				if(t.terrainNumber == number) {
					t.loadData(obj);
					break;
				}
			}
		}
		wallCleaner();
	}	
	public closedTerrain getByNumber(int pNr) {
		// Searches child components rather than the terrains array.
		closedTerrain[] cts = this.GetComponentsInChildren<closedTerrain>();
		foreach(closedTerrain ct in cts)
			if(ct.terrainNumber == pNr)
				return ct;
		return null;
	}
    public void disableColliders() {
        Debug.Log("dis terrains");
        EntityBase[] bases = Player.instance.gameObject.GetComponentsInChildren<EntityBase>();
        foreach (EntityBase entity in bases) {
            // Only entities on unlocked terrains that have a map object are normalized.
            if (enTerrs[entity.territory_id] && entity.mapObject != null) entity.mapObject.normalize();
        }
    }
}
