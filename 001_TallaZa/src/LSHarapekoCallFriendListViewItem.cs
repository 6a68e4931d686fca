/*
 * Shows one friend the player can ask for help, using the LSFriend and PlayerHarapekoModelData
 * stored in Settings. ApplySettings sets the name, the profile image and whether the help button
 * shows. HelpClick opens a confirmation window and re-applies settings when it closes, provided
 * this item still exists.
 */
using UnityEngine;

public class LSHarapekoCallFriendListViewItem : SE9UIListViewItem
{
	public const string SETTINGS_KEY_HARAPEKO_FRIEND_DATA = "HARAPEKO_FRIEND_DATA";
	public const string SETTINGS_KEY_PLAYER_HARAPEKO = "PLAYER_HARAPEKO";

	public UISysFontLabel friendName;
	public UITexture helpUserImage;
	public GameObject helpButton;

	public Texture2D noimage;
	public Texture2D friendImage;
	
	/// <summary>
	/// This is a direct cast, so a value of another type throws; PlayerHarapeko uses as and yields
	/// null instead.
	/// </summary>
	private LSFriend FriendData { get { return (LSFriend)this.Settings[SETTINGS_KEY_HARAPEKO_FRIEND_DATA]; } }
	private PlayerHarapekoModelData PlayerHarapeko
	{
		get
		{
			return Settings [SETTINGS_KEY_PLAYER_HARAPEKO] as PlayerHarapekoModelData;
		}
	}

	public override void ApplySettings ()
	{
		base.ApplySettings ();

		SetTexture();

		PlayerHarapekoModelData model = this.PlayerHarapeko;
		if (this.FriendData != null && this.FriendData.LineProfile != null) 
		{
			friendName.Text = this.FriendData.LineProfile.GetDisplayName (16);

			// The button shows only while help requests remain and this friend has not been asked
			// yet.
			bool isHelpButton = (model.FriendHelpRemainCount > 0 
										&& !model.HasAskedForHelp (this.FriendData));
			helpButton.SetActive (isHelpButton);
		} 
		else 
		{
			friendName.Text = "unkown";
			this.helpButton.SetActive (false);
		}
	}

	//画像を取得し表示する
	private void SetTexture () 
	{
		if (this.FriendData != null && this.FriendData.LineProfile != null) 
		{
			this.FriendData.LineProfile.GetProfileImage( (texture)=>
			{
				// The image arrives through a callback, possibly after this item was destroyed;
				// Unity's null check on the destroyed texture component stops the update.
				if ( this.helpUserImage == null ) 
				{
					return;
				}

				if (texture != null)
				{
					// friendImage keeps the texture actually shown so HelpClick can pass the same
					// picture to the confirmation window.
					this.friendImage = texture;
				}
				else
				{
					this.friendImage = this.noimage;
				}

				this.helpUserImage.mainTexture = this.friendImage;
			}, true);
		} 
		else 
		{
			this.helpUserImage.mainTexture = this.friendImage = this.noimage;      
		}
	}

	private void HelpClick ()
	{
		if (this.FriendData == null || this.FriendData.LineProfile == null) 
		{
			UnityEngine.Debug.LogWarning( "FriendData is null!" );
			return;
		}
		
		LSHarapekoFriendCallConfirmOverlap window = SE9UIManager.CreateWindow<LSHarapekoFriendCallConfirmOverlap>( string.Empty, true );
		window.PlayerHarapeko = PlayerHarapeko;
		
		// Re-applying settings on close refreshes the help button after a request, and the
		// destroyed check skips this when the item is gone.
		window.OnClose = ()=>
		{
			if ( !SE9UnityTools.IsDestroyed(this) ) 
			{
				this.ApplySettings();
			}
		};

		window.SetDialog (LSHarapekoFriendCallConfirmOverlap.CallConfirmDialogStatus.Confirm
		                       ,FriendData
		                       , this.friendImage
		                       ,FriendData != null && 
			FriendData.LineProfile != null ? FriendData.LineProfile.GetDisplayName (16) : "unknown");


		window.Show(false);
	}

}
