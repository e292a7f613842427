using System;

/// <summary>
/// An amount of one item (a price, a need or a reward); saved as {"name", "count"}.
/// </summary>
[Serializable]
public class ItemPrice
{
	public string typeName;
	public int count;

	public ItemPrice(string pTypeName, int pCount)
	{
		typeName = pTypeName;
		count = pCount;
	}

	public ItemPrice(JSONObject data)
	{
		typeName = data.GetField("name").str;
		count = (int)data.GetField("count").n;
	}

	public JSONObject serialize()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("name", typeName);
		json.AddField("count", count);
		return json;
	}
}
