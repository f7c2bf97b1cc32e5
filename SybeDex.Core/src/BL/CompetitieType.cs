/*
 * The kind of competition stored on a Match; Onbekend, being first, is the default zero value.
 */
namespace SybeDex.BL
{
	public enum CompetitieType
	{
		Onbekend,
		A1
	}
}
