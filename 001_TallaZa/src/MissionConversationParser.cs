/*
 * Turns mission conversation script text into a list of messages, each pairing a header with the
 * text lines that follow it. A header is a whole line of the form --TAG[motion]-- or --A(n)--,
 * optionally led by an apostrophe, and the text lines after it are joined with '\n'. Parse walks
 * the lines, keeping the current header and a text buffer, and emits a message when the next
 * header arrives and once more at the end. Header parsing is built from ReadToken, ReadInteger and
 * ReadUntil, which move the shared offset only on success, so a failed alternative leaves the
 * caller's position where it was.
 */
using System;
using System.Collections.Generic;
using System.Text;

public static class MissionConversationParser
{
	/// <summary>
	/// Tags are tried in this array order by prefix match, so the first key that matches the start
	/// of the text wins.
	/// </summary>
	private static readonly KeyValuePair<string, int>[] UNIQUE_CHARACTER_TAGS = new[] {
		new KeyValuePair<string, int>("LEWIS", 4),
		new KeyValuePair<string, int>("ALICE", 1),
		new KeyValuePair<string, int>("MARC", 5),
		new KeyValuePair<string, int>("CHLOE", 2),
		new KeyValuePair<string, int>("CATERPILLAR", 7),
		new KeyValuePair<string, int>("HATTER", 3),
		new KeyValuePair<string, int>("CHESHIRE", 11),
		new KeyValuePair<string, int>("SALOME", 6),
		new KeyValuePair<string, int>("JHEON", 12)
	};

	public static List<MissionConversationMessage> Parse(int naviCharacterId, string input)
	{
		// Splitting on CR and LF separately with RemoveEmptyEntries treats CRLF as one break and
		// drops blank lines, so message text never contains empty lines.
		var msgLines = input.Split(new[]{'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
		var ret = new List<MissionConversationMessage>();

		MissionConversationMessageHeader? curHeader = null;
		var curMsgTextSb = new StringBuilder();

		for(int i = 0; i < msgLines.Length; ++i)
		{
			var line = msgLines[i];

			if (line == string.Empty)
				continue;

			MissionConversationMessageHeader newHeader;
			// A line that fails any part of header parsing, even one that looks like a header, is
			// kept as message text.
			var parsedHeader = ParseMessageHeader(line, naviCharacterId, out newHeader);

			// parse message header
			if (parsedHeader)
			{
				// This emits the previous message. Two headers in a row produce a message with
				// empty text.
				if(curHeader != null)
				{
					var msg = new MissionConversationMessage(curHeader.Value, curMsgTextSb.ToString());
					ret.Add(msg);
					curMsgTextSb.Length = 0;
				}

				curHeader = newHeader;
			}
			else
			{
				if(curHeader == null)
				{
					// Text that appears before any header is given to the navigator character with
					// no motion.
					curHeader = MissionConversationMessageHeader.CreateWithCharacterAnimation(naviCharacterId,
						null,
						null);
				}

				// parse message text
				if(curMsgTextSb.Length > 0)
					curMsgTextSb.Append('\n');
				curMsgTextSb.Append(line);
			}
		}

		// This emits the last message. Input with no lines returns an empty list.
		if(curHeader != null)
		{
			var msg = new MissionConversationMessage(curHeader.Value, curMsgTextSb.ToString());
			ret.Add(msg);
		}

		return ret;
	}

	private static bool ParseMessageHeader(string input, int naviCharacterId, out MissionConversationMessageHeader header)
	{
		header = default(MissionConversationMessageHeader);

		// check header
		int offset = 0;
		ReadToken(input, ref offset, "'"); // skip word wrap postfix char
		if (!ReadToken(input, ref offset, "--"))
			return false;

		// The character form is tried before the prefab form. For example, with "--ALICE[3]--",
		// "--" moves the offset to 2, ALICE to 7, and "[3]" to 10 with motion id 3. The footer
		// then brings it to 12, which equals the length, so the line is a header.
		if(!ParseCharacterAnimation(input, naviCharacterId, ref offset, out header)
			&& !ParsePrefabAnimation(input, ref offset, out header))
		{
			return false;
		}
		// check footer
		if (!ReadToken(input, ref offset, "--"))
			return false;
		// check all input consumed
		if (offset != input.Length)
			return false;
		return true;
	}

	private static bool ParseCharacterAnimation(string input, int naviCharacterId, ref int offset, out MissionConversationMessageHeader header)
	{
		int start = offset;
		int characterId;
		header = default(MissionConversationMessageHeader);

		if (!ParseCharacterTag(input, naviCharacterId, ref start, out characterId))
			return false;
		int? motionAssetBundleId;
		string builtinMotionName;
		// The motion is optional. On failure start is unchanged, so "--ALICE--" is a valid header
		// with no motion.
		ParseMotionAttribute(input, ref start, out motionAssetBundleId, out builtinMotionName); // ignore error

		header = MissionConversationMessageHeader.CreateWithCharacterAnimation(characterId, motionAssetBundleId, builtinMotionName);

		offset = start;
		return true;
	}

	private static bool ParseCharacterTag(string input, int naviCharacterId, ref int offset, out int characterId)
	{
		int start = offset;
		characterId = 0;

		// check unique character tag
		for(int i = 0; i < UNIQUE_CHARACTER_TAGS.Length; ++i)
		{
			var uniqueTag = UNIQUE_CHARACTER_TAGS[i];

			// ReadToken only matches a prefix, so any text after the tag is left for the motion
			// and footer checks.
			if(ReadToken(input, ref start, uniqueTag.Key))
			{
				offset = start;
				characterId = uniqueTag.Value;
				return true;
			}
		}

		// check navigater
		if(ReadToken(input, ref start, "NAVIGATOR"))
		{
			offset = start;
			characterId = naviCharacterId;
			return true;
		}

		// check arbitary character tag
		int id;
		int arbitaryStart = start;
		// "CHARACTER(12)" gives character id 12 with no lookup in the tag table.
		if (ReadToken(input, ref arbitaryStart, "CHARACTER(") && ReadInteger(input, ref arbitaryStart, out id) && ReadToken(input, ref arbitaryStart, ")"))
		{
			characterId = id;
			offset = arbitaryStart;
			return true;
		}

		characterId = 0;
		return false;
	}

	private static bool ParseMotionAttribute(string input, ref int offset, out int? motionAssetBundleId, out string builtinMotionName)
	{
		int start = offset;
		motionAssetBundleId = null;
		builtinMotionName = null;

		if(!ReadToken(input, ref start, "["))
			return false;

		bool parseSucceeded = false;

		// A numeric form is tried first, so "[7]" and "[A(7)]" both give asset bundle id 7. Any
		// other content up to ']' becomes a builtin motion name.
		if(ParseAssetBundleMotion(input, ref start, out motionAssetBundleId))
		{
			parseSucceeded = true;
		}
		else if(ParseBuiltinMotion(input, ref start, out builtinMotionName))
		{
			parseSucceeded = true;
		}

		if(!parseSucceeded)
			return false;

		if (!ReadToken(input, ref start, "]"))
			return false;

		offset = start;
		return true;
	}

	private static bool ParseAssetBundleMotion(string input, ref int offset, out int? motionAssetBundleId)
	{
		int start = offset;

		bool parseSucceeded = false;
		int ret = 0;

		// parse motion
		// #
		// A(#)
		if (ReadInteger(input, ref start, out ret))
			parseSucceeded = true;
		else if (ReadToken(input, ref start, "A(") && ReadInteger(input, ref start, out ret) && ReadToken(input, ref start, ")"))
			parseSucceeded = true;
		if (!parseSucceeded)
		{
			motionAssetBundleId = null;
			return false;
		}

		motionAssetBundleId = ret;
		offset = start;
		return true;
	}

	private static bool ParseBuiltinMotion(string input, ref int offset, out string builtinMotionName)
	{
		int start = offset;
		builtinMotionName = null;

		bool parseSucceeded = false;

		// parse motion
		// motion
		// B(motion)
		int builtinStart = start;
		// The explicit "B(name)" form is tried first on its own cursor. If it fails, the bare name
		// is read from the original start up to ']'.
		if (ReadToken(input, ref builtinStart, "B(")
			&& ReadUntil(input, ref builtinStart, ')', out builtinMotionName)
			&& ReadToken(input, ref builtinStart, ")"))
		{
			parseSucceeded = true;
			start = builtinStart;
		}
		else if (ReadUntil(input, ref start, ']', out builtinMotionName))
			parseSucceeded = true;

		if(!parseSucceeded)
			return false;

		offset = start;
		return true;
	}

	/// <summary>
	/// Here "A(n)" stands alone with no character tag, so "--A(2)--" gives prefab index 2.
	/// </summary>
	public static bool ParsePrefabAnimation(string input, ref int offset, out MissionConversationMessageHeader header)
	{
		int start = offset;
		int prefabIndex;
		header = default(MissionConversationMessageHeader);

		// prefab animation
		if (ReadToken(input, ref start, "A(")
			&& ReadInteger(input, ref start, out prefabIndex)
			&& ReadToken(input, ref start, ")"))
		{
			header = MissionConversationMessageHeader.CreateWithPrefabAnimation(prefabIndex);
			offset = start;
			return true;
		}

		return false;
	}

	// 정수를 읽는다 (하나 이상 있어야 성공)
	private static bool ReadInteger(string input, ref int offset, out int integer)
	{
		int readCount = 0;
		integer = 0;

		// The digits are built up in base 10. For "42", integer becomes 4 and then 42.
		while(offset + readCount < input.Length && Char.IsDigit(input, offset + readCount))
		{
			integer = integer * 10 + (input[offset + readCount] - '0');
			readCount++;
		}

		if (readCount == 0)
			return false;

		offset += readCount;
		return true;
	}

	// read until goal
	private static bool ReadUntil(string input, ref int offset, char goal, out string subString)
	{
		int readCount = 0;

		while(offset + readCount < input.Length && input[offset + readCount] != goal)
			readCount++;

		// The read fails if goal never appears. On success the offset stops at goal, not after it,
		// so the caller must still read goal itself.
		if (offset + readCount >= input.Length)
		{
			subString = null;
			return false;
		}

		subString = input.Substring(offset, readCount);
		offset += readCount;
		return true;
	}

	// 토큰을 읽는다 (토큰은 반드시 입력과 정확하게 일치해야 한다)
	private static bool ReadToken(string input, ref int offset, string token)
	{
		// The token is compared character by character from offset. Running past the end of the
		// input counts as a mismatch.
		for (int i = 0; i < token.Length; ++i)
		{
			if (offset + i >= input.Length)
				return false;

			if (input[offset + i] != token[i])
				return false;
		}

		offset += token.Length;
		return true;
	}
}
