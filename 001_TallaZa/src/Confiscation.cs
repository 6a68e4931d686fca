/*
 * Column-mapped entity describing a confiscation, with two derived properties: whether the player
 * must confirm it, and which item it targets once a GameContext is attached.
 */
using System;
using TallaZa.Data;

public class Confiscation : IEntity, IHasContext<GameContext>
{
	public Confiscation()
	{
	}

    #region EntitySet Support

    public GameContext Context { get; set; }

    #endregion

    [Column("id")]
    public int Id { get; set; }

    [Column("confiscation_type")]
    public confiscations_confiscation_type ConfiscationType {get;set;}

    [Column("confiscation_target_id")]
    public int? ConfiscationTargetId { get; set; }

    [Column("confiscation_quantity")]
    public int ConfiscationQuantity { get; set; }

    [Column("leave_quantity")]
    public int LeaveQuantity { get; set; }

    [Column("done_message")]
    public string DoneMessage { get; set; }

    /// <summary>
    /// True exactly when DoneMessage is neither null nor empty.
    /// </summary>
    public bool RequiresPlayerConfirmation
    {
        get
        {
            return !string.IsNullOrEmpty(DoneMessage);
        }
    }

    /// <summary>
    /// Throws without Context even when the answer would be null. It returns null unless the type
    /// is Item and a target id is present, and otherwise looks the item up in Context.Items.
    /// </summary>
    public Item TargetItem
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("context not yet attached");
            }

            if (ConfiscationType != confiscations_confiscation_type.Item || ConfiscationTargetId == null)
            {
                return null;
            }

            return Context.Items.Get(ConfiscationTargetId.Value);
        }
    }
}
