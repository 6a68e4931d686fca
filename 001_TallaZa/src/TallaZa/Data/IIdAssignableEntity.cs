namespace TallaZa.Data
{
    /// database id is assigned after creation
    public interface IIdAssignableEntity : IEntity
    {
        /// <summary>
        /// Redeclared with a setter so the id can be filled in after creation; IdAssigned tells
        /// whether that has happened.
        /// </summary>
        new int Id { get; set; }
        bool IdAssigned { get; }
    }
}
