/// <summary>
/// 土台になる体 (BaseBodyTableItem、FullBodyTableItem)。
/// </summary>
public interface IBaseBody
{
}
