using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 育成ペットネーミングするダイアログ
/// </summary>
public class LSPetNameInputDialog : SE9UIDialog
{
	/// <summary>
	/// 名前の最大文字数
	/// </summary>
	public const int PET_NAME_MAX_LENGTH = 10;

	/// <summary>
	/// ペットの名前入力フィールド
	/// </summary>
	public UILabel petName;

	/// <summary>
	/// レギュラーチェックボックス
	/// </summary>
	public UICheckbox regularCheckBox;

	/// <summary>
	/// レギュラーエリア
	/// </summary>
	public GameObject regularArea;

	/// <summary>
	/// ペットスプライト
	/// </summary>
	public PetSprite petSprite;

	/// <summary>
	/// ローディングアニメーション
	/// </summary>
	public GameObject loadingAnimation;
	
	/// <summary>
	/// ダイアログのタイトルのラベル
	/// </summary>
	public UILabel dialogTitle;

	/// <summary>
	/// ダイアログのサブタイトルのラベル
	/// </summary>
	public UILabel dialogSubTitle;
	
	/// <summary>
	/// 進化した時にだけ表示されるエリア（レギュラーチェック可能）
	/// </summary>
	public GameObject registButtonArea;
	
	/// <summary>
	/// 名前だけ変えるだけの場合に表示されるエリア
	/// </summary>
	public GameObject renameButtonArea;


	/// <summary>
	/// ActionLockFlg
	/// </summary>
	private bool doingAction;

	/// <summary>
	/// ペットデータ
	/// </summary>
	/// <value>The player pet.</value>
	public PlayerPet PlayerPet  { get; set; }

	/// <summary>
	/// Re-naming モードかどうか
	/// </summary>
	/// <value><c>true</c> if is rename; otherwise, <c>false</c>.</value>
	public bool IsRename  { get; set; }

	// オブジェクトを使いまわすのでstaticが必要。
	/// <summary>
	/// Gets the instance.
	/// </summary>
	public static LSPetNameInputDialog Instance { get; private set; }

	protected override void Awake () {
		base.Awake ();

		Instance = this;
	}

	// Reset to its initial state
	public override void Reset() {
		doingAction = false;
		base.Reset ();
	}

	// Close
	public override void Close() {
		// doingAction both blocks a second Close and blocks name submission; only Reset clears it
		// after a close.
		if (doingAction) {
			return;
		}
		doingAction = true;
		base.Close ();
	}
	
	/// <summary>
	/// Shows a dialog with a fade-in animation.
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator OnShow() {
		// The fields below are set after the base fade-in has finished, so PlayerPet and IsRename
		// must be assigned before Show.
		yield return StartCoroutine (base.OnShow ());
		
		// プレイヤーペットの情報から、ペットの画像を取得します
		PetManager petManager = SE9Singleton<PetManager>.Instance;
		if(PlayerPet != null) {
			petSprite.Pet = petManager.GetPetTableItem((int)PlayerPet.PetId);
		}
		
		// 進化してレギュラーチェックボックスが使えるかどうかを判定し、チェックボックスの使われている状態を変更する
		List<Pet> pets = petManager.GetWalkInStreetPets().ToList();
		// 名前変更の時は隠す
		if((pets != null && pets.Any()) || petManager.petHasGoneOut) {
			if(!IsRename) {
				regularArea.SetActive(true);
				regularCheckBox.isChecked = true;
			} else {
				regularArea.SetActive(false);
			}
		}
		else {
			regularArea.SetActive(false);
		}
		
		// 現在の状態によってテキストを切り替えます
		Localization loc = Localization.instance;
		if(IsRename) {
			// テキストを表示します
			petName.text = PlayerPet.Name;	// 現在の名前を入れておく
			dialogTitle.text = loc.Get("Pet_RenameDialog_Title");
			dialogSubTitle.text = loc.Get("Pet_RenameDialog_SubTitle");
		} else {
			// テキストを表示します
			petName.text = string.Empty;
			dialogTitle.text = loc.Get("Pet_Evolve_Dialog_Title");
			dialogSubTitle.text = loc.Get("Pet_Name_Input_Dialog_Title");
		}
		
		// 現在の状態によって表示するモードボタンを切り替えます
		registButtonArea.SetActive(!IsRename);
		renameButtonArea.SetActive(IsRename);

		// サウンド
		PetUtility.PlaySE(PetSoundEffectTag.EndOfEvolutionToAdult);
		
		// キーボードの確定ボタンを表示する
		TouchScreenKeyboard.hideInput = false;
	}
	
	/// <summary>
	/// 進化した時に、値が正しく更新されていない状態にならないように、情報を更新するだけの為の処理
	/// </summary>
	public void UpdateValue() {
		// プレイヤーペットの情報から、ペットの画像を取得します
		PlayerPet playerPet = SE9Singleton<PetManager>.Instance.PlayerEggOrLarva;
		petSprite.Pet = SE9Singleton<PetManager>.Instance.GetPetTableItem((int)playerPet.PetId);
	}

	/// <summary>
	/// 決定ボタンを押したらコール
	/// </summary>
	private void OnPetNameSubmit() {
		if (doingAction) {
			return;
		}
		// The lock is set before validation, and each rejection clears it so the player can edit
		// the name and submit again.
		doingAction = true;
		
		string name = petName.text;
		Localization loc = Localization.instance;
		
		// 警告ダイアログ表示用のプロパティ
		LSConfirmDialogOverlap dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>();
		dialog.SetDialogType(ConfirmDialogType.Simple);
		
		// 名前の文字数チェック（空文字チェック）
		if (name == string.Empty)
		{
			doingAction = false;
			dialog.SetTitle(loc.Get("Pet_Name_Error_Title"));
			dialog.SetMessage(loc.Get("Pet_Name_Null_Error"));
			dialog.Show();
			return;
		}
		
		// 名前の文字数チェック（10文字以内）
		if (!CheckLength(name))
		{
			doingAction = false;
			dialog.SetTitle(loc.Get("Pet_Name_Error_Title"));
			dialog.SetMessage(loc.Get("Pet_Name_Length_Error"));
			dialog.Show();
			return;
		}
		
		// 名前のスペース使用チェック
		if (!CheckSpace(name))
		{
			doingAction = false;
			dialog.SetTitle(loc.Get("Pet_Name_Error_Title"));
			dialog.SetMessage(loc.Get("Pet_Name_Space_Error"));
			dialog.Show();
			return;
		}

		// プラスアルファ
		// 自分のペットの中に名前が被っていなければ抜けて通信処理へ
		if (!CheckSameName(name))
		{
			// 自分のペットの中との名前の被りを許す場合は以下で処理を抜けて通信処理へ
			if(!IsRename || PlayerPet.Name != name) {			
				doingAction = false;
				dialog.SetTitle(loc.Get("Pet_Name_Error_Title"));
				dialog.SetMessage(loc.Get("Pet_Name_Same_Error"));
				dialog.Show();
				return;
			}
		}
		

		loadingAnimation.SetActive(true);
		APISingletonModel<CheckWordsAPI>.Instance.Call(name, (CheckWordsAPI.Response resp) => {
			loadingAnimation.SetActive(false);
			// The lock is released as soon as the word check answers, before the result is
			// handled.
			doingAction = false;
			
			// 通信に成功して、文字列が正しかったら
			if (resp.Succeeded) {

				// CheckWordsAPI解析
				string errorWord = resp.ErrorWords;
				// 新しい通信結果から拾ってきた不正文字列が入っていたらアラート
				if (!string.IsNullOrEmpty(errorWord))
				{
					dialog.SetTitle(loc.Get("Pet_Name_Error_Title"));
					dialog.SetMessage(string.Format(loc.Get("Pet_Name_NGWord_Error"), errorWord));
					dialog.Show();
				}
				else 
				{
					bool isRegular = true;

					// When the regular area is hidden, isRegular stays true, so the pet counts as
					// regular by default.
					if(regularArea.activeSelf) {
						isRegular = regularCheckBox.isChecked;
					}
					
					// 名前変更モードならば名前を登録して変更
					if(IsRename){
						// 名前変更の通信を行ってくれる ～ 名前を付けると、呼ばれる
						SE9Singleton<PetManager>.Instance.RegistName(PlayerPet, name);

						// ペットのホテルにおあずけパネルの名前だけ変更する(Overlapを閉じたら、ペットの個体の値にに基づき全て更新するようにする)
						LSPetHotelPanel shownWindow = SE9UIManager.GetShownWindow<LSPetHotelPanel>();
						if(shownWindow != null) {
							shownWindow.OnRegularChanged(null);
						}
					}
					// 進化させたい場合はダイアログを閉じて、進化シーンから渡された名前を元に対して再度変更する
					else {
						// 大人に進化するメソッドを呼ぶ ～ 進化のパネルで名前を決めた時に実行
						SE9Singleton<PetManager>.Instance.ExecuteEvolutionPet(name, isRegular);
					}

					// パネルを閉じる
					Close();
					
					// The result dialog is shown after Close because it is a separate window
					// created before the checks ran.
					if(IsRename) {
						// ダイアログを表示する
						dialog.SetTitle(loc.Get("Pet_RenameResultDialog_Title"));
						dialog.SetMessage(loc.Get("Pet_RenameResultDialog_Message"));
						dialog.Show();
					}
					else {
						if(isRegular) {
							// ダイアログを表示する
							dialog.SetTitle(loc.Get("Pet_Evolution_confirm_title"));
							dialog.SetMessage(loc.Get("Pet_EvolutionComplete_Regular_Dialog_message"));
							dialog.Show();
						} else {
							// ダイアログを表示する
							dialog.SetTitle(loc.Get("Pet_Evolution_confirm_title"));
							dialog.SetMessage(loc.Get("Pet_EvolutionComplete_Hikidasi_Dialog_message"));
							dialog.Show();
						}
					}
				}
			}
			else {
				// エラーダイアログを表示する
				dialog.SetTitle(loc.Get("CommonErrorDialogTitle"));
				dialog.SetMessage(loc.Get("CommonErrorDialogMessage"));
				dialog.Show();
			}
		});

	}

	/// <summary>
	/// 文字列が指定の文字数以内か判定します
	/// </summary>
	/// <returns><c>true</c>, if length was checked, <c>false</c> otherwise.</returns>
	/// <param name="str">String.</param>
	public bool CheckLength(string str)
	{
		// 文字数をカウント
		int str_len = str.Length;

		// 最大文字数を超えていたらfalse
		if (str_len > PET_NAME_MAX_LENGTH)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// 文字列にスペースが含まれていないか判定します
	/// </summary>
	/// <returns><c>true</c>, if space was checked, <c>false</c> otherwise.</returns>
	/// <param name="str">String.</param>
	public bool CheckSpace(string str)
	{
		// 半角スペースと全角スペースの両方をチェックします
		if ((str.Contains(" ") == true) || (str.Contains("　") == true))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// プレイヤー所有のペットのニックネームと被っているかチェックします。
	/// </summary>
	/// <returns><c>true</c>, if same name was checked, <c>false</c> otherwise.</returns>
	/// <param name="str">String.</param>
	public bool CheckSameName(string str)
	{
		// プレイヤーキャッシュが取得しているペットのデータを取得する
		PlayerPetSet playerPets = LSGameManager.GameContext.Street.PlayerPets;

		// ペットの名前が同じでないか判定する
		foreach(PlayerPet playerPet in playerPets.GetHotelPets()) {
			// Matching is exact and case-sensitive, and only hotel pets are compared.
			if(str.Equals(playerPet.Name)) {
				return false;
			}
		}

		return true;
	}
}
