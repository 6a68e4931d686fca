/*
 * Sort direction for ordering; Ascending is the zero default.
 */
namespace UniLinq
{
	enum SortDirection
	{
		Ascending,
		Descending,
	}
}
