/*
 * Enumerates the font family classes used in an RTF font table.
 */
#region RtfSerializable

namespace QuaveZa.Rtf
{
	public enum FontFamily
	{
		Nil,
		Roman,
		Swiss,
		Modern,
		Script,
		Decor,
		Tech,
		Bid
	}
}

#endregion
