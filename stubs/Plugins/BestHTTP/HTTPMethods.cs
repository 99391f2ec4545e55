// Stand-in for the BestHTTP plug-in: request methods
namespace BestHTTP
{
	public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch }
}
