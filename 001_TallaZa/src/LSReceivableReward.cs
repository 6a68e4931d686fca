/*
 * Factory for reward objects by type. Coin, heart and marble rewards need no target, but item
 * rewards need an item id. The overloads that take a target id look Item up in
 * LSGameManager.GameContext.Items and send every other type to the first overload, ignoring the
 * id.
 */
using TallaZa.Data;

public static class LSReceivableReward {
    public static IReceivableReward Create(LSReceivableRewardType type, int quantity, string coinTag, PaymentPlaceCode marbleCode = PaymentPlaceCode.NONE) {
        switch(type) {
        case LSReceivableRewardType.Coin:
            return new LSReceivableCoinReward(quantity, coinTag);
        case LSReceivableRewardType.Heart:
            return new LSReceivableHeartReward(quantity);
        case LSReceivableRewardType.Marble:
            return new LSReceivableMarbleReward(quantity, marbleCode);
        // Item rewards cannot be built here; the id-taking overloads handle them, and this path
        // logs and returns null.
        case LSReceivableRewardType.Item:
            UnityEngine.Debug.LogError("Item id must be specified.");
            return null;
        default:
            UnityEngine.Debug.LogError("unknown reward type: " + type);
            return null;
        }
    }

    public static IReceivableReward Create(LSReceivableRewardType type,
            int quantity, string coinTag, int targetId) {
        // Passes PaymentPlaceCode.NONE, so a marble reward built through this overload carries no
        // payment place.
        return Create(type, quantity, coinTag, PaymentPlaceCode.NONE, targetId);
    }

    public static IReceivableReward Create(LSReceivableRewardType type,
            int quantity, string coinTag, PaymentPlaceCode marbleCode, int targetId) {
        if (type == LSReceivableRewardType.Item) {
            var item = LSGameManager.GameContext.Items.Get(targetId);
            return new LSReceivableItemReward(item, quantity);
        } else {
            return Create(type, quantity, coinTag, marbleCode);
        }
    }

    /// <summary>
    /// A null targetId falls back to the id-less overload, so an Item reward with no id logs an
    /// error and yields null.
    /// </summary>
    public static IReceivableReward Create(LSReceivableRewardType type,
            int quantity, string coinTag, PaymentPlaceCode marbleCode, int? targetId) {
        if (targetId.HasValue) {
            return Create(type, quantity, coinTag, marbleCode, targetId.Value);
        } else {
            return Create(type, quantity, coinTag, marbleCode);
        }
    }
}
