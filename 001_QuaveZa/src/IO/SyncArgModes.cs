/*
 * Selects which side a sync argument applies to: source, destination, or both.
 */
namespace QuaveZa.IO
{
	public enum SyncArgModes
	{
		SourceOnly,
		DestinationOnly,
		Both,
	}
}
