/*
 * Tracks the player's progress on each master Confiscation from Context and runs the pending ones.
 * ExecuteConfiscations creates a player record for any confiscation not seen before. It then
 * starts Confiscate on those that are unprocessed or have failed once, and waits for all of them.
 * GetWaitingForConfirmation reads the same master list but returns only existing records that are
 * awaiting confirmation. Both methods require the Context to be attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using EVVEVEX;
using EVVEVEX.Promise;

public class PlayerConfiscationSet
        : ChangeableEntitySetBase<StreetContext, PlayerConfiscation>
{
    private IEntityLookup<int, PlayerConfiscation> lookupByConfiscationId;

    public PlayerConfiscationSet(StreetContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public PlayerConfiscationSet(StreetContext context,
                             IEnumerable<PlayerConfiscation> entities)
        : base(context, entities)
    {
        Initialize_Generated();
    }

    public PlayerConfiscationSet(StreetContext context)
        : base(context)
    {
        Initialize_Generated();
    }

    private void Initialize_Generated()
    {
        lookupByConfiscationId = this.MakeLookup<int>("ConfiscationId", x => x.ConfiscationId);
    }

    public PlayerConfiscation FindByConfiscationId(int key)
    {
        return lookupByConfiscationId[key].FirstOrDefault();
    }

    public EntityLookupResult<PlayerConfiscation> FindAllByConfiscationId(int key)
    {
        return lookupByConfiscationId[key];
    }

    public IPromise ExecuteConfiscations()
    {
        if (Context == null) {
            throw new InvalidOperationException("Context not yet attached.");
        }

        UnityEngine.Debug.Log("confiscate");
        var playerConfiscations = Context.Confiscations
            .Select(x => GetOrCreate(x))
            .Where(x => x.Status == player_confiscations_status.NotProcessed || x.Status == player_confiscations_status.OnceFailed);
        // ToArray runs the whole query at once, so missing player records are created and every
        // Confiscate call starts here, not later when the promise is observed.
        var confiscatePromises = playerConfiscations.Select(x => x.Confiscate()).ToArray();
        // Waits for all confiscations to settle and then logs each rejected one as a warning.
        return Promise.ResolveWhenAllSettled(confiscatePromises).Then((IPromise[] promises) => {
            foreach (var promise in promises.Where(x => x.State == PromiseState.Rejected)) {
				UnityEngine.Debug.LogWarning(promise.Error);
            }
        });
    }

    public IEnumerable<PlayerConfiscation> GetWaitingForConfirmation()
    {
        if (Context == null) {
            throw new InvalidOperationException("Context not yet attached.");
        }

        // Unlike ExecuteConfiscations, this never creates records, and confiscations with no
        // player record are dropped. The filter runs lazily each time the result is enumerated.
        return Context.Confiscations.Select(x => Get(x))
                .Where(x => x != null)
                .Where(x => x.Status == player_confiscations_status.WaitingForConfirmation);
    }

    public PlayerConfiscation GetOrCreate(Confiscation confiscation)
    {
        // This is a linear scan by ConfiscationId. A record is added only when none matches, so
        // this method gives each master confiscation at most one record.
        var playerConfiscation = this.FirstOrDefault(x => x.ConfiscationId == confiscation.Id);
        if (playerConfiscation == null)
        {
            playerConfiscation = new PlayerConfiscation(confiscation);
            AddInternal(playerConfiscation);
        }
        return playerConfiscation;
    }

    public PlayerConfiscation Get(Confiscation confiscation)
    {
        return this.FirstOrDefault(x => x.ConfiscationId == confiscation.Id);
    }
}
