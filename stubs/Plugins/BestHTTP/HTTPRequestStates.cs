// Stand-in for the BestHTTP plug-in: request states
namespace BestHTTP
{
	public enum HTTPRequestStates { Initial, Processing, Finished, Error }
}
