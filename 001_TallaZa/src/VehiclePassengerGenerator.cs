/*
 * Base passenger generator for vehicles with one flat list of containers. GeneratePassengers fills
 * each container via TakeInPassenger. DressUpPassengers then gives each passenger a non-theme body
 * set and one of the vehicle's passenger cloths, avoiding repeats within the vehicle until a pool
 * runs out. Both steps are virtual so subclasses can change seating or dressing. BodySetData is
 * the body-set key and is compared by the ids of its three bodies.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data;
using System.Linq;

/// <summary>
/// 乗り物の乗客を乗せて、見た目を設定する
/// </summary>
public class VehiclePassengerGenerator : MonoBehaviour,IVehiclePassengerGenerator
{
    public VehiclePassengerContainer[] passengerContainers;

    public virtual void GeneratePassengers(Vehicle vehicle)
    {
        var passengers = new List<GameObject>();
        foreach (var container in passengerContainers)
        {
            var passenger = container.TakeInPassenger(vehicle);
            passengers.Add(passenger);
        }
        DressUpPassengers(vehicle, passengers);
    }

    protected virtual void DressUpPassengers(Vehicle vehicle, IEnumerable<GameObject> passengers)
    {
        var usedBodySets = new HashSet<BodySetData>();
        var usedCloths = new HashSet<Cloth>(new ReferenceEqualityComparer<Cloth>());
        // The vehicle's passenger cloths without duplicates. When this is empty, every passenger
        // gets random parts.
        var vehiclePassengerCloths = vehicle.VehicleData.GetPassengers().Select(x => x.Cloth).Distinct().ToArray();
        var context = LSGameManager.GameContext;
        // Every non-theme body set from the global game context is eligible here, with no color
        // filter.
        var nonThemeBodyClothSets= context.NonThemeBodyClothSetData.Select(x=>
            new BodySetData(x.BaseBody, x.EyeBody, x.FaceBody)).Distinct().ToList();

        foreach (var passenger in passengers)
        {
            var parts = passenger.GetComponent<CharacterSprite>();
            parts.ResetParts();
            //(本当は、パラレードの乗客は必ずキャラクターじゃないとだめだけど、ダメだったら
            //パーツからランダムに・・・みたいな連中を突っ込んでおくか)
            if(!vehiclePassengerCloths.Any())
            {
                CharacterHelper.AttachRandomPartsTo(context, parts);
            }
            else
            {
                var bodySet = this.PickRandomAvoidingDuplicate(nonThemeBodyClothSets,usedBodySets);
                bodySet.BaseBody.AttachPartsTo(parts);
                bodySet.EyeBody.AttachPartsTo(parts);
                bodySet.FaceBody.AttachPartsTo(parts);
                usedBodySets.Add(bodySet);

                var cloth = this.PickRandomAvoidingDuplicate(vehiclePassengerCloths,usedCloths);
                cloth.AttachPartsTo(parts);
                usedCloths.Add(cloth);
            }

        }
    }

    /// <summary>
    /// Steps forward, wrapping, from a random start to the first element not in usedSet. If every
    /// element is used, it logs a warning and allows a repeat. Example: [A, B, C] with {B} used and
    /// a start of 1 returns C. The caller records the result.
    /// </summary>
    private T PickRandomAvoidingDuplicate<T>(IList<T> collection,HashSet<T> usedSet)
    {
        var overExhausted = false;
        if(usedSet.IsSupersetOf(collection))
        {
            Debug.LogWarning("Collection exhausted!");
            overExhausted = true;
        }

        var randomIndex = UnityEngine.Random.Range(0,collection.Count);
        if(!overExhausted && collection.Count != 1)
        {
            for(; usedSet.Contains(collection[randomIndex]); randomIndex = (randomIndex + 1) % collection.Count)
            {
            }
        }

        return collection[randomIndex];
    }

    /// <summary>
    /// Key for one body set. Equals and GetHashCode use body ids, so sets built from different Body
    /// instances with the same ids count as duplicates in Distinct and HashSet.
    /// </summary>
    public struct BodySetData:IEquatable<BodySetData>
    {
        public Body BaseBody;
        public Body EyeBody;
        public Body FaceBody;

        public BodySetData(Body baseBody,Body eyeBody,Body faceBody)
        {
            BaseBody = baseBody;
            EyeBody = eyeBody;
            FaceBody = faceBody;
        }

        public bool Equals(BodySetData other)
        {
                return
                    BaseBody.EqualsId(other.BaseBody) &&
                    EyeBody.EqualsId(other.EyeBody) &&
                    FaceBody.EqualsId(other.FaceBody);
        }

        public override bool Equals(object obj)
        {
            if(obj == null)
        {
                return false;
            }

            //BodySetData
            if(obj.GetType() != typeof(BodySetData))
            {
                return false;
            }

            var s = (BodySetData)obj;
            return Equals(s);
        }

        public override int GetHashCode()
        {
            // XOR of the three id hashes, where a null body contributes 0. Sets that are equal
            // share ids and therefore hashes.
            return (BaseBody != null ? BaseBody.Id.GetHashCode() : 0) ^
                    (EyeBody == null ? 0 : EyeBody.Id.GetHashCode()) ^
                    (FaceBody == null? 0 : FaceBody.Id.GetHashCode());
        }
    }
}
