/*
 * Vehicle that plays sound effect se18 after the base arrival handling.
 */
using UnityEngine;

/// <summary>
/// 期間イベントで使用する乗り物バスのコントローラ
/// </summary>
public class Bus : Vehicle
{
    public override void OnArrive()
    {
        base.OnArrive();
        SoundManager.Instance.PlaySe(SoundManager.SeType.se18);
    }
}
