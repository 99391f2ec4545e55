/// <summary>
/// The HTTP verbs a request may use, from Get through Delete.
/// </summary>
public enum EHTTPMethod
{
	Get,
	Post,
	Put,
	Patch,
	Head,
	Delete
}
