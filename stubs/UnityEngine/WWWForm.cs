// Stand-in for Unity's WWWForm: fields posted by WWW as form data.
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
		}

		internal HttpContent Content()
		{
			return new FormUrlEncodedContent(fields);
		}
	}
}
