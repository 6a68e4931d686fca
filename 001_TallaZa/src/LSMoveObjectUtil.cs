/*
 * Converts between local positions and a grid of sections along x and lanes along z. A section is
 * 190 units wide starting at x 0, and a lane is 30 units deep starting at z 48.5. Section numbers
 * may be fractional, with n.5 the middle of section n. The placement helpers pair a leftmost
 * section and a count with the center x of that span. Appearance and disappearance positions sit
 * ten sections beyond the section manager's range.
 */
using System;
using UnityEngine;


public class LSMoveObjectUtil : MonoBehaviour {

	#region 定数の定義

	/// <summary>
	/// 露店からレーンの右外の遠景までを区画とした時の、区画の大きさ。
	/// </summary>
	public const float ONE_SECTION_X_LOCAL_DISTANCE = 190f;
	/// <summary>
	/// レーン同士の間隔
	/// </summary>
	public const float ONE_LANE_Z_LOCAL_DISTANCE = 30f;
	/// <summary>
	/// 横座標０の位置
	/// </summary>
	public const float SECTION_ZERO_X_LOCAL_COORDINATE = 0f;
	/// <summary>
	/// 縦座標０の位置
	/// </summary>
	public const float LANE_ZERO_Z_LOCAL_COORDINATE = 48.5f;
	/// <summary>
	/// レーンの最大値
	/// </summary>
	public const Lane MAX_LANE = Lane.lane3;
	/// <summary>
	/// ワゴンの手前のレーンのZ
	/// </summary>
	public const float CARRIAGEWAY_Z_LOCAL_POSITION = 212f;

	#endregion

	#region 座標変換

	/// <summary>
	/// Xの座標を区画番号に変換する(0を指定すると０が返る)。
	/// </summary>
	/// <param name='localXPosition'>
	/// ローカル座標のX(0が区画０の始まりと想定している。)。
	/// </param>
	public static float ConvertXPositionToSectionNumber(float localXPosition) {
		// No rounding is done: x 665 gives 3.5, the middle of section 3, and a negative x gives a
		// negative section.
		var ret = localXPosition / ONE_SECTION_X_LOCAL_DISTANCE;
		return ret;
	}
	
	
	/// <summary>
	/// 区画番号をXの座標に変換する(0を指定すると０が返る)。
	/// </summary>
	/// <param name='sectionNumber'>
	/// 区画番号(ローカル座標の値が小さい方が小さい番号になる。)
	/// </param>
	public static float ConvertSectionNumberToXPosition(float sectionNumber) {
		var ret = SECTION_ZERO_X_LOCAL_COORDINATE + ONE_SECTION_X_LOCAL_DISTANCE * sectionNumber;
		return ret;
	}

	/// <summary>
	/// Zの座標をレーン番号に変換する。
	/// </summary>
	/// <param name='localZPosition'>
	/// ローカル座標のZ(X軸を共有している。)。
	/// </param>
	public static Lane ConvertZPositionToLane(float localZPosition) {
		Lane ret;
		
		if (localZPosition < LANE_ZERO_Z_LOCAL_COORDINATE) {
			// Both branches round toward zero. z 30 gives -0.62, ceiled to 0; z 137 gives 2.95,
			// floored to 2; z 18.5 gives -1. The int is then cast straight to Lane.
			ret = (Lane)(int)Math.Ceiling((localZPosition - LANE_ZERO_Z_LOCAL_COORDINATE) / ONE_LANE_Z_LOCAL_DISTANCE);
		} else {
			ret = (Lane)(int)Math.Floor((localZPosition - LANE_ZERO_Z_LOCAL_COORDINATE) / ONE_LANE_Z_LOCAL_DISTANCE);
		}
		
		return (Lane)ret;
	}
	
	/// <summary>
	/// レーン番号をZの座標に変換する。
	/// </summary>
	/// <param name='lane'>
	/// レーン。
	/// </param>
	public static float ConvertLaneToZPosition(Lane lane) {
		// For whole lanes this undoes ConvertZPositionToLane: lane 2 gives 48.5 + 60 = 108.5.
		var ret = LANE_ZERO_Z_LOCAL_COORDINATE + ONE_LANE_Z_LOCAL_DISTANCE * (int)lane;
		return ret;
	}

	//左端部分の区画から起算して、オブジェクトを配置する場合の原点の移動後の座標を返す
	public static Vector3 ConvertLeftmostSectionNumberToCenterLocalPosition(GameObject targetObject, int leftmostSectionNumber, int occupyingSectionCount) {
		return ConvertLeftmostSectionNumberToCenterLocalPosition(targetObject.transform, leftmostSectionNumber, occupyingSectionCount);
	}

	//左端部分の区画から起算して、オブジェクトを配置する場合の原点の移動後の座標を返す
	public static Vector3 ConvertLeftmostSectionNumberToCenterLocalPosition(Transform targetTrans, int leftmostSectionNumber, int occupyingSectionCount) {
		// Only x changes; y and z keep the current local position.
		float xPosition = ConvertSectionCenterPositionX(leftmostSectionNumber, occupyingSectionCount);
		return new Vector3(
			xPosition,
			targetTrans.localPosition.y,
			targetTrans.localPosition.z);
	}

	/// <summary>
	/// The midpoint of the span's two edges: leftmost 2 with 3 sections gives edges 380 and 950, so
	/// the center is 665.
	/// </summary>
	public static float ConvertSectionCenterPositionX(int leftmostSectionNumber, int occupyingSectionCount) {
		float leftXPosition = ConvertSectionNumberToXPosition(leftmostSectionNumber);
		float rightXPosituib = ConvertSectionNumberToXPosition(leftmostSectionNumber + occupyingSectionCount);
		 
		float centerPositionX = (rightXPosituib + leftXPosition) / 2;
		return centerPositionX;
	}

	//オブジェクトの位置と占有区画数から、左端の区画番号を返す
	public static int GetLeftMostSectionNumberWithinOccupyingSections(GameObject targetObject, int occupyingSectionCount) {
		return GetLeftMostSectionNumberWithinOccupyingSections(targetObject.transform, occupyingSectionCount);
	}

	//オブジェクトの位置と占有区画数から、左端の区画番号を返す
	public static int GetLeftMostSectionNumberWithinOccupyingSections(Transform targetTrans, int occupyingSectionCount) {
		var xPositionBasedOnSection = ConvertXPositionToSectionNumber(targetTrans.localPosition.x);
		
		// Undoes ConvertSectionCenterPositionX: x 665 is 3.5 sections, and 3.5 minus half of 3 is
		// 2. For even counts the center falls on a border: x 570 is 3.0, minus 1 is 2.
		int leftMostSection = Mathf.RoundToInt(xPositionBasedOnSection - occupyingSectionCount / 2.0f);
		return leftMostSection;
	}

	/// <summary>
	/// 指定されたGameObjectのおいてある区画の番号を返す（3.5が帰ってきたら区画3の中央）
	/// </summary>
	public static float CalcSectionNumberOf(GameObject obj) {
		return CalcSectionNumberOf (obj.transform);
	}

	/// <summary>
	/// 指定されたTransとのおいてある区画の番号を返す（3.5が帰ってきたら区画3の中央）
	/// </summary>
	public static float CalcSectionNumberOf(Transform trans) {
		return ConvertXPositionToSectionNumber (trans.localPosition.x);
	}

	/// <summary>
	/// 指定されたGameObjectの配置上のレーンを返す
	/// つまり、Zの値からLane enumを返す
	/// </summary>
	public static Lane CalcLaneOf(GameObject obj) {
		return CalcLaneOf (obj.transform);
	}

	/// <summary>
	/// 指定されたTransの配置上のレーンを返す
	/// つまり、Zの値からLane enumを返す
	/// </summary>
	public static Lane CalcLaneOf(Transform trans) {
		return ConvertZPositionToLane (trans.localPosition.z);
	}

	/// <summary>
	/// Keeps the building's local x, puts y at 0 and places z on the given lane, lane1 by default.
	/// </summary>
	public static Vector3 CalcFrontLocalPositionOfBuilding(GameObject bldg, Lane lane = Lane.lane1) {
		float x = bldg.transform.localPosition.x;
		float y = 0f;
		float z = ConvertLaneToZPosition (lane);
		return new Vector3 (x, y, z);
	}


	// XとZを計算してカスタマーやRoadに利用
	public static Vector3 CalcSectionLanePosition(float section, Lane lane) {
		float x = ConvertSectionNumberToXPosition (section);
		float y = 0f;
		float z = ConvertLaneToZPosition (lane);
		return new Vector3 (x, y, z);
	}
	
	public static float GetAppearanceXPosition() {
		// Ten sections left of the lowest managed section: a minimum of 0 gives section -10, x
		// -1900.
		int appearanceSection = LSGameManager.sectionManager.MinimumSectionNumber - 10;
		float xPosition = ConvertSectionNumberToXPosition(appearanceSection);
		
		return xPosition;
	}
	
	public static float GetDisappearanceXPosition() {
		// Ten sections right of the highest: a maximum of 20 gives section 30, x 5700.
		int disappearanceSection = LSGameManager.sectionManager.MaxSectionNumber + 10;
		float xPosition = ConvertSectionNumberToXPosition(disappearanceSection);
		
		return xPosition;
	}
	
	public static float GetSectionDistance(GameObject go1, GameObject go2) {
		// The distance is fractional: objects at 3.5 and 1.0 sections are 2.5 apart.
		return Mathf.Abs(CalcSectionNumberOf(go1) - CalcSectionNumberOf(go2));
	}
	#endregion
}
