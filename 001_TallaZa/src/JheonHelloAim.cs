/*
 * Aim that keeps Jheon where he stands and counts as arrived at once, so only its action runs: it
 * shows the Hello icon, plays a sound and plays the Hello motion through to the end.
 */
using System.Collections;
using UnityEngine;

public class JheonHelloAim : CharacterMovingAim
{
	public JheonHelloAim()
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
			return true;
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
		ResidentIconController iconController = base.gameObject.GetComponent<ResidentIconController>();
		iconController.Activate(ResidentIconType.Hello);
		CharacterSprite sprite = base.gameObject.GetComponent<CharacterSprite>();
		sprite.SetSpeed(1f);
		SoundManager.Instance.PlaySe(SoundManager.SeType.se07);
		// The icon stays up until the animation coroutine has finished.
		yield return sprite.StartCoroutine(sprite.PlayAnimationAndWait(CharacterMotionType.Hello, false));
		// Passing false keeps any tap handlers registered for the Hello icon.
		iconController.Inactivate(ResidentIconType.Hello, false);
	}
}
