/// <summary>
/// コルーチンから値を受け取るために使用する。
/// </summary>
/// <typeparam name="T">受け取る値の型</typeparam>
public class LSCoroutineResult<T>
{
    /// <summary>
    /// コルーチンの戻り値。
    /// </summary>
    public T Value { get; set; }
}
