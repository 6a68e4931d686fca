/*
 * Entity set that exposes a context object of the given type.
 */
namespace TallaZa.Data
{
    public interface IContextualEntitySet<TContext, TEntity>
    {
        TContext Context { get; }
    }
}
