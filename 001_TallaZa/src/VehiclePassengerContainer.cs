/*
 * Holds one passenger seat on a vehicle. TakeInPassenger gets a visitor and parents it here with a
 * reset transform, the vehicle's layer, a waiting pose and no shadow. It sets the visitor's
 * payment range from the vehicle data and remembers the visitor. LetOffPassenger later runs a
 * coroutine that moves that visitor onto the street and sends it toward a shop.
 */
using System.Collections;
using UnityEngine;

public class VehiclePassengerContainer : MonoBehaviour
{
    public float delayToLetOff;
    public bool hideCharacter;

    GameObject passenger;
    
    public GameObject TakeInPassenger(Vehicle vehicle)
    {
        var passengerVisitor = VehicleVisitor.Get();
        passengerVisitor.transform.parent = transform;
        passengerVisitor.transform.ResetTransform();
        NGUITools.SetLayer(passengerVisitor.gameObject, vehicle.gameObject.layer);
        
        var sprite = passengerVisitor.GetComponent<CharacterSprite>();
        sprite.SetBaseMotion(CharacterMotionType.Wait);
        sprite.SetHFlip(Vector3.right);
        sprite.visibleShadow = false;
        
        var shopper = passengerVisitor.GetComponent<VisitorShopper>();
        shopper.SetPaymentRange(vehicle.VehicleData.MinPayment, vehicle.VehicleData.MaxPayment);

        // Hidden passengers stay inactive until the let-off coroutine activates them.
        if(hideCharacter)
        {
            passengerVisitor.gameObject.SetActive(false);
        }

        passenger = passengerVisitor.gameObject;

        return passengerVisitor.gameObject;
    }
    
    public Coroutine LetOffPassenger()
    {
        return StartCoroutine(_LetOffPassenger());
    }

    IEnumerator _LetOffPassenger()
    {
        // Does nothing if no passenger was taken in or if OnDisable has cleared it.
        if(passenger == null)
        {
            yield break;
        }

        if(0 < delayToLetOff)
        {
            yield return new WaitForSeconds(delayToLetOff);
        }
        
        passenger.gameObject.SetActive(true);
        // Reparented under the shared characters object. MarkParentAsChanged and the layer switch
        // take it out of the vehicle's rendering.
        passenger.transform.parent = LSGameManager.Instance.characters.transform;
        NGUITools.MarkParentAsChanged(passenger);
        NGUITools.SetLayer(passenger, LayerMask.NameToLayer("UICamera3D"));

        var passengerTrans = passenger.transform;
        // Puts it on the ground at lane 3 depth. x is then matched to this container's world x, so
        // the visitor appears where it sat.
        passengerTrans.localPosition = new Vector3(passengerTrans.localPosition.x, 0, LSMoveObjectUtil.ConvertLaneToZPosition(Lane.lane3));

        passengerTrans.SetTransformPositionX(transform.position.x);
        passengerTrans.localRotation = Quaternion.Euler(Vector3.zero);
        passengerTrans.rotation = Quaternion.identity;
        passengerTrans.localScale = Vector3.one;

        var sprite = passenger.GetComponent<CharacterSprite>();
        sprite.visibleShadow = true;

        var targetShop = VisitorHelper.ChooseTargetShop(passenger);
        passenger.GetComponent<VehicleVisitor>().Proceed(targetShop);
    }
    
    void OnDisable()
    {
        // After the container is disabled, a later LetOffPassenger finds no passenger.
        passenger = null;
    }
}
