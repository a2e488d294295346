/*
 * Immutable pairing of a display mode with the item count it was chosen for.
 */
namespace Zenmevel.Core.FileSearchWindow;

internal readonly struct IndexPlacement
{
	private readonly SearchDisplayMode kind;

	private readonly int count;

	public SearchDisplayMode Kind => kind;

	public int Count => count;

	public IndexPlacement(SearchDisplayMode kind, int count)
	{
		this.kind = kind;
		this.count = count;
	}
}
