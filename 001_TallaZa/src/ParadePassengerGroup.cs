/*
 * Inspector holder for the containers making up one parade passenger group.
 */
using UnityEngine;

public class ParadePassengerGroup : MonoBehaviour {

    public VehiclePassengerContainer[] passengerContainers;
}
