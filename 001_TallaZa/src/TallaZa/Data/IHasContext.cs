/*
 * Gives read and write access to a context restricted to Context subclasses.
 */
namespace TallaZa.Data
{
    public interface IHasContext<T> where T : Context
    {
        T Context { get; set; }
    }
}
