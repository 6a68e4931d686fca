/*
 * A key together with the sequence of elements grouped under it.
 */
namespace UniLinq
{
    using System.Collections;
    using System.Collections.Generic;

    public interface IGrouping<TKey, TElement> : IEnumerable, IEnumerable<TElement>
    {
        TKey Key { get; }
    }
}
