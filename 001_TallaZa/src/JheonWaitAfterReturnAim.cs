using System.Collections;
using UnityEngine;

/// <summary>
/// Aim that holds Jheon in place with no end: its target is where he stands, it never arrives or
/// cancels, and it has no action.
/// </summary>
public class JheonWaitAfterReturnAim : CharacterMovingAim
{
	public JheonWaitAfterReturnAim()
		: base((ICharacter)LSGameManager.GameContext.Characters.Get(characters_id.Jheon))
	{
	}

	public override Vector3 NextTargetPoint
	{
		get
		{
			return base.transform.localPosition;
		}
	}

	public override bool IsArrived
	{
		get
		{
			return false;
		}
	}

	public override bool IsCancelled
	{
		get
		{
			return false;
		}
	}

	public override bool RequiresDash
	{
		get
		{
			return false;
		}
	}

	public override IEnumerator DoTargetAction()
	{
		yield break;
	}
}
