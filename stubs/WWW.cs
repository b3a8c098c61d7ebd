// Stand-in for Unity's WWW and WWWForm: there is no network; a request is kept (its url and fields) and logged,
// never sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
		public void AddField(string fieldName, string value) => fields[fieldName] = value;
	}

	public class WWW
	{
		readonly string url;
		readonly WWWForm form;

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			this.form = form;
			Debug.Log("WWW (not sent): POST " + url + " " + string.Join("&", form.fields.Select(f => f.Key + "=" + f.Value)));
		}
	}
}
