/*
 * Movement aim that makes Jheon dash right until he is five sections past the street's last
 * section, with no action on arrival.
 */
using System.Collections;
using UnityEngine;

public class JheonGoingAwayToHelpAim : CharacterMovingAim
{
	private const float MARGIN_SECTIONS = 5f;

	public JheonGoingAwayToHelpAim()
		: base((ICharacter)LSGameManager.GameContext.Characters.Get(characters_id.Jheon))
	{
	}

	public override Vector3 NextTargetPoint
	{
		get
		{
			// The target is read again each time, so it stays 100 units ahead and keeps him moving
			// right.
			return base.transform.localPosition + Vector3.right * 100f;
		}
	}

	public override bool IsArrived
	{
		get
		{
			LSSectionManager instance = SE9Singleton<LSSectionManager>.Instance;
			// With a last section of 40, he arrives at section 45 or beyond.
			return CurrentSection >= (float)instance.MaxSectionNumber + 5f;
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
			return true;
		}
	}

	public override IEnumerator DoTargetAction()
	{
		yield break;
	}
}
