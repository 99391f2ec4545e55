// Stand-in for the BestHTTP plug-in: a received reply
using System.Text;

namespace BestHTTP
{
	public class HTTPResponse
	{
		public int StatusCode { get; internal set; }
		public string Message { get; internal set; }
		internal byte[] Data { get; set; }
		public string DataAsText { get { return Data == null ? null : Encoding.UTF8.GetString(Data); } }
	}
}
