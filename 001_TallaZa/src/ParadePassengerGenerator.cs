/*
 * Dresses up parade vehicles whose passengers come in groups, giving each group its own character
 * color. GeneratePassengers goes through the groups in order and fills every container of a group
 * via TakeInPassenger. It then hands that group's visitors and a color to DressUpPassengers, which
 * resolves the color through the game context and assigns body sets and cloths. Colors are drawn
 * without repeats until the pool empties, and then the pool is refilled.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class ParadePassengerGenerator : MonoBehaviour,IVehiclePassengerGenerator
{
    public ParadePassengerGroup[] passengerGroups;
    public CharacterColorType[] availableColors;

    public virtual void GeneratePassengers(Vehicle vehicle)
    {
        var passengers= new List<VehicleVisitor>();
        // Colors still unused in this call. Each picked color is removed, so consecutive groups
        // differ.
        var colors = new HashSet<CharacterColorType>();

        foreach (var group in passengerGroups)
        {
            // Refills when the pool is empty, which also covers the first group. Example: with
            // availableColors {A, B} and three groups, the first two groups get A and B, and the
            // third draws from a fresh {A, B}.
            if (colors.Count == 0)
            {
                if (availableColors.Length == 0)
                {
                    //指定がなかったら全部
                    colors = new HashSet<CharacterColorType>(Enum.GetValues(typeof(CharacterColorType)).Cast<CharacterColorType>());
                }
                else
                {
                    //指定あり
                    colors = new HashSet<CharacterColorType>(availableColors);
                }
            }

            var color = SE9Utility.PickRandom(colors);
            colors.Remove(color);

            // One list instance is reused, so each DressUpPassengers call sees only the current
            // group's visitors.
            passengers.Clear();
            foreach (var container in group.passengerContainers)
            {
                var passenger= container.TakeInPassenger(vehicle);
                passengers.Add(passenger.GetComponent<VehicleVisitor>());
            }
            DressUpPassengers(vehicle, passengers, color);
        }
    }

    protected virtual void DressUpPassengers(Vehicle vehicle,
        IEnumerable<VehicleVisitor> passengers,CharacterColorType color)
    {
        // Maps the color enum to its CharacterColor entry in the game context before dressing.
        DressUpPassengers(vehicle,passengers,LSGameManager.GameContext.CharacterColors.Get(color));
    }

    protected virtual void DressUpPassengers(Vehicle vehicle, 
        IEnumerable<VehicleVisitor> passengers, CharacterColor color)
    {
        // These used-sets exist only for one call, which is one group. Repeats are avoided within
        // a group but not across groups.
        var usedBodySets = new HashSet<VehiclePassengerGenerator.BodySetData>();
        // Cloths are tracked by reference identity, not by any equality Cloth itself defines.
        var usedCloths = new HashSet<Cloth>(new ReferenceEqualityComparer<Cloth>());
        var vehiclePassengerCloths = vehicle.VehicleData.GetPassengers().Select(x => x.Cloth).Distinct().ToArray();
        // Body data here comes from the color's own context, not the global game context.
        var context = color.Context;
        var player = context.Player;
        // Keeps body sets tagged with this color or with no color. Distinct then merges sets whose
        // three body ids match.
        var nonThemeBodyClothSets = context.NonThemeBodyClothSetData.Where(x => x.CharacterColor == color || x.CharacterColor == null)
                                                                                                                                    .Select(x => new VehiclePassengerGenerator.BodySetData(x.BaseBody, x.EyeBody, x.FaceBody))
                                                                                                                                    .Distinct().ToList();

        foreach (var passenger in passengers)
        {
            var parts = passenger.GetComponent<CharacterSprite>();
            parts.ResetParts();
            //(本当は、パラレードの乗客は必ずキャラクターじゃないとだめだけど、ダメだったら
            //パーツからランダムに・・・みたいな連中を突っ込んでおくか)
            if (!vehiclePassengerCloths.Any())
            {
                // Reached when the vehicle's data lists no passenger cloths; every passenger then
                // gets random parts.
                CharacterHelper.AttachRandomPartsTo(context, parts);
            }
            else
            {
                // Each passenger gets one body set (base, eye, face) and one cloth. Both are
                // recorded so that later passengers get different ones while unused ones remain.
                var bodySet = this.PickRandomAvoidingDuplicate(nonThemeBodyClothSets, usedBodySets);
                bodySet.BaseBody.AttachPartsTo(parts);
                bodySet.EyeBody.AttachPartsTo(parts);
                bodySet.FaceBody.AttachPartsTo(parts);
                usedBodySets.Add(bodySet);

                var cloth = this.PickRandomAvoidingDuplicate(vehiclePassengerCloths, usedCloths);
                cloth.AttachPartsTo(parts);
                usedCloths.Add(cloth);
            }

        }
    }

    /// <summary>
    /// Starts at a random index and steps forward, wrapping at the end, to the first element not in
    /// usedSet. This ends because at least one element is unused. Example: for [A, B, C] with A and
    /// B used and a start of 0, it checks A and B and returns C. If all elements are used, it logs
    /// a warning and returns the random element as is. The caller adds the result to usedSet.
    /// </summary>
    private T PickRandomAvoidingDuplicate<T>(IList<T> collection, HashSet<T> usedSet)
    {
        var overExhausted = false;
        if (usedSet.IsSupersetOf(collection))
        {
            Debug.LogWarning("Collection exhausted!");
            overExhausted = true;
        }

        var randomIndex = UnityEngine.Random.Range(0, collection.Count);
        if (!overExhausted && collection.Count != 1)
        {
            for (; usedSet.Contains(collection[randomIndex]); randomIndex = (randomIndex + 1) % collection.Count)
            {
            }
        }

        return collection[randomIndex];
    }
}
