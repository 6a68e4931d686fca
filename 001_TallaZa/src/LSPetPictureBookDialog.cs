/*
 * Shows the picture-book pet tribes four per page, with next and previous buttons. OnShow loads
 * the tribes sorted by SortNo, computes the last page index and fills the four elements through
 * UpdateValue. The page handlers move pageNum, clamp it to the range 0 to pageMaxNum, toggle the
 * buttons and refill the elements. doingAction keeps Close from running twice until Reset clears
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ペット図鑑ダイアログ
/// </summary>
public class LSPetPictureBookDialog : SE9UIDialog
{
	/// <summary>
	/// ページの要素数
	/// </summary>
	private const int PAGE_ELEMENT_COUNT = 4;

	/// <summary>
	/// 絵本の要素
	/// </summary>
	public List<LSPetPicturBookElement> petPicturBookElement;

	/// <summary>
	/// 次のページを見るボタン
	/// </summary>
	public GameObject nextPageButton;

	/// <summary>
	/// 前のページを見るボタン
	/// </summary>
	public GameObject previousPageButton;

	/// <summary>
	/// Picture-book tribes sorted by SortNo, loaded on every OnShow.
	/// </summary>
	private List<PetTribe> petList;

	/// <summary>
	/// ページの番号
	/// </summary>
	private int pageNum;

	/// <summary>
	/// ページの最大番号
	/// </summary>
	private int pageMaxNum;

	/// <summary>
	/// ActionLockFlg
	/// </summary>
	private bool doingAction;
	
	/// <summary>
	/// Reset this instance.
	/// </summary>
	public override void Reset()
	{
		doingAction = false;
		base.Reset();
	}
	
	/// <summary>
	/// 閉じるを押したらコールされます
	/// </summary>
	public override void Close()
	{
		if (doingAction)
		{
			return;
		}
		doingAction = true;
		base.Close();
	}
	
	/// <summary>
	/// 表示された場合にコールされるメソッド
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator OnShow() {
		yield return StartCoroutine(base.OnShow());
		petList = LSGameManager.GameContext.PetTribes.GetPictureBookTribes().OrderBy(r => r.SortNo).ToList();
		this.pageNum = 0;
		// This is the last zero-based page index. For example, 9 tribes give ceil(9/4) − 1 = 2, so
		// pages 0 to 2. An empty list gives −1, which keeps the next button hidden.
		this.pageMaxNum = (int)(System.Math.Ceiling((double) this.petList.Count / (double) PAGE_ELEMENT_COUNT) - 1);
		this.nextPageButton.SetActive(this.pageMaxNum > 0 ? true : false);
		this.previousPageButton.SetActive(false);
		UpdateValue();
	}
	
	/// <summary>
	/// 選択絵本の要素の値を更新します
	/// </summary>
	public void UpdateValue() {
		for(int i = 0; i < PAGE_ELEMENT_COUNT; ++i) {
			// For example, page 2 covers indexes 8 to 11. With 9 tribes, index 8 gets data and
			// indexes 9 to 11 get null, each still numbered from index + 1.
			int index = ((pageNum) * PAGE_ELEMENT_COUNT) + i;
			if(this.petList.Count > index) {
				// データを渡します
				petPicturBookElement[i].SetElement(index+1, this.petList[index]);
			}
			else {
				// データを無しで渡します
				petPicturBookElement[i].SetElement((index+1), null);
			}
		}
	}
	
	/// <summary>
	/// 次のページボタンが押されたイベント
	/// </summary>
	/// <returns></returns>
	IEnumerator OnNextPageButtonOnClicked() {
		// ローディングアニメーションを表示する
		LoadingAnimationMetaData loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();
		try {
			this.pageNum++;
			// Reaching the last page hides the next button and clamps pageNum to pageMaxNum.
			if(this.pageNum < this.pageMaxNum){
				this.nextPageButton.SetActive(true);
			}
			else {
				this.nextPageButton.SetActive(false);
				this.pageNum = this.pageMaxNum;
			}
			this.previousPageButton.SetActive(true);
			UpdateValue();
			yield return null;
		}
		finally {
			// Runs whether the page update finishes or throws, so the loading animation is always
			// dismissed.
			loadingAnim.Dismiss();
			this.doingAction = false;
		}
	}

	/// <summary>
	/// 前のページボタンが押されたイベント
	/// </summary>
	/// <returns></returns>
	IEnumerator OnPreviousPageButtonOnClicked() {
		LoadingAnimationMetaData loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();
		try {
			this.pageNum--;
			if(this.pageNum > 0){
				this.previousPageButton.SetActive(true);
			}
			else {
				this.previousPageButton.SetActive(false);
				// Reaching the first page hides the previous button and clamps pageNum to 0.
				this.pageNum = 0;
			}
			this.nextPageButton.SetActive(true);
			UpdateValue();
			yield return null;
		}
		finally {
			loadingAnim.Dismiss();
			this.doingAction = false;
		}
	}
}
