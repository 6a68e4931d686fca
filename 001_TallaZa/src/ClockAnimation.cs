/*
 * Rotates three hand transforms every frame so they show the current local time of day as an
 * analog clock.
 */
using UnityEngine;

public class ClockAnimation : MonoBehaviour
{
	private const float HOURS_TO_DEGREES = 360f / 12f;
	private const float MINUTES_TO_DEGREES = 360f / 60f;
	private const float SECONDS_TO_DEGREES = 360f / 60f;

	public Transform hoursObject;
	public Transform minutesObject;
	public Transform secondsObject;

	void Update()
	{
		var now = LSDateTime.LocalNow.TimeOfDay;
		// At 3:30, TotalHours 3.5 gives -105 degrees, and TotalMinutes 210 gives -1260 degrees,
		// which wraps to the six position.
		this.hoursObject.localRotation = Quaternion.Euler(0f, 0f, (float)now.TotalHours * -HOURS_TO_DEGREES);
		this.minutesObject.localRotation = Quaternion.Euler(0f, 0f, (float)now.TotalMinutes * -MINUTES_TO_DEGREES);
		this.secondsObject.localRotation = Quaternion.Euler(0f, 0f, (float)now.TotalSeconds * -SECONDS_TO_DEGREES);
	}
}
