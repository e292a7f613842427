/*
 * Builds the shop catalogue from the tab-separated "shop" table and answers availability questions
 * about it. Load walks the rows: the row whose first cell is "name" maps column titles to indexes,
 * and a row containing "page:" starts a new page. Every other row becomes a ShopType with its
 * price string and parsed condition ranges. Several rows may share one item name with different
 * ranges, so getTypes, getMaxLines, nowAvail and ExMaxCount scan all rows of a name to pick the
 * row to show or to compare limits. checkConditions writes maxCount and count into the ShopType,
 * so callers read those fields after calling it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum disType { NEEDLEVEL, MAXCOUNT, ENTITY, NEEDENTITY };
/// <summary>
/// Reason a row is unavailable. For NEEDLEVEL, count is the required level. For MAXCOUNT, count is
/// the upper bound. For NEEDENTITY, name is the condition key and count is its lower bound.
/// </summary>
public class disableType
{
    public disType type;
    public string name;
    public int count;
}

[System.Serializable]
public class ShopType
{
    /// <summary>
    /// Upper bound used for open-ended ranges such as "3-".
    /// </summary>
    public static int maxInt = 9999;

    public string name;
    public string page;
    public int count;
    public int maxCount = 1;
    public string price;
    public disableType disabled;
    ItemType itemType;

    /// <summary>
    /// A value of -1 means ExMaxCount has not been computed yet; once computed, the value is
    /// cached.
    /// </summary>
    private int exMaxCount = -1;

    /// <summary>
    /// Keys are uppercase condition names; x is the inclusive lower bound and y the inclusive upper
    /// bound.
    /// </summary>
    Dictionary<string, Vector2> myConditions = new Dictionary<string, Vector2>();
    public ItemType GetItemType()
    {
        if (itemType == null)
        {
            itemType = Items.GetItemType(name);
        }
        return itemType;
    }

    /// <summary>
    /// Examples: "5" gives 5 and 5, "2-7" gives 2 and 7, "3-" gives 3 and 9999, "-4" gives 0 and 4,
    /// and an empty string gives 0 and 0. Non-numeric parts throw from int.Parse.
    /// </summary>
    public static void parseRange(string range, out int left, out int right)
    {
        left = 0;
        right = 0;

        string[] parts = range.Trim().Split('-');

        if (parts.Length > 0 && parts[0].Trim() != string.Empty)
            left = int.Parse(parts[0]);

        if (parts.Length > 1)
        {
            if (parts[1].Trim() == string.Empty)
            {
                right = maxInt;
            }
            else
            {
                right = int.Parse(parts[1]);
            }
        }
        else
        { right = left;}
    }

    /// <summary>
    /// Conditions take the form "key:range", separated by ';'. For a row named Barn,
    /// "level:3-;count:0-2" stores LEVEL as (3,9999) and BARN as (0,2). "count" is stored under the
    /// item's own uppercase name so checkConditions can recognise it. Entries without exactly one
    /// colon are logged and skipped, and a repeated key overwrites the earlier one.
    /// </summary>
    public void init(string condition)
    {
        string[] conditions = condition.Split(';');

        for (int i = 0; i < conditions.Length; i++)
        {
            if (conditions[i].Trim() != string.Empty)
            {
                string[] parts = conditions[i].Trim().Split(':');

                if (parts.Length == 2)
                {
                    string param = parts[0].Trim().ToLower();

                    string range = parts[1].Trim().ToLower();

                    int left = 0, right = 0;
                    parseRange(range, out left, out right);

                    if (param == "count")
                        myConditions[name.ToUpper().Trim()] = new Vector2(left, right);
                    else
                        myConditions[param.ToUpper().Trim()] = new Vector2(left, right);

                }
                else
                {
                    Debug.Log("Err! One param in " + name + " [" + condition + "]");
                }
            }
        }
    }

    /// <summary>
    /// Returns the value after the colon in the first ';' part, or the whole first part if it has
    /// no colon. For example, "coins:150;ruby:2" gives 150 and "40" gives 40; null or empty input
    /// gives def.
    /// </summary>
    private int getFirstInt(string val, int def = 0)
    {
        if (val != null && val != string.Empty)
        {
            string[] par = val.Trim().Split(';');
            if (par.Length > 0)
            {
                string[] vals = par[0].Trim().Split(':');
                if (vals.Length > 1)
                    return int.Parse(vals[1]);
                else
                {
                    return int.Parse(par[0]);
                }
            }
        }
        return def;
    }

    public int priceVal
    {
        get { return getFirstInt(price, 0);}
    }

    /// <summary>
    /// Max starts at this row's maxCount. It is raised to the largest maxCount among same-name rows
    /// whose minLevel is strictly below the player's level and that have a positive level or no
    /// disabled reason.
    /// </summary>
    public string countVal
    {
        get
        {
            int max = maxCount;
            foreach (ShopType st in ShopTable.types)
                if (st.name == this.name && st.minLevel() < Player.instance.level)
                {
                    if (st.minLevel() > 0 || st.disabled == null)
                        if (st.maxCount > max)
                            max = st.maxCount;
                }
            return this.count.ToString() + " / " + max.ToString();
        }
    }

    public string localeName
    {
        get { return Language.GetValue(name);}
    }

    public string localeInfo
    {
        get
        {
            // MAXCOUNT shows the current count, NEEDLEVEL shows the required level, and any other
            // type names the required item.
            if (disabled != null)
            {
                if (disabled.type == disType.MAXCOUNT)
                    return Language.GetValue("MAX_COUNT", count.ToString());
                else if (disabled.type == disType.NEEDLEVEL)
                    return Language.GetValue("REQUIRED_LEVEL", disabled.count.ToString());
                else
                    return Language.GetValue("REQUIRED_ITEMS", Language.GetValue(disabled.name, string.Empty));
            }
            return Language.GetValue(name + "_INFO", string.Empty);
        }
    }

    /// <summary>
    /// Keys missing from p, or a null p, count as 0. The first failed condition is returned, so
    /// when several fail, the reason returned depends on the dictionary's enumeration order.
    /// Example: LEVEL (3,9999) with p LEVEL=2 gives NEEDLEVEL with count 3; BARN (0,2) with BARN=3
    /// gives MAXCOUNT with count 2.
    /// </summary>
    public disableType checkConditions(Dictionary<string, int> p)
    {
        disableType res = null;
        foreach (string cond in myConditions.Keys)
        {
            int val = 0;
            if (p != null && p.ContainsKey(cond))
                val = p[cond];

            if (name.ToUpper().Trim() == cond)
            {
                // For the item's own count key, a range of 0-2 sets maxCount to 3, whatever
                // condition failed before it.
                maxCount = (int)myConditions[cond].y + 1;
                count = val;
            }

            if (res == null && ((val < myConditions[cond].x) || (val > myConditions[cond].y)))
            {
                res = new disableType();
                if (cond == "LEVEL")
                {
                    res.type = disType.NEEDLEVEL;
                    res.count = Mathf.RoundToInt(myConditions[cond].x);
                }
                else
                    if (this.name.ToUpper().Trim() == cond)
                    {
                        res.type = disType.MAXCOUNT;
                        res.count = Mathf.RoundToInt(myConditions[cond].y);
                    }
                    else
                    {
                        res.type = disType.NEEDENTITY;
                        res.name = cond;
                        res.count = Mathf.RoundToInt(myConditions[cond].x);
                    }
            }
        }
        return res;
    }

    public int minLevel()
    {
        // Rows without a level condition report 0.
        if (myConditions.ContainsKey("LEVEL"))
            return (int)(myConditions["LEVEL"].x);
        return 0;
    }

    /// <summary>
    /// With null input every value is 0, so checkConditions sets maxCount from each same-name row's
    /// upper bound. The result is the largest such maxCount that is still smaller than this row's,
    /// or 0 if there is none. For rows with count ranges 0-0, 0-1 and 0-2 (maxCount 1, 2 and 3),
    /// the third row gets 2 and the first gets 0.
    /// </summary>
    public int ExMaxCount()
    {
        if (exMaxCount < 0)
        {
            checkConditions(null);
            exMaxCount = 0;
            foreach (ShopType stype in ShopTable.types)
            {
                if (stype.name == this.name)
                {
                    stype.checkConditions(null);
                    if (stype.maxCount > exMaxCount)
                    {
                        if (maxCount > stype.maxCount)
                        {
                            exMaxCount = stype.maxCount;
                        }
                    }
                }
            }
        }
        return exMaxCount;
    }
}

public class ShopTable : TableBase
{
    public static ShopType[] types;
    private static string pageTag = "page:";
    public static string startPage = string.Empty;

    /// <summary>
    /// Largest ExMaxCount among rows of that name, compared case-insensitively, whose level
    /// requirement the player already meets.
    /// </summary>
    public static int getMaxLines(string pName)
    {
        pName = pName.ToLower().Trim();
        int max = 0;
        foreach (ShopType stype in types)
        {
            if (stype.minLevel() > Player.instance.level)
                continue;

            if (pName == stype.name.ToLower().Trim())
            {
                max = Mathf.Max(max, stype.ExMaxCount());
            }
        }
        return max;
    }

    /// <summary>
    /// True when some row of that name unlocks exactly at the player's current level.
    /// </summary>
    public static bool isNewBuilding(string pName)
    {
        pName = pName.ToLower().Trim();
        foreach (ShopType stype in types)
        {
            if (stype.minLevel() != Player.instance.level)
                continue;

            string name = stype.name.ToLower().Trim();
            if (name == pName)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Missing names count as 0 instead of throwing.
    /// </summary>
    public static int getCount(Dictionary<string, int> pParams, string pName)
    {
        if (!pParams.ContainsKey(pName))
            return 0;
        return pParams[pName];
    }

    /// <summary>
    /// For rows unlocking at pLevel, maps the item name to maxCount minus ExMaxCount. For example,
    /// maxCount 3 with ExMaxCount 2 gives 1. A later row with the same name overwrites an earlier
    /// one.
    /// </summary>
    public static Dictionary<string, int> nowAvail(int pLevel)
    {
        Dictionary<string, int> result = new Dictionary<string, int>();
        foreach (ShopType stype in types)
        {
            if (stype.minLevel() == pLevel)
            {
                if (stype.ExMaxCount() == 0)
                {
                    result[stype.name] = 0;
                }
                else
                {
                    result[stype.name] = (stype.maxCount - stype.ExMaxCount());
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Adds LEVEL to the caller's dictionary before checking. On the given page, one row per
    /// uppercase name is kept. A later row replaces a disabled one when it has no failed condition,
    /// or when it fails only on level while the kept row fails for another reason. For example, a
    /// kept MAXCOUNT row gives way to a later NEEDLEVEL row.
    /// </summary>
    public static Dictionary<string, ShopType> getTypes(Dictionary<string, int> pParams, string pPage)
    {
        Dictionary<string, ShopType> result = new Dictionary<string, ShopType>();
        pParams["LEVEL"] = Player.instance.level;
        foreach (ShopType st in types)
        {
            if (st.page != pPage)
                continue;

            string name = st.name.ToUpper().Trim();
            disableType dc = st.checkConditions(pParams);

            if (!result.ContainsKey(name) || (result[name].disabled != null))
            {

                if (!result.ContainsKey(name))
                {
                    result[name] = st;
                    st.disabled = dc;
                }
                else
                    if ((dc == null) || ((dc.type == disType.NEEDLEVEL) && (result[name].disabled.type != disType.NEEDLEVEL)))
                    {
                        result[name] = st;
                        st.disabled = dc;
                    }
            }
        }
        return result;
    }

    /// <summary>
    /// Rows with an empty first cell are skipped. The header row must come before the item rows
    /// because index["price"] is read for each item, and repeated header titles throw from
    /// Hashtable.Add. Rows before any page line get an empty page.
    /// </summary>
    public static void Load()
    {
        string curPage = string.Empty;
        ArrayList shopTypes = new ArrayList();

        Table sTypeTable = Tables.GetTable("shop");
        shopTypes.Clear();
        Hashtable index = new Hashtable();
        foreach (string line in sTypeTable.lines)
        {
            string[] values = line.Split('\t');
            string name = values[0];
            if (name == string.Empty)
                continue;

            if (name == "name")
            {
                for (int i = 0; i < values.Length; i++)
                {
                    index.Add(values[i], i);
                }
                continue;
            }

            int pageId = name.IndexOf(pageTag);
            if (pageId > -1)
            {
                pageId = pageId + pageTag.Length;
                // For example, "page:farm" gives the page "farm".
                curPage = name.Substring(pageId, name.Length - pageId).Trim();

                // startPage is static and is set only once, from the first page seen.
                if (startPage == string.Empty)
                    startPage = curPage;
            }
            else
            {


                ShopType stt = new ShopType();
                stt.name = name;
                stt.page = curPage;

                stt.price = TableBase.GetCell(values, index["price"]);
                stt.init(TableBase.GetCell(values, index["condition"]));

                shopTypes.Add(stt);
            }
        }

        types = new ShopType[shopTypes.Count];

        for (int i = 0; i < shopTypes.Count; i++)
        {
            types[i] = shopTypes[i] as ShopType;
        }
    }
}
