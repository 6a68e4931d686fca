/// <summary>
/// ハラペコ処理の例外。
/// </summary>
public class HarapekoException : System.Exception
{
	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name="msg">メッセージ。</param>
	public HarapekoException( string msg ) : base( msg )
	{
	}
}
