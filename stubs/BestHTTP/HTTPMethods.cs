// Stand-in for BestHTTP: the HTTP method names.
namespace BestHTTP
{
	public enum HTTPMethods : byte
	{
		Get,
		Head,
		Post,
		Put,
		Delete,
		Patch,
		Merge,
		Options
	}
}
