/// <summary>
/// 目のパーツを持つ体 (EyeBodyTableItem、FullBodyTableItem)。
/// </summary>
public interface IEyeBody
{
}
