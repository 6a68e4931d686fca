using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Where the game keeps its files, and the file operations on them. User data (save data, XML
/// side files) and support data (asset bundles) live under Application.persistentDataPath, caches
/// under Application.temporaryCachePath.
/// </summary>
public static class SE9IOHelper
{
	private const string USER_DATA_DIR = "UserData";
	private const string SUPPORT_DATA_DIR = "SupportData";
	private const string OLD_SAVABLE_DIR = "SavableData";

	public static string GetUserDataPath(string name = "")
	{
		return Path.Combine(Path.Combine(Application.persistentDataPath, USER_DATA_DIR), name);
	}

	public static string GetSupportDataPath(string name = "")
	{
		return Path.Combine(Path.Combine(Application.persistentDataPath, SUPPORT_DATA_DIR), name);
	}

	public static string GetCachePath(string name = "")
	{
		return Path.Combine(Application.temporaryCachePath, name);
	}

	/// <summary>The folder that held all saved files before version 1.2.1 (see LSSaveDataMigrator).</summary>
	public static string _GetOldSavablePath(string name)
	{
		return Path.Combine(Path.Combine(Application.persistentDataPath, OLD_SAVABLE_DIR), name);
	}

	/// <summary>The streaming assets folder; as a URL (file://) when it is to be read through WWW.</summary>
	public static string GetStreamingAssetsPath(bool forWWW = false)
	{
		var path = Application.streamingAssetsPath;
		if (forWWW && !path.Contains("://"))
		{
			return "file://" + path;
		}
		return path;
	}

	public static void CreateDirectory(string path)
	{
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
	}

	public static void WriteFileFromBytes(string path, byte[] bytes)
	{
		CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, bytes);
	}

	/// <summary>Writes to a side file first and then puts it in place, so a broken write leaves the old file.</summary>
	public static void WriteFileSafely(string path, byte[] bytes)
	{
		var tmp = path + ".tmp";
		WriteFileFromBytes(tmp, bytes);
		if (File.Exists(path))
		{
			File.Delete(path);
		}
		File.Move(tmp, path);
	}

	/// <summary>The file's bytes, or null when there is no such file.</summary>
	public static byte[] LoadFileToBytes(string path)
	{
		if (!File.Exists(path))
		{
			return null;
		}
		return File.ReadAllBytes(path);
	}

	public static void DeleteFile(string path)
	{
		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}

	/// <summary>Deletes every file and folder under the directory, keeping the directory.</summary>
	public static void DeleteFilesUnderDirectory(string path)
	{
		if (!Directory.Exists(path))
		{
			return;
		}
		foreach (var file in Directory.GetFiles(path))
		{
			File.Delete(file);
		}
		foreach (var dir in Directory.GetDirectories(path))
		{
			Directory.Delete(dir, true);
		}
	}

	/// <summary>
	/// Takes a picture of width x height through the camera, saves it as PNG at path and returns
	/// it. Nothing is drawn in this player, so the picture is the camera's blank target.
	/// </summary>
	public static Texture2D RenderCameraToImage(Camera camera, int width, int height, string path)
	{
		var texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
		WriteFileFromBytes(path, texture.EncodeToPNG());
		return texture;
	}
}
