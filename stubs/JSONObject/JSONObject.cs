// Stand-in for the JSONObject library (a JSON value tree): the members the game calls. Parsing hands on
// to System.Text.Json; print() writes real JSON. A number keeps its text in str as well as its value in n.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public List<JSONObject> list = new List<JSONObject>();
	public List<string> keys = new List<string>();
	public string str;
	public float n;
	public bool b;

	public JSONObject()
	{
	}

	public JSONObject(Type t)
	{
		type = t;
	}

	public JSONObject(string json)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json ?? string.Empty))
				Read(doc.RootElement);
		}
		catch (JsonException e)
		{
			UnityEngine.Debug.LogWarning("JSONObject: not JSON (" + e.Message + "): " + json);
		}
	}

	JSONObject(JsonElement e)
	{
		Read(e);
	}

	void Read(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				type = Type.OBJECT;
				foreach (JsonProperty p in e.EnumerateObject())
				{
					keys.Add(p.Name);
					list.Add(new JSONObject(p.Value));
				}
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				foreach (JsonElement item in e.EnumerateArray())
					list.Add(new JSONObject(item));
				break;
			case JsonValueKind.String:
				type = Type.STRING;
				str = e.GetString();
				break;
			case JsonValueKind.Number:
				SetNumber(float.Parse(e.GetRawText(), CultureInfo.InvariantCulture), e.GetRawText());
				break;
			case JsonValueKind.True:
			case JsonValueKind.False:
				type = Type.BOOL;
				b = e.GetBoolean();
				break;
		}
	}

	void SetNumber(float value, string text)
	{
		type = Type.NUMBER;
		n = value;
		str = text;
	}

	public static implicit operator bool(JSONObject o)
	{
		return (object)o != null;
	}

	// A null value is left out, as the library leaves it out.
	public void Add(JSONObject obj)
	{
		if (!obj)
			return;
		if (type == Type.NULL)
			type = Type.ARRAY;
		list.Add(obj);
	}

	public void AddField(string name, JSONObject obj)
	{
		if (!obj)
			return;
		if (type == Type.NULL)
			type = Type.OBJECT;
		keys.Add(name);
		list.Add(obj);
	}

	public void AddField(string name, string val)
	{
		AddField(name, new JSONObject(Type.STRING) { str = val });
	}

	public void AddField(string name, bool val)
	{
		AddField(name, new JSONObject(Type.BOOL) { b = val });
	}

	public void AddField(string name, float val)
	{
		JSONObject obj = new JSONObject();
		obj.SetNumber(val, val.ToString("R", CultureInfo.InvariantCulture));
		AddField(name, obj);
	}

	public void AddField(string name, int val)
	{
		JSONObject obj = new JSONObject();
		obj.SetNumber(val, val.ToString(CultureInfo.InvariantCulture));
		AddField(name, obj);
	}

	public bool HasField(string name)
	{
		return type == Type.OBJECT && keys.Contains(name);
	}

	public JSONObject GetField(string name)
	{
		return GetField(name, null);
	}

	public JSONObject GetField(string name, JSONObject fallback)
	{
		return HasField(name) ? list[keys.IndexOf(name)] : fallback;
	}

	public string GetStringField(string name)
	{
		JSONObject obj = GetField(name);
		return obj != null ? obj.str : null;
	}

	public JSONObject this[string name]
	{
		get { return GetField(name); }
	}

	/// <summary>
	/// Output is always compact here, while the library's print also takes a pretty flag for
	/// indented text.
	/// </summary>
	public string print()
	{
		StringBuilder sb = new StringBuilder();
		Print(sb);
		return sb.ToString();
	}

	void Print(StringBuilder sb)
	{
		switch (type)
		{
			case Type.OBJECT:
				sb.Append('{');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0)
						sb.Append(',');
					Quote(sb, keys[i]);
					sb.Append(':');
					PrintValue(sb, list[i]);
				}
				sb.Append('}');
				break;
			case Type.ARRAY:
				sb.Append('[');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0)
						sb.Append(',');
					PrintValue(sb, list[i]);
				}
				sb.Append(']');
				break;
			case Type.STRING:
				Quote(sb, str);
				break;
			case Type.NUMBER:
				sb.Append(float.IsFinite(n) ? str : "null");
				break;
			case Type.BOOL:
				sb.Append(b ? "true" : "false");
				break;
			default:
				sb.Append("null");
				break;
		}
	}

	static void PrintValue(StringBuilder sb, JSONObject obj)
	{
		if (obj == null)
			sb.Append("null");
		else
			obj.Print(sb);
	}

	static void Quote(StringBuilder sb, string s)
	{
		if (s == null)
		{
			sb.Append("null");
			return;
		}
		sb.Append('"').Append(JsonEncodedText.Encode(s, JavaScriptEncoder.UnsafeRelaxedJsonEscaping).Value).Append('"');
	}

	public override string ToString()
	{
		return print();
	}
}
