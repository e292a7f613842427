using System.Collections.Generic;

/// <summary>
/// A player known to the game: the own account or a friend whose farm can be visited. On a
/// visited farm each of the friend's buildings can be helped once, up to clicksPerVisit in all.
/// </summary>
public class Friend
{
	public const int clicksPerVisit = 5;

	public string FBid;
	public string Name = string.Empty;
	public string picture = string.Empty;
	public int level = 1;
	public int works;
	public List<int> clicked = new List<int>();

	public Friend(string pId)
	{
		FBid = pId;
	}

	public Friend(JSONObject pData)
	{
		FBid = pData.GetField("id").str;
		if (pData.HasField("name")) Name = pData.GetField("name").str;
		if (pData.HasField("picture")) picture = pData.GetField("picture").str;
		if (pData.HasField("level")) level = (int)pData.GetField("level").n;
	}

	public JSONObject Serialize()
	{
		JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
		data.AddField("id", FBid);
		data.AddField("name", Name);
		data.AddField("picture", picture);
		data.AddField("level", level);
		return data;
	}

	public bool canClick(int pEntityId)
	{
		return !clicked.Contains(pEntityId) && clicked.Count < clicksPerVisit;
	}

	/// <summary>
	/// Shows on the quest list how many helps are left on this farm.
	/// </summary>
	public void clickLost()
	{
		GUID.instance.facedQList.lost(clicksPerVisit - clicked.Count);
	}
}
