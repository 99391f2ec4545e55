// Stand-in for the SimpleJSON plug-in: what a missing key reads as; it equals null and joins its parent once written to
using System.Text;

namespace SimpleJSON
{
	internal class JSONLazyCreator : JSONNode
	{
		private readonly JSONNode _parent;
		private readonly string _key;
		private JSONNode _made;
		public JSONLazyCreator(JSONNode parent, string key)
		{
			_parent = parent;
			_key = key;
		}
		private T Make<T>(T node) where T : JSONNode
		{
			if (_made != null) return (T)_made;
			_made = node;
			if (_key == null) _parent.Add(node);
			else _parent[_key] = node;
			return node;
		}
		public override JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this, null); }
			set { Make(new JSONArray()).Add(value); }
		}
		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set { Make(new JSONClass())[aKey] = value; }
		}
		public override void Add(JSONNode aItem) { Make(new JSONArray()).Add(aItem); }
		public override void Add(string aKey, JSONNode aItem) { Make(new JSONClass()).Add(aKey, aItem); }
		public override string Value { get { return ""; } set { Make(new JSONData(value)); } }
		public override JSONArray AsArray { get { return Make(new JSONArray()); } }
		public override JSONClass AsObject { get { return Make(new JSONClass()); } }
		internal override void Write(StringBuilder sb) { sb.Append("null"); }
	}
}
