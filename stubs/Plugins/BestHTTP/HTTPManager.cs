// Stand-in for the BestHTTP plug-in: the manager, holding the one HttpClient all requests share
using System.Net.Http;

namespace BestHTTP
{
	public static class HTTPManager
	{
		internal static readonly HttpClient Client = new HttpClient();
		public static bool UseAlternateSSLDefaultValue { get; set; }
	}
}
