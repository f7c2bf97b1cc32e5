/*
 * Two kinds of data response: Succes, the default zero value, or Message.
 */
namespace SybeDex.DAL.Data
{
	public enum DataResponseType
	{
		Succes,
		Message
	}
}
