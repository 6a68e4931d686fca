/*
 * Shows a login bonus series as daily bonus slots, with its remaining days and daily border time.
 * Create sets the series, and the UI is refilled each time OnShow runs.
 */
using System;
using System.Collections;

/// <summary>
/// ログインボーナスの受け取りが完了した際や日替わり前に表示するダイアログ
/// </summary>
public class LSLoginBonusSeriesDialog : SE9UIDialog
{
	public static LSLoginBonusSeriesDialog Create(LoginBonusSeries series)
	{
		var win = SE9UIManager.CreateWindow<LSLoginBonusSeriesDialog>(string.Empty, true);
		win.Series = series;
		return win;
	}

	public LoginBonusSeries Series { get; private set; }

	public LSUILabelFormat uiRemainingDays; //	残り〇 日
	public LSUILabelFormat uiDescription;   // 　　　	毎日　〇 時 〇 分まで有効です。

	public LSLoginBonusSeriesDialogDailyBonusUI[] uiDailyBonuses;

	protected override IEnumerator OnShow()
	{
		InitializeUI();
		return base.OnShow();
	}

	private void InitializeUI()
	{
		var context = LSGameManager.GameContext.Street;
		var playerLoginBonuses = context.PlayerLoginBonuses;

		// Once a day has no bonus, every later slot is hidden: with bonuses for days 1, 2 and 4,
		// only slots 1 and 2 show.
		bool active = true;
		for (int i = 0; i < uiDailyBonuses.Length; i++)
		{
			int day = (i + 1);
			
			PlayerLoginBonus bonus = playerLoginBonuses.Get(Series, day, true);
			if (active && bonus != null)
			{
				uiDailyBonuses[i].SetLoginBonus(bonus);
				uiDailyBonuses[i].gameObject.SetActive(true);
			}
			else
			{
				active = false;
				uiDailyBonuses[i].gameObject.SetActive(false);
			}
		}

		int reminingDays = Series.RemainingDays;
		uiRemainingDays.SetFormatParams(reminingDays);
		TimeSpan borderTime = Series.BorderTime;
		// Hours and Minutes are TimeSpan components, so a border time of 1.05:30 gives 5 and 30.
		uiDescription.SetFormatParams(borderTime.Hours, borderTime.Minutes);

		var panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.Refresh();
		}
	}

	private void OnOKClick()
	{
		Close();
	}

}
