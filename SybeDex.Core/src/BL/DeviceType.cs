namespace SybeDex.BL
{
	/// <summary>
	/// Sent lower-cased as the device parameter.
	/// </summary>
	public enum DeviceType
	{
		Android
	}
}
