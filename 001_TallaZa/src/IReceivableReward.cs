/*
 * A reward with a type, settable quantity and name, received into a StreetContext.
 */
using TallaZa.Data;

public interface IReceivableReward
{
    LSReceivableRewardType RewardType { get; }
    int Quantity { get; set; }

    string Name { get; }

    void Receive(StreetContext street);
}
