/*
 * Names the GET and POST request methods, with Get as the default.
 */
namespace EvdaFen.Net
{
	public enum HttpRequestMethod
	{
		Get,
		Post
	}
}
