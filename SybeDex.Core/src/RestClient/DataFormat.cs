/*
 * Names four data formats, each pinned to an explicit integer from zero to three.
 */
namespace SybeDex.RestClient
{
    public enum DataFormat
    {
        Json = 0,
        Xml = 1,
        None = 2,
        Image = 3
    }
}
