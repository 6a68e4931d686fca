/*
 * Base for components that show one image per clock time zone and fade to a new image when the
 * zone changes. Start checks that the subclass has schedules, then registers with the
 * ImageChangerManagerByTimeZone singleton, which later calls RefreshGradually or RefreshAtOnce.
 * lastScheduleIndex holds the zone last shown, so a refresh for the same zone does nothing unless
 * it is forced. Subclasses load images in SwitchImage and apply the 0 to 1 fade factor in
 * RefreshAlpha.
 */
using UnityEngine;
using System.Collections;

public abstract class ImageChangerByTimeZoneBase : MonoBehaviour
{
	protected ImageChangerManagerByTimeZone manager;
	protected bool initialized = false;

	// 時間の経過とともに新しい画像を表示できるようにする
	private int lastScheduleIndex = -1;
	protected float alphaChangeInterval = 2.0f;


    /// <summary>
    /// 各メンバの参照を保存し, コンテナに追加する
    /// </summary>
    protected virtual void Start()
	{
		// With zero schedules the component never registers and initialized stays false, so
		// OnEnable and OnDisable do nothing for it.
		var len = GetNumSchedules();
		if (len == 0) {
			SE9Logger.LogWarning("schedule not set! make sure schedules set by inspector.");
			return;
		}
		
		if (len != 5) {
			SE9Logger.LogError("same count images should be set as LSClock.NUM_TIME_ZONES!");
		}
        
		manager = SE9Singleton<ImageChangerManagerByTimeZone>.Instance;

		manager.RegisterImageChanger(this);

		initialized = true;
	}

	/// <summary>
	/// If no index is given, the coroutine reads the zone from the clock. For a new zone it raises
	/// the factor by elapsed time once per frame, then sets exactly 1. Example: with an interval of
	/// 2 and 0.5 s frames, it applies 0, 0.25, 0.5, 0.75, then 1.
	/// </summary>
	public IEnumerator RefreshGradually(int? timezoneIndex = null)
	{
		if (timezoneIndex == null) {
			timezoneIndex = SE9Singleton<LSClock>.Instance.CurrentTimeZoneIndex;
		}
		if (lastScheduleIndex != timezoneIndex || timezoneIndex == null) {	
			SwitchImage( (int)timezoneIndex );
			lastScheduleIndex = (int)timezoneIndex;
			var time = 0.0f;
			while (time < alphaChangeInterval) {
                float alpha = this.CalcFactor(time);
				RefreshAlpha(alpha);
				time += Time.deltaTime;
				yield return null;
			}
			RefreshAlpha(1f);
		}
	}

	public void RefreshAtOnce()
	{
		var zone = SE9Singleton<LSClock>.Instance.CurrentTimeZoneIndex;
		if (lastScheduleIndex != zone) {
			SwitchImage(zone);
			lastScheduleIndex = zone;
			RefreshAlpha(1f);
		}
	}
	public void ForceRefreshAtOnce()
	{
		var zone = SE9Singleton<LSClock>.Instance.CurrentTimeZoneIndex;
		SwitchImage(zone);
		lastScheduleIndex = zone;
		RefreshAlpha(1f);
	}


	protected float CalcFactor(float elapsedTime)
	{
        return (Mathf.Clamp01(elapsedTime / alphaChangeInterval));
	}

    /// <summary>
    /// 非アクティブにされる(暫く表示せずにフェージングもしない)際にマネージャのリングリストから消し去る
    /// </summary>
    private void OnDisable()
	{
		if (!initialized) {
			return;
		}
		if (manager != null) {
			manager.RemoveImageChanger(this);
		}
	}

    /// <summary>
    /// 各Changerが暫く非アクティブにされた後, メッセージの受信を再開する時に呼び出される関数
    /// </summary>
    private void OnEnable()
	{
		// OnEnable runs before Start, so this guard stops a second registration on top of the one
		// made in Start.
		if (!initialized) {
			return;
		}
		if (manager == null) {
			manager = SE9Singleton<ImageChangerManagerByTimeZone>.Instance;
		}
		manager.RegisterImageChanger(this);
    }
	
    protected abstract void RefreshAlpha(float factor);
    protected abstract int GetNumSchedules();
    protected abstract void SwitchImage(int scheduleIdx);
}
