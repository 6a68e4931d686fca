/*
 * Hands out unique file paths under one folder in Unity's temporary cache. The folder is deleted
 * once, when the class is first used, and is created again on demand.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public static class SE9TempFileManager
{
	static SE9TempFileManager() {
		try {
			var dir = GetTempDir(false);
			if (Directory.Exists(dir)) {
				Directory.Delete(dir, true);
			}
		}
		catch (Exception ex) {
			Debug.LogException(ex);
		}
	}

	public static string GetTempFilePath() {
		// A new GUID on each call keeps names from clashing; only the folder is created here, not
		// the file.
		return Path.Combine(GetTempDir(), Guid.NewGuid().ToString());
	}

	public static string GetTempDir(bool create = true) {
		var result = Path.Combine(Application.temporaryCachePath, "Temp/com.example.app");
		if (create && !Directory.Exists(result)) {
			Directory.CreateDirectory(result);
		}
		return result;
	}
}
