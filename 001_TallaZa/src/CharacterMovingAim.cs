/*
 * Base for movement aims. An aim supplies the point to walk toward each frame, reports when it is
 * reached or cancelled and whether to run, and provides the coroutine to run on arrival. Both
 * constructors fill the model, object and transform through CharacterObjectManager, starting from
 * either the model or the game object.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// キャラクター移動の目的を表すクラス.
/// </summary>
public abstract class CharacterMovingAim
{
	protected ICharacter resident;
	protected GameObject gameObject;
	protected Transform transform;
	
	public abstract UnityEngine.Vector3 NextTargetPoint { get; }
	public abstract bool IsArrived { get; }
	public abstract bool IsCancelled { get; }	
	public abstract bool RequiresDash { get; }
	public abstract IEnumerator DoTargetAction ();

	public CharacterMovingAim (ICharacter resident)
	{
		this.resident = resident;
		this.gameObject = CharacterObjectManager.Instance.Get (resident);
		this.transform = this.gameObject.transform;	
	}
	
	public CharacterMovingAim(GameObject characterGO)
	{
		this.gameObject = characterGO;
		this.transform = gameObject.transform;
		this.resident = CharacterObjectManager.Instance.GetModel(characterGO);
	}
		
	protected float CurrentSection {
		get {
			return LSMoveObjectUtil.CalcSectionNumberOf(this.gameObject);
		}
	}
		
	protected Lane CurrentLane {
		get {
			return LSMoveObjectUtil.CalcLaneOf(this.gameObject);
		}
	}	
}
