/*
 * Holds one line of mission conversation text plus a header that says which animation plays with
 * it. A header is built through one of two factory methods: one for a character with an optional
 * motion, one for a prefab. GetCharacterMotion turns the header's motion fields into a
 * CharacterMotion, looking up asset bundle data through the given GameContext. Both structs
 * compare by value over all their fields and XOR those fields' hashes, so equal values give equal
 * hashes.
 */
using System;
using TallaZa.Data;

/// <summary>
/// <see cref="MissionConversationController"/> に表示させる対話のメッセージを表すクラスです。
/// </summary>
public struct MissionConversationMessage
{

    /// <summary>
    /// 指定されたメッセージヘッダーと対話メッセージを持つ <see cref="MissionConversationMessage"/> クラスのインスタンスを初期化します。
    /// </summary>
    /// <param name="header">対話のメッセージのヘッダー情報です。</param>
    /// <param name="message">対話のメッセージを表す文字列です。</param>
    public MissionConversationMessage(MissionConversationMessageHeader header, string message) : this()
    {
        // Calling this() first zero-initializes the struct, so the auto-properties can be assigned
        // in the constructor body.
        this.Header = header;
        this.Message = message;
    }

    /// <summary>
    /// <see cref="MissionConversationMessageHeader"/> を取得、または設定します。
    /// </summary>
    public MissionConversationMessageHeader Header { get; set; }

    /// <summary>
    /// 対話のメッセージを取得、または設定します。
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// キャラクターのモーションがメッセージに含まれているかどうかを表す真偽値を取得します。
    /// </summary>
    public bool IsMotionSpecified
    {
        // True when either motion source is set; GetCharacterMotion throws "not specified" exactly
        // when this is false.
        get { return Header.MotionAssetBundleId.HasValue || Header.BuiltinMotionName != null; }
    }

    /// <summary>
    /// <see cref="MissionConversationMessageHeader"/> とキャラクターのモーションを使用して <see cref="CharacterMotion"/> のインスタンスを生成します。
    /// </summary>
    /// <param name="context">AssetBundleData を取得するのに使用するデータベースの接続クラスです。</param>
    /// <exception cref="System.ArgumentNullException"><paramref name="context"/> は null 参照です。</exception>
    /// <exception cref="System.InvalidOperationException">指定した ID を持つ AssetBundle がデータベースに存在しない場合、またはヘッダーにキャラクターのモーションが含まれない場合にスローされます。</exception>
    public CharacterMotion GetCharacterMotion(GameContext context)
    {
        // The asset bundle id takes precedence: when both it and a built-in name are set, the name
        // is ignored.
        if (Header.MotionAssetBundleId != null)
        {
            var assetBundleData = context.AssetBundleData.Get(Header.MotionAssetBundleId.Value);
            if(assetBundleData == null)
            {
                throw new InvalidOperationException("AssetBundle with specified id not found.");
            }
            return new CharacterMotion(assetBundleData);
        }
        else if (Header.BuiltinMotionName != null)
        {
            return new CharacterMotion(Header.BuiltinMotionName);
        }
        else
        {
            throw new InvalidOperationException("CharacterMotion not specified.");
        }
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        // This is an exact type check, so only another MissionConversationMessage can be equal; a
        // boxed header never is.
        if (obj.GetType() != typeof(MissionConversationMessage))
        {
            return false;
        }

        var other = (MissionConversationMessage)obj;
        // The header is compared field by field through its Equals. The message uses ordinal
        // string equality, so two null messages match.
        return Header.Equals(other.Header) && Message == other.Message;
    }

    public override int GetHashCode()
    {
        // A null message contributes 0, so a message with null text hashes to its header's hash
        // alone.
        return Header.GetHashCode() ^ (Message == null ? 0 : Message.GetHashCode());
    }

    public override string ToString()
    {
        return string.Format("[MissionConversationMessage: Header={0}, Message={1}]", Header, Message);
    }
}

/// <summary>
/// <see cref="MissionConversationMessage"/> のヘッダー情報を表すクラスです。
/// </summary>
public struct MissionConversationMessageHeader : IEquatable<MissionConversationMessageHeader>
{
    /// <summary>
    /// 対話で使用するアニメーションの種類を取得します。
    /// </summary>
    public MissionConversationAnimationType AnimationType { get; private set; }

    /// <summary>
    /// アニメーションのプレファブアセットバンドルの ID またはキャラクターの ID を取得します。
    /// </summary>
    public int SourceId { get; private set; }

    /// <summary>
    /// キャラクターアニメーションで使用しているモーションの ID を取得します。指定されていない場合は null を返します。
    /// </summary>
    public int? MotionAssetBundleId { get; private set; }

    /// <summary>
    /// キャラクターアニメーションで使用しているモーションのアセットバンドル名を取得します。<see cref="AnimationType"/> が <see cref="MissionConversationAnimationType.Character"/> の場合に使用できます。
    /// 指定されていない場合は null を返します。
    /// </summary>
    public string BuiltinMotionName { get; private set; }

    /// <summary>
    /// キャラクター（モーション指定ありの場合あり）スピーチを行うヘッダーインスタンスを生成します。
    /// </summary>
    /// <param name="characterId">キャラクターの ID を指定します。</param>
    /// <param name="motionAssetBundleId">使用するモーションのアセットバンドルのIDを指定します。</param>
    /// <param name="builtinMotionName">表示させるアニメーションのアセットバンドル名を指定します。</param>
    /// <returns>指定された引数でバインドされた <see cref="MissionConversationMessageHeader"/> のインスタンスです。</returns>
    public static MissionConversationMessageHeader CreateWithCharacterAnimation(int characterId, int? motionAssetBundleId = null, string builtinMotionName = null)
    {
        // The private setters can still be used in this initializer because it runs inside the
        // struct.
        return new MissionConversationMessageHeader()
        {
            AnimationType = MissionConversationAnimationType.Character,
            SourceId = characterId,
            MotionAssetBundleId = motionAssetBundleId,
            BuiltinMotionName = builtinMotionName,
        };
    }

    /// <summary>
    /// プレファブアニメーションを指定してスピーチを行うヘッダーインスタンスを生成します。
    /// </summary>
    /// <param name="prefabAssetBundleId">スピーチ動作で使用するアセットバンドルの ID を指定します。</param>
    /// <returns>指定された引数でバインドされた <see cref="MissionConversationMessageHeader"/> のインスタンスです。</returns>
    public static MissionConversationMessageHeader CreateWithPrefabAnimation(int prefabAssetBundleId)
    {
        // The motion fields stay null, so IsMotionSpecified is false for prefab headers and
        // GetCharacterMotion would throw.
        return new MissionConversationMessageHeader()
        {
            AnimationType = MissionConversationAnimationType.Prefab,
            SourceId = prefabAssetBundleId,
        };
    }

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}

		// Uses the same exact-type test as the message, then delegates to the typed Equals.
		if (obj.GetType() != typeof(MissionConversationMessageHeader))
		{
			return false;
		}

		var other = (MissionConversationMessageHeader)obj;
		return this.Equals(other);
	}

	public override int GetHashCode()
	{
		// A null MotionAssetBundleId hashes to 0, as does a null name, so every field can feed the
		// XOR.
		return this.AnimationType.GetHashCode() ^ this.SourceId.GetHashCode() ^ this.MotionAssetBundleId.GetHashCode() ^ (this.BuiltinMotionName == null ? 0 : this.BuiltinMotionName.GetHashCode());
	}

	public override string ToString()
	{
		return string.Format("[MissionConversationMessageHeader: CharacterObjectSource={0}, SourceId={1}, MotionAssetBundleId={2}, BuiltinMotionName={3}]", AnimationType, SourceId, MotionAssetBundleId, BuiltinMotionName);
	}

	public bool Equals(MissionConversationMessageHeader other)
	{
		// Compares all four fields. The nullable id counts as equal when both values are null, and
		// names use string equality.
		return this.AnimationType == other.AnimationType && this.SourceId == other.SourceId && this.MotionAssetBundleId == other.MotionAssetBundleId && this.BuiltinMotionName == other.BuiltinMotionName;
	}
}
