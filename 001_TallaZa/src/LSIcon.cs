/*
 * Tags its GameObject as Icon and marks itself available on Awake, and keeps an IconType that
 * CompareIcon tests for equality.
 */
using UnityEngine;

/// <summary>
/// アイコンの種類を持つコンポーネント
/// </summary>
public class LSIcon : MonoBehaviour
{
    public IconType icon;

    public bool IsAvailable { get; set; }

    void Awake()
    {
        this.gameObject.tag = "Icon";
        this.IsAvailable = true;
    }

    /// <summary>
    /// このアイコンが引数のタイプと一致するかどうかチェック
    /// </summary>
    /// <param name="icon"></param>
    /// <returns></returns>
    public bool CompareIcon(IconType icon)
    {
        return this.icon == icon;
    }
}
