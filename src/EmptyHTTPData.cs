// The data of an HTTP call that carries no fields of its own.
public struct EmptyHTTPData
{
}
