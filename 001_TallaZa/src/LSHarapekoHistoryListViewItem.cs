/*
 * Fills one row of the harapeko feeding history from Settings. The row shows the feeding time
 * formatted for the player's culture without the year, the feeder's name and picture, and icons
 * with counts for the items fed. When the player fed, the name comes from MY_NAME_KEY and the
 * player's own profile image is used. Friends use their profile, and a missing or "unknown"
 * profile falls back to NON_FRIEND_NAME_KEY and the noimage texture.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class LSHarapekoHistoryListViewItem : SE9UIListViewItem
{
	public LSUILabel dateTimeLabel;
	public UISysFontLabel userName;
	public UITexture helpUserImage;   
	/// <summary>
	/// These are fixed icon slots, and fed items beyond their number are not shown.
	/// </summary>
	public HarapekoHistoryListViewItem[] historyItem;

	public Texture2D noimage;

	string MY_NAME_KEY = "PekotaHistory_Anata";
	string NON_FRIEND_NAME_KEY = "Common_UnknownPlayer";

	private LSFriend FriendData { get { return (LSFriend)this.Settings["HARAPEKO_HISTORY_FRIEND_DATA"]; } }
	private PlayerHarapekoFeedHistory HarapekoHistoryData { get { return (PlayerHarapekoFeedHistory)this.Settings["HARAPEKO_HISTORY_DATA"]; } }

	public override void ApplySettings ()
	{
		base.ApplySettings ();

		var birthDateTime = HarapekoHistoryData.FedAt;
		this.dateTimeLabel.text = birthDateTime.ToString( GetHistoryDateTimePattern() );

		//名前入れる
		this.userName.Text = GetName () + Localization.instance.Get ("PekotaHistory_Ga");

		//アイコンの画像入れる
		SetTexture ();

		//アイテムアイコン入れる
		SetItems ();
	}

	//名前取得
	private string GetName()
	{
		string name = string.Empty;
		Debug.Log (HarapekoHistoryData.FeederPlayerId + "________________");
		Debug.Log (LSGameManager.GameContext.Player.Id + "________________");
		//自分の場合
		if (HarapekoHistoryData.FeederPlayerId == LSGameManager.GameContext.Player.Id) 
		{
			name = Localization.instance.Get( MY_NAME_KEY );
		} 
		
		//友達の場合
		else 
		{
			//FriendDataがnullであったり表示名が取得できなかった時は不明なプレイヤーとして表示
			if ( this.FriendData != null && this.FriendData.LineProfile != null && this.FriendData.LineProfile.profile.GetDisplayName() != "unknown") 
			{
				name =  this.FriendData.LineProfile.profile.GetDisplayName();
			} 
			else 
			{
				name = Localization.instance.Get( NON_FRIEND_NAME_KEY );
			}
		}
		
		return name;
	}

	//画像を取得し表示する
	private void SetTexture () 
	{
		//自分の場合
		if (HarapekoHistoryData.FeederPlayerId == LSGameManager.GameContext.Player.Id) 
		{
			SE9Singleton<LSMyProfileController>.Instance.MyGeneratedLineFriendContainer.GetProfileImage( (texture)=>
			{
				if ( this.helpUserImage == null ) 
				{
					return;
				}
				
				if (texture != null)
				{
					this.helpUserImage.mainTexture = texture;
				}
				else
				{
					this.helpUserImage.mainTexture = this.noimage;
				}
			}, true);
		} 
		
		//友達の場合
		else 
		{
			if (this.FriendData != null && this.FriendData.LineProfile != null) 
			{
				this.FriendData.LineProfile.GetProfileImage( (texture)=>
				{
					if ( this.helpUserImage == null ) 
					{
						return;
					}
					
					if (texture != null)
					{
						this.helpUserImage.mainTexture = texture;
					}
					else
					{
						this.helpUserImage.mainTexture = this.noimage;
					}
				}, true);
			} 
			else 
			{
				this.helpUserImage.mainTexture = this.noimage;
			}
		}
	}

	//食べたアイテムを表示する
	private void SetItems()
	{
		int count = 0;
		IEnumerable<PlayerHarapekoFeedHistoryItem> historyItems =  this.HarapekoHistoryData.FeedItems;
		// All slots are hidden first so slots from earlier data don't stay visible when this entry
		// has fewer items.
		foreach (HarapekoHistoryListViewItem item in historyItem) 
		{
			item.gameObject.SetActive(false);
		}

		foreach(PlayerHarapekoFeedHistoryItem i in historyItems)
		{			
			if (count >= historyItem.Length)
			{
				break;
			}

			historyItem[count].gameObject.SetActive(true);

			Debug.Log ( i.Count );
			historyItem[count].eatenCount.text = i.Count.ToString();
			historyItem[count].itemImage.atlas = i.Item.Sprite.Atlas;
			historyItem[count].itemImage.spriteName = i.Item.Sprite.Name;
			count++;
		}
	}
	            
    //年を除いた日付の書式に、時刻の書式を追加する
    private string GetHistoryDateTimePattern()
    {
		// Builds the culture's short date without the year plus its short time with any AM/PM
		// marker widened to tt. For example, en-US "M/d/yyyy" and "h:mm tt" give "M/d h:mm tt",
		// while ja-JP "yyyy/MM/dd" and "H:mm" give "MM/dd H:mm".
		Player player = LSGameManager.GameContext.Player;
		var culture = player.Language.Culture;
		
		if( culture == null )
		{
			// An empty pattern makes DateTime.ToString use its general format, which includes the
			// year.
			return string.Empty;
		}
		
		var formatInfo = culture.DateTimeFormat;
		
		//年の部分を取り除く
		var yearReg = new Regex( "[^a-zA-Z]*y+[^a-zA-Z]*" );
		// Each run of y is removed together with the non-letter separators around it, such as
		// "/yyyy" or "yyyy/".
		string timePattern = yearReg.Replace( formatInfo.ShortDatePattern, string.Empty );

		//時刻の午前/午後の表記をそろえる
		var timeReg = new Regex( "([^a-zA-Z]*)t+([^a-zA-Z]*)" );

		// A single t becomes tt, so the full AM/PM designator is shown.
		string dateTimePattern = timeReg.Replace( formatInfo.ShortTimePattern, "$1tt$2" );
		
		return (timePattern + " " + dateTimePattern); 
	} 
}
