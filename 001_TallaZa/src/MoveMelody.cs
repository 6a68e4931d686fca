/*
 * Drives a melody sprite that appears at random spots inside the scroll and stage bounds, eases
 * upward and then deactivates itself. StartSpawnCycle invokes SpawnCycle repeatedly. Each spawn
 * activates and repositions the object, sets a rise target five units up, and plays the animation
 * forward and then once in reverse. Update moves the sprite each frame and respawns it whenever it
 * leaves the bounds.
 */
using UnityEngine;

public class MoveMelody : MonoBehaviour
{
	private const float MELODY_Z = -2.5f;
	private const string SPAWN_CYCLE_METHOD_NAME = "SpawnCycle";

	[SerializeField]
	private float melodyMinimumY = -800f;
	[SerializeField]
	private float melodyMaxY = 410f;

	[SerializeField]
	private int melodyMinumunScale = 2;
	[SerializeField]
	private int melodyMaxScale = 4;

	[SerializeField]
	private Vector3 targetPosition;
	private readonly Vector3 TARGET_VECTOR = Vector3.up * 5;

	private float cycleTime;
	private float yVelocity;

	private SsSprite melodySsSprite;
	private LSScrollManager scrollManager;

	private void Awake()
	{
		scrollManager = SE9Singleton<LSScrollManager>.Instance;
		melodySsSprite = GetComponent(typeof(SsSprite)) as SsSprite;
		// cycleTime is the end frame divided by the target frame rate, doubled. It serves as both
		// the SmoothDamp time and the spawn period.
		cycleTime = melodySsSprite.EndFrame / Application.targetFrameRate * 2;

		// Starts inactive; only SpawnCycle activates it.
		gameObject.SetActive(false);
	}

	private void Update()
	{
		// Section numbers times 190 give the stage's local x range. Outside that range, or outside
		// the scroll bounds, the melody jumps to a new random position.
		if (
			transform.localPosition.x > scrollManager.RightLocalBoundX ||
			transform.localPosition.x < scrollManager.LeftLocalBoundX ||
			LSGameManager.sectionManager.MaxSectionNumber * 190 < transform.localPosition.x ||
			LSGameManager.sectionManager.MinimumSectionNumber * 190 > transform.localPosition.x)
		{
			transform.localPosition = GetMelodyRandomPosition();
		}
		else
		{
			Vector3 currentPosition = transform.position;
			var y =
				Mathf.SmoothDamp(currentPosition.y, targetPosition.y, ref yVelocity, cycleTime);
			transform.position = new Vector3(transform.position.x, y, transform.position.z);
			// Rising past melodyMaxY in local space deactivates it until the next spawn.
			if (transform.localPosition.y > melodyMaxY)
			{
				gameObject.SetActive(false);
			}
		}
	}

	public void StartSpawnCycle()
	{
		// The first spawn is delayed by a random part of one cycle.
		var spawnOffset = UnityEngine.Random.Range(0, cycleTime);
		InvokeRepeating(SPAWN_CYCLE_METHOD_NAME, spawnOffset, cycleTime);
	}

	public void CancelSpawnCycle()
	{
		CancelInvoke(SPAWN_CYCLE_METHOD_NAME);
	}

	private void SpawnCycle()
	{
		gameObject.SetActive(true);
		transform.localPosition = GetMelodyRandomPosition();
		transform.localScale = GetMelodyRandomScale();
		targetPosition = transform.position + TARGET_VECTOR;
		melodySsSprite.AnimFrame = 0;
		melodySsSprite.PlayCount = 1;
		int finished = 0;
		// The callback captures the finished counter. The first completion replays the animation
		// in reverse from the end frame; later completions only increment the counter.
		melodySsSprite.AnimationFinished = (sprite) =>
		{
			if (finished == 0)
			{
				melodySsSprite.PlayDirection = SsAnimePlayDirection.Reverse;
				melodySsSprite.AnimFrame = melodySsSprite.EndFrame;
				melodySsSprite.Play();

			}
			++finished;
		};
		melodySsSprite.Play();
	}

	private Vector3 GetMelodyRandomScale()
	{
		int scale = UnityEngine.Random.Range(melodyMinumunScale, melodyMaxScale + 1);
		return new Vector3(scale, scale, 1);
	}

	private Vector3 GetMelodyRandomPosition()
	{
		float diffY = melodyMaxY - melodyMinimumY;
		// y is drawn from the lower 70% of the range. With the defaults, -800 to 410 gives a span
		// of 1210, so the upper limit is -800 + 847 = 47.
		float preferedMaxY = diffY * 0.7f + melodyMinimumY;

		var positionY = UnityEngine.Random.Range(melodyMinimumY, preferedMaxY);

		var scrollManagerRightBound = LSGameManager.sectionManager.MaxSectionNumber * 190;
		var scrollManagerLeftBound = LSGameManager.sectionManager.MinimumSectionNumber * 190;
		var positionRight = scrollManager.RightLocalBoundX;
		var positionLeft = scrollManager.LeftLocalBoundX;

		//스테이지 시작점/끝점 가림 방지
		if (positionLeft < scrollManagerLeftBound)
		{
			positionLeft = scrollManagerLeftBound;
		}
		if (positionRight > scrollManagerRightBound)
		{
			positionRight = scrollManagerRightBound;
		}

		var positionX = UnityEngine.Random.Range(positionRight, positionLeft);

		return new Vector3(positionX, positionY, MELODY_Z);
	}

	float GetShiftedPosition(float currentPosition, float previousPosition, float shiftAmount)
	{
		var resultPosition = 0f;
		if (currentPosition < previousPosition)
		{
			resultPosition = Mathf.Clamp(currentPosition, float.NegativeInfinity, previousPosition - shiftAmount);
		}
		else
		{
			resultPosition = Mathf.Clamp(currentPosition, previousPosition + shiftAmount, float.PositiveInfinity);
		}

		return resultPosition;
	}
}
