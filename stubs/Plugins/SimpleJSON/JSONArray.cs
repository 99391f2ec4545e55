// Stand-in for the SimpleJSON plug-in: a JSON array
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONArray : JSONNode, IEnumerable<JSONNode>
	{
		private readonly List<JSONNode> _list = new List<JSONNode>();
		public override JSONNode this[int aIndex]
		{
			get { return aIndex < 0 || aIndex >= _list.Count ? new JSONLazyCreator(this, null) : _list[aIndex]; }
			set
			{
				if (aIndex < 0 || aIndex >= _list.Count) _list.Add(value);
				else _list[aIndex] = value;
			}
		}
		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, null); }
			set { _list.Add(value); }
		}
		public override int Count { get { return _list.Count; } }
		public override void Add(string aKey, JSONNode aItem) { _list.Add(aItem); }
		public bool Contains(string aValue)
		{
			foreach (var node in _list)
			{
				if (node != null && node.Value == aValue) return true;
			}
			return false;
		}
		public IEnumerator<JSONNode> GetEnumerator() { return _list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < _list.Count; i++)
			{
				if (i > 0) sb.Append(',');
				Write(sb, _list[i]);
			}
			sb.Append(']');
		}
	}
}
