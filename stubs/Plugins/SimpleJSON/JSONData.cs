// Stand-in for the SimpleJSON plug-in: a string, number, bool or null value
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public class JSONData : JSONNode
	{
		internal enum Kind { String, Number, Bool, Null }
		private string _data;
		private Kind _kind;
		public override string Value { get { return _data; } set { _data = value; } }
		public JSONData(string aData) { _data = aData; }
		// quoted: true writes the text as a JSON string, false writes it as it stands
		public JSONData(string aData, bool quoted) { _data = aData; _kind = quoted ? Kind.String : Kind.Number; }
		internal JSONData(string aData, Kind kind) { _data = aData; _kind = kind; }
		public JSONData(int aData) : this(aData.ToString(CultureInfo.InvariantCulture), Kind.Number) { }
		public JSONData(uint aData) : this(aData.ToString(CultureInfo.InvariantCulture), Kind.Number) { }
		public JSONData(long aData) : this(aData.ToString(CultureInfo.InvariantCulture), Kind.Number) { }
		public JSONData(float aData) : this(aData.ToString("R", CultureInfo.InvariantCulture), Kind.Number) { }
		public JSONData(bool aData) : this(aData ? "true" : "false", Kind.Bool) { }
		internal override void Write(StringBuilder sb)
		{
			if (_kind == Kind.String || _data == null) WriteString(sb, _data ?? "");
			else sb.Append(_data);
		}
	}
}
