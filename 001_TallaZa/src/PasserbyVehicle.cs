/*
 * Unity-side helpers for a PasserbyVehicle row: Vector3 views of its stored coordinates and
 * loading of its vehicle asset bundle.
 */
using TallaZa.Data;
using UnityEngine;

public partial class PasserbyVehicle
{
	public Vector3 VehiclePosition
	{
		get 
		{
			return new Vector3(VehiclePositionX, VehiclePositionY, VehiclePositionZ);
		}
	}
	
	public Vector3 CharacterPosition
	{
		get 
		{
			return new Vector3(CharacterPositionX, CharacterPositionY, CharacterPositionZ);
		}
	}
	
	public LSSmartAssetBundleRef LoadVehicleAssetBundle()
	{
		AssetBundleData data = VehicleAssetBundleData;
		// Null when the bundle row is missing or not yet downloaded, so callers must check before
		// using the reference.
		if (data == null || !data.IsDownloaded()) return null;
		return data.LoadSmartRef();
	}
}
