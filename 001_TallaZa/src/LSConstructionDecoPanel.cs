/*
 * Runs the placement panel for a DecoConstructionMode. SetConstructionMode binds one mode,
 * subscribes to its finish and position events, and aims the OK and Cancel buttons at its target.
 * Reset unsubscribes and clears the mode so that another one can be set. OK commits behind a
 * loading animation and handles buy errors. Cancel and Close cancel any unfinished mode, and a
 * finished mode closes the panel.
 */
using System;
using UnityEngine;
using TallaZa.BuildingManagerMode;
using TallaZa.Data;
using EVVEVEX.Promise;

public class LSConstructionDecoPanel : LSDeploymentDecoPanelBase
{
	DecoConstructionMode constructionMode;

	public void SetConstructionMode(DecoConstructionMode constructionMode)
	{
		// デコレーションモードは（キャンセルしない限り）モード終了までこのパネルを使って操作するので画面遷移エフェクトを入れられる。
		// 内部処理上は毎回サブクラスを作りなおすようにしていてモード切り替えが絡むと整合性がとれないため上書きさせない。
		if (this.constructionMode != null) {
			// Reset must clear the current mode before a new one can be set.
			throw new InvalidOperationException("constructionMode already set.");
		}

		this.constructionMode = constructionMode;
		constructionMode.OnModeFinished += ConstructionMode_OnModeFinished;
		constructionMode.OnPositionChanged += ConstructionMode_OnPositionChanged;

		SetTarget(constructionMode.Target);
		UpdateOkButtonActive();
	}

	public void ResetConstructionMode()
	{
		if (constructionMode != null)
		{
			constructionMode.OnModeFinished -= ConstructionMode_OnModeFinished;
			constructionMode.OnPositionChanged -= ConstructionMode_OnPositionChanged;
			constructionMode = null;
		}
	}

	public override void Reset()
	{
		ResetConstructionMode();
		base.Reset();
	}

	void ConstructionMode_OnModeFinished(IBuildingManagerMode sender)
	{
		// モードのキャンセル操作／設置完了ならば閉じる
		if (State == SE9UIWindowState.Opened || State == SE9UIWindowState.Opened || IsStocked)
		{
			Close();
		}
	}

	void ConstructionMode_OnPositionChanged(DecoConstructionMode sender)
	{
		UpdateOkButtonActive();
	}

	void UpdateOkButtonActive()
	{
		// Runs when the mode is set and on every position change, so OK is visible only while the
		// mode can commit.
		uiOkButton.gameObject.SetActive(constructionMode.CanCommit());
	}

	protected override void UIOkButton_OnClick(GameObject sender)
	{
		// With no mode, or a finished one, the panel only logs and closes instead of committing.
		if (constructionMode == null || constructionMode.IsFinished) {
			Debug.LogWarning ("There are no open MoveMode.");
			Close ();
			return;
		}

		LoadingAnimationMetaData loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation ();
		// Only BuyErrorInformation failures reach OnBuyFailed; Finally dismisses the loading
		// animation whether the commit succeeds or fails.
		constructionMode.Commit ()
		                .Catch<BuyErrorInformation>(OnBuyFailed)
						.Finally(() =>
						{
							if (loadingAnim != null)
							{
								loadingAnim.Dismiss();
							}
						});
	}

	void OnBuyFailed(BuyErrorInformation error)
	{
		// The mode may have been reset or finished while the commit was pending, and then the
		// error is ignored.
		if (constructionMode == null || constructionMode.IsFinished)
		{
			return;
		}

		Building targetDeco = constructionMode.Target.Deco;

		Localization localize = Localization.instance;
		switch (error.type)
		{
			case BuyErrorInformation.ErrorType.Marble:
				// The title is formatted with the missing amount, error.shortOfAmount.
				string marbleErrorTitle = string.Format(localize.Get("House_MarbleErrorTitle"), error.shortOfAmount);
				string MarbleErrorBody = localize.Get("House_MarbleErrorMessage");
				LSShowDialog.ShowErrorDialog(marbleErrorTitle, MarbleErrorBody, null, () => CancelDecoConstructionMode(), false, false, false, true); // OKボタンはメニューボタンロックのためにつける。cancelButtonlistenerもかけておく。
				break;
			case BuyErrorInformation.ErrorType.Coin:
			case BuyErrorInformation.ErrorType.Item:
				LSShortOfMaterialsDialog dialog = SE9UIManager.CreateWindow<LSShortOfMaterialsDialog>(string.Empty, true);
				GameContext context = LSGameManager.GameContext;
				LSShortOfMaterialsDialog.CreateMarbleActionDelegate createMarbleActionDelegate = (item, shortQuantity, reqMarble) =>
				{
					return new LSMarbleItemExchangeAction(context, reqMarble, item, shortQuantity, LSMarbleItemExchangeActionPurposeType.BuyBuilding, targetDeco.Id);
				};

				// Offers the level 1 coin and item costs; the delegate builds marble exchange
				// actions tagged as a building purchase for this decoration's id.
				dialog.Initialize(targetDeco.GetLevelData(1).RequiredCoin, targetDeco.GetRequiredItemListFromLevel(1), createMarbleActionDelegate, true);
				dialog.Show();

				break;
			case BuyErrorInformation.ErrorType.MarbleRequest:
				// The mode is cancelled before the marble result goes to the shared handler.
				CancelDecoConstructionMode();
				SE9Singleton<LSMarbleActionHandler>.Instance.CommonResultHandler(error.marbleActionResult, SE9UnityTools.Noop);
				break;
		}
	}

	protected override void UICancelButton_OnClick(GameObject sender)
	{
		Close();
	}

	public override void Close()
	{
		// ユーザがケース分けなく閉じられるので、モード終了処理をここに埋める。modeFinishedのイベントはスタック取りくずし中には流さない
		CancelDecoConstructionMode();
		base.Close();
	}

	/// <summary>
	/// Cancels only a mode that is set and still running, so closing after the mode has finished
	/// does nothing to it.
	/// </summary>
	void CancelDecoConstructionMode()
	{
		if (constructionMode != null && !constructionMode.IsFinished)
		{
			constructionMode.Cancel();
		}
	}
}
