/// <summary>
/// Vehicle that also plays a fixed sound effect when it arrives.
/// </summary>
public class Taxi : Vehicle
{
    public override void OnArrive()
    {
        base.OnArrive();
        SoundManager.Instance.PlaySe(SoundManager.SeType.se16);
    }
}
