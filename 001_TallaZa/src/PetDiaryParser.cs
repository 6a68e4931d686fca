/*
 * Builds the text of a pet diary entry. GetParseMessage joins up to three stored messages, then in
 * repeated passes replaces the player-name tag, the friend-name tag or bracketed number tags with
 * names and pet personality words.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

public static class PetDiaryParser
{
    const string PLAYER_USER_NAME = "[--PLAYER_USER_NAME--]";
    const string FRIEND_USER_NAME = "[--FRIEND_USER_NAME--]";

    private static bool IsTag(string message)
    {
        return message.Contains(PLAYER_USER_NAME) ||
            message.Contains(FRIEND_USER_NAME);

    }

    public static bool IsVariableTagMatch(string message)
    {
        // Matches brackets holding any run of digits, empty brackets included.
        var tag = new Regex(@"\[(\d)*\]");
        return tag.IsMatch(message);
    }

	public static string GetParseMessage(PlayerPetDiary item)
	{
		var tag = new Regex(@"\[(\d)*\]");
		var playerPetData = LSGameManager.GameContext.PetData.Get(item.PlayerPetId);
		var parseMessage = string.Empty;

		var petDiaryMessage = LSGameManager.GameContext.PetDiaryMessages;
		// The first message is looked up unconditionally; the second and third only when their ids
		// are set.
		var message = petDiaryMessage.Get(item.PetDiaryMessageId1);
		if (message != null)
		{
			parseMessage += message.BaseMessage;
		}

		if (item.PetDiaryMessageId2 != null)
		{
			message = petDiaryMessage.Get(item.PetDiaryMessageId2.Value);
			if (message != null)
			{
				// Each added message starts on a new line, with a blank line before it too when it
				// has at most one line break of its own.
				if (CanAddNewLine(message.BaseMessage))
				{
					parseMessage += System.Environment.NewLine;
				}
				parseMessage += System.Environment.NewLine + message.BaseMessage;
			}
		}
		if (item.PetDiaryMessageId3 != null)
		{
			message = LSGameManager.GameContext.PetDiaryMessages.Get(item.PetDiaryMessageId3.Value);
			if (message != null)
			{
				if (CanAddNewLine(message.BaseMessage))
				{
					parseMessage += System.Environment.NewLine;
				}
				parseMessage += System.Environment.NewLine + message.BaseMessage;
			}
		}


		// Each pass handles one kind of tag, in the order player name, friend name, number tags,
		// and the loop continues while any tag remains, including ones a replacement brought in.
		while (IsTag(parseMessage) || IsVariableTagMatch(parseMessage))
		{
			// player username
			if (parseMessage.Contains(PLAYER_USER_NAME))
			{
				string playerName = null;
				var lineProfile = SE9Singleton<LSMyProfileController>.Instance.MyGeneratedLineFriendContainer;
				if (lineProfile != null)
				{
					playerName = lineProfile.GetDisplayName(16);
				}
				if (playerName == null)
				{
					playerName = Localization.instance.Get("PekotaHistory_Anata");
				}

				parseMessage = parseMessage.Replace(PLAYER_USER_NAME, playerName);
			}
			// friend username
			else if (parseMessage.Contains(FRIEND_USER_NAME))
			{
				var friendManager = SE9Singleton<LSFriendManager>.Instance;
				string playerName = null;
				// The friend's name comes only from the cache; when it is not loaded or the friend
				// is absent, a localized unknown-player text is used.
				if (friendManager.Cached)
				{
					var friend = friendManager.FindByPlayerIdFromCache(item.FriendPlayerId);
					if (friend != null)
					{
						playerName = friend.LineProfile.GetDisplayName(16);
					}
				}
				else
				{
					UnityEngine.Debug.LogWarning("Friend data not yet loaded.");
				}

				if (playerName == null)
				{
					playerName = Localization.instance.Get("Common_UnknownPlayer");
				}

				parseMessage = parseMessage.Replace(FRIEND_USER_NAME, playerName);
			}
			// pet variable
			else if (IsVariableTagMatch(parseMessage))
			{
				var matches = tag.Matches(parseMessage);
				foreach (var match in matches)
				{
					// Trimming the brackets gives the number; empty brackets "[]" give no number
					// and are treated as undefined.
					int variableNo;
					var hasNumber = int.TryParse(match.ToString().Trim(new char[] { '[', ']' }), out variableNo);
					var petPersonalityWords = LSGameManager.GameContext.PetPersonalityWords;
					// Example: "[2]" gives variable 2 and picks the first word whose personality
					// id is the pet's and whose VariableNo is 2; "[]" picks none.
					var petPersonalityWord = hasNumber ? petPersonalityWords.Where(x => x.PetPersonalityId == item.PlayerPet.PetPersonalityId && x.VariableNo == variableNo).FirstOrDefault() : null;

					string replaceString;
					// HOTFIX: replaceString should not be null
					if (petPersonalityWord == null)
					{
						UnityEngine.Debug.LogWarning("Pet diary tag " + match + " is not defined.");
						replaceString = string.Empty;
					}
					else
					{
						replaceString = petPersonalityWord.Words;
					}

					// Replace swaps every occurrence, so a repeat of the same tag later in the
					// matches finds nothing left.
					parseMessage = parseMessage.Replace(match.ToString(), replaceString);
				}
			}
			else
			{
				break;
			}
		}


		return parseMessage;
	}

    private static bool CanAddNewLine(string message)
    {
        // Line breaks plus 2 is at most 3 only with at most one '\n': "A\nB" gives 3 and true,
        // "A\nB\nC" gives 4 and false.
        var lineLength = message.Where(c => c.Equals('\n')).Count() + 2;

        if (lineLength <= 3) 
        {
            return true;
        }
        return false;
    }
}
