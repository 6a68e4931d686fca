/*
 * Entities expose a read-only integer Id.
 */
namespace TallaZa.Data
{
    public interface IEntity
    {
        int Id { get; }
    }
}
