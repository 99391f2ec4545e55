// Stand-in for the SimpleJSON plug-in: the node base class (value access, conversions, parse, write)
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONNode
	{
		public virtual JSONNode this[int aIndex] { get { return null; } set { } }
		public virtual JSONNode this[string aKey] { get { return null; } set { } }
		public virtual string Value { get { return ""; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual void Add(string aKey, JSONNode aItem) { }
		public virtual void Add(JSONNode aItem) { Add("", aItem); }
		public int AsInt { get { int v; int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v); return v; } }
		public short AsShort { get { short v; short.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v); return v; } }
		public uint asUInt { get { uint v; uint.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v); return v; } }
		public float AsFloat { get { float v; float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v); return v; } }
		/// <summary>
		/// Non-bool text reads as its integer, so "yes" gives false and "2" gives true; SimpleJSON
		/// gives true for any non-empty text.
		/// </summary>
		public bool AsBool { get { bool v; return bool.TryParse(Value, out v) ? v : AsInt != 0; } set { Value = value ? "true" : "false"; } }
		public virtual JSONArray AsArray { get { return this as JSONArray; } }
		public virtual JSONClass AsObject { get { return this as JSONClass; } }
		internal virtual void Write(StringBuilder sb) { WriteString(sb, Value); }
		public override string ToString()
		{
			var sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}
		internal static void Write(StringBuilder sb, JSONNode node)
		{
			if (node == null || node is JSONLazyCreator) sb.Append("null");
			else node.Write(sb);
		}
		internal static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
		public static implicit operator JSONNode(string s) { return s == null ? null : new JSONData(s); }
		public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }
		// A missing key reads as a node that equals null; a data node equals a string of the same value.
		public static bool operator ==(JSONNode a, object b)
		{
			// SimpleJSON itself compares by reference here, apart from a missing key equalling
			// null, so there a data node never equals a string.
			if (ReferenceEquals(a, b)) return true;
			if (b == null) return a is JSONLazyCreator;
			if (a is JSONLazyCreator) return false;
			var s = b as string;
			return s != null && a is JSONData && a.Value == s;
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public static JSONNode Parse(string aJSON)
		{
			// Blank text gives null; anything else must be strict JSON, apart from comments and
			// trailing commas, or JsonDocument throws, whereas SimpleJSON's own parser also reads
			// loose input.
			if (string.IsNullOrWhiteSpace(aJSON)) return null;
			var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
			using (var doc = JsonDocument.Parse(aJSON, options))
			{
				return From(doc.RootElement);
			}
		}
		static JSONNode From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var obj = new JSONClass();
					foreach (var p in e.EnumerateObject()) obj.Add(p.Name, From(p.Value));
					return obj;
				case JsonValueKind.Array:
					var arr = new JSONArray();
					foreach (var item in e.EnumerateArray()) arr.Add(From(item));
					return arr;
				case JsonValueKind.String: return new JSONData(e.GetString());
				case JsonValueKind.Number: return new JSONData(e.GetRawText(), JSONData.Kind.Number);
				case JsonValueKind.True: return new JSONData(true);
				case JsonValueKind.False: return new JSONData(false);
				default: return new JSONData("null", JSONData.Kind.Null);
			}
		}
	}
}
