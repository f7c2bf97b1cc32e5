/*
 * Names four HTTP request methods, numbered explicitly from zero so their integer values stay
 * fixed.
 */
namespace SybeDex.RestClient
{
	public enum HttpMethod
	{
		Get = 0,
		Post = 1,
		Put = 2,
		Delete = 3,
	}
}
