/*
 * Keeps Jheon strolling back and forth near his shop without end, within seven sections either
 * side of it and inside the street's limits. Each target point is one whole section ahead in the
 * current direction, and a less crowded lane is chosen whenever that section changes.
 */
using System.Collections;
using UnityEngine;

public class JheonStrollingAim : CharacterMovingAim
{
	private JheonsShopController jheonsShop;

	private Vector2 currentHorizontalDirection;

	private Lane targetLane;

	private int prevTargetSection;

	private float movingDistance;

	public JheonStrollingAim(JheonsShopController jheonsShop)
		: base((ICharacter)LSGameManager.GameContext.Characters.Get(characters_id.Jheon))
	{
		this.jheonsShop = jheonsShop;
		targetLane = ResidentMoveUtil.ChooseLaneAvoidingJam(CurrentSection, CurrentLane);
	}

	public float JheonsShopSection
	{
		get
		{
			return LSMoveObjectUtil.CalcSectionNumberOf(jheonsShop.transform);
		}
	}

	public float RightEndSection
	{
		get
		{
			LSSectionManager instance = SE9Singleton<LSSectionManager>.Instance;
			// With the shop at section 10 and a last section of 15, the right end is min(17, 15) =
			// 15.
			return Mathf.Min(JheonsShopSection + 7f, (float)instance.MaxSectionNumber);
		}
	}

	public float LeftEndSection
	{
		get
		{
			LSSectionManager instance = SE9Singleton<LSSectionManager>.Instance;
			return Mathf.Max(JheonsShopSection - 7f, (float)instance.MinimumSectionNumber);
		}
	}

	public override Vector3 NextTargetPoint
	{
		get
		{
			currentHorizontalDirection = NextHorizontalDirection;
			// Moving right from 3.4 targets section 4, and moving left targets 3. From exactly
			// 3.0, the targets are 4 and 2.
			int targetSection = ((!(currentHorizontalDirection.x > 0f)) ? Mathf.CeilToInt(CurrentSection - 1f) : Mathf.FloorToInt(CurrentSection + 1f));
			// The lane is chosen again only when the target section changes, so he does not switch
			// lanes within one step.
			if (targetSection != prevTargetSection)
			{
				targetLane = ResidentMoveUtil.ChooseLaneAvoidingJam(CurrentSection, CurrentLane);
			}
			prevTargetSection = targetSection;
			return LSMoveObjectUtil.CalcSectionLanePosition(targetSection, targetLane);
		}
	}

	private Vector2 NextHorizontalDirection
	{
		get
		{
			// He turns back only after passing an end, so he may slightly overshoot the range.
			// Inside it he keeps his direction, and a zero direction, as at the start, is set to a
			// random left or right.
			if (CurrentSection < LeftEndSection)
			{
				return Vector2.right;
			}
			if (CurrentSection > RightEndSection)
			{
				return -Vector2.right;
			}
			if (currentHorizontalDirection.x == 0f)
			{
				return SE9Utility.PickRandom(new Vector2[] { Vector2.right, -Vector2.right });
			}
			return currentHorizontalDirection;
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
