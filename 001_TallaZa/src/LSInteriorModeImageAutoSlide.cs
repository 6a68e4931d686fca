/**
 * LSInteriorModeImageAutoSlide.cs
 */

using UnityEngine;

/// <summary>
/// 室内モードの画像オートスライドクラス
/// </summary>
public class LSInteriorModeImageAutoSlide : LSImageAutoSlide
{
}
