// Stand-in for the SimpleJSON plug-in: a JSON object with its keys in insertion order
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
	{
		private readonly List<string> _keys = new List<string>();
		private readonly Dictionary<string, JSONNode> _dict = new Dictionary<string, JSONNode>();
		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode node;
				return _dict.TryGetValue(aKey, out node) ? node : new JSONLazyCreator(this, aKey);
			}
			set { Add(aKey, value); }
		}
		// By index: reads null and writes nothing outside the keys already held.
		public override JSONNode this[int aIndex]
		{
			get { return aIndex < 0 || aIndex >= _keys.Count ? null : _dict[_keys[aIndex]]; }
			set
			{
				if (aIndex >= 0 && aIndex < _keys.Count) _dict[_keys[aIndex]] = value;
			}
		}
		public override int Count { get { return _keys.Count; } }
		public IEnumerable<string> Keys { get { return _keys; } }
		public bool ContainsKey(string aKey) { return _dict.ContainsKey(aKey); }
		public override void Add(string aKey, JSONNode aItem)
		{
			// A null key is stored under the empty key, so each later one, and each Add(item),
			// replaces it; SimpleJSON gives every null or empty key a new unique name instead.
			if (aKey == null) aKey = "";
			if (!_dict.ContainsKey(aKey)) _keys.Add(aKey);
			_dict[aKey] = aItem;
		}
		public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
		{
			foreach (var key in _keys) yield return new KeyValuePair<string, JSONNode>(key, _dict[key]);
		}
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < _keys.Count; i++)
			{
				if (i > 0) sb.Append(',');
				WriteString(sb, _keys[i]);
				sb.Append(':');
				Write(sb, _dict[_keys[i]]);
			}
			sb.Append('}');
		}
	}
}
