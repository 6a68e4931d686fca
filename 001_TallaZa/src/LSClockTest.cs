/*
 * Test behavior that logs clock events. It registers handlers for the morning, daytime and night
 * arrivals and for time-zone changes, then logs the current time and time-zone name every three
 * seconds.
 */
using UnityEngine;
using System.Collections;

public class LSClockTest : MonoBehaviour {

    IEnumerator Start() {
        LSClock clock = LSClock.Instance;

        // eventhandler
        LSClock.MORNING.HasCome += (_sender, _eventArgs) => {
            Debug.Log(_eventArgs.Time.ToString() + ": Morning has come!");
        };
        LSClock.DAYTIME.HasCome += (_sender, _eventArgs) => {
            Debug.Log(_eventArgs.Time.ToString() + ": Daytime has come!");
        };
        LSClock.NIGHT.HasCome += (_sender, _eventArgs) => {
            Debug.Log(_eventArgs.Time.ToString() + ": Night has come!");
        };
        clock.TimeZoneHasChanged += (_sender, _eventArgs) => {
            Debug.Log(_eventArgs.Time.ToString() + ": time zone has changed!");
        };

        // The loop has no exit; the coroutine stops only when its MonoBehaviour is disabled or
        // destroyed.
        while(true) {
            LSTime now = clock.Now;
            string currentTimeZoneName = clock.CurrentTimeZone.Name;
            Debug.Log(now.ToString() + ": " + currentTimeZoneName);

            yield return new WaitForSeconds(3f);
        }
    }
}
