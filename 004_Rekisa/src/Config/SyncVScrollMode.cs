/*
 * Declares the two-value SyncVScrollMode enum, Cursor or DiffGroup.
 */
namespace Rekisa.Config
{
}

namespace Rekisa.Forms
{
	public enum SyncVScrollMode
	{
		Cursor,
		DiffGroup,
	}
}
