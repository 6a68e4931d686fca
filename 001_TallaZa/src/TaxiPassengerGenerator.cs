/*
 * Dresses each taxi passenger as one of three fixed characters picked at random. If the character
 * lookup returns null, the passenger gets random parts instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class TaxiPassengerGenerator : VehiclePassengerGenerator
{
    public static readonly ReadOnlyCollection<characters_id> PASSENGER_CHARACTERS = Array.AsReadOnly(new[]
        {
            characters_id.TaxiPassenger1,
            characters_id.TaxiPassenger2,
            characters_id.TaxiPassenger3,
        });

    protected override void DressUpPassengers(Vehicle vehicle, IEnumerable<GameObject> passengers)
    {
        foreach (var passenger in passengers)
        {
            // Picks independently for each passenger, so several passengers may get the same
            // character.
            var characterId = SE9Utility.PickRandom(PASSENGER_CHARACTERS);
            var character = LSGameManager.GameContext.Characters.Get(characterId);
            if (character != null)
            {
                character.AttachPartsTo(passenger.GetComponent<CharacterSprite>());
            }
            else
            {
                // データが正しく入っていないだけなので、例外とか、致命的な処理を入れない
                Debug.LogWarning("character with id:" + characterId + " is null!!!");
                // Missing character data only logs a warning, and the passenger is still given
                // random parts.
                var context = LSGameManager.GameContext;
                CharacterHelper.AttachRandomPartsTo(context, passenger.GetComponent<CharacterSprite>());
            }
        }
    }
}
