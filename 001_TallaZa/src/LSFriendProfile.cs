/*
 * Wraps one HSPLine profile and supplies its hashed id, a shortened display name, and its photo as
 * a Texture2D at full or thumbnail size. A photo is taken first from the texture held in memory,
 * then from a PNG on disk, then from a download of the profile's photo URL. The version of the
 * photo is read from the "r" query parameter of that URL and compared with the version embedded in
 * the cached file name, and both versions are remembered per size. SaveProfileImage later writes
 * held textures to disk under the current URL version and deletes the file of an older version.
 */
using EVVEVEX;
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class LSFriendProfile
{
    private const string OVER_DISPLAY_NAME_STRING = "...";
    /// <summary>
    /// Size given to the Texture2D before LoadImage, which replaces it with the decoded image's own
    /// size.
    /// </summary>
    private const int PROFILE_TEXTURE_WIDTH = 70;
    private const int PROFILE_TEXTURE_HEIGHT = 70;
    public HSPLine.HSPLineProfile profile;
    private Texture2D profileImageTexture;
    private Texture2D profileThumbnailImageTexture;
    /// <summary>
    /// Per-size version memos, where empty means not yet found, so the getters look again on the
    /// next call.
    /// </summary>
    private string localVersion = string.Empty;
    private string remoteVersion = string.Empty;
    private string localThumbnailVersion = string.Empty;
    private string remoteThumbnailVersion = string.Empty;
    /// <summary>
    /// Filled on first read from the profile's mid through LSHSPUtil.HashMid, unless a nonempty
    /// value was set first.
    /// </summary>
    private string encryptedMid = string.Empty;

    public LSFriendProfile(HSPLine.HSPLineProfile lineProfile)
    {
        this.profile = lineProfile;
    }

    private static string ProfileImageDirectry
    {
        get
        {
            return SE9IOHelper.GetCachePath("LineProfileImage");
        }
    }

    public string EncryptedMid
    {
        get
        {
            if (this.profile != null && string.IsNullOrEmpty(this.encryptedMid))
            {
                this.encryptedMid = LSHSPUtil.HashMid(this.profile.GetMid());
            }
            return this.encryptedMid;
        }
        set
        {
            this.encryptedMid = value;
        }
    }

    /// <summary>
    /// May call onFinish before returning, when a texture is already held. onFinish receives null
    /// when a download fails.
    /// </summary>
    public void GetProfileImage(Action<Texture2D> onFinish, bool useThumbnail = true)
    {
        LSCoroutineExecutor.Start(this._GetProfileImage(onFinish, useThumbnail));
    }

    private IEnumerator _GetProfileImage(Action<Texture2D> OnFinish, bool useThumbnail = true)
    {
        if (useThumbnail)
        {
            if (this.profileThumbnailImageTexture != null)
            {
                OnFinish(this.profileThumbnailImageTexture);
                yield break;
            }
        }
        else if (this.profileImageTexture != null)
        {
            OnFinish(this.profileImageTexture);
            yield break;
        }
        string remoteVersion = this.GetProfileImageVersionFromUrl(useThumbnail);
        // With no profile or no version in the URL, the default icon fills both slots. The
        // full-size slot is what gets returned, whatever useThumbnail asks for.
        if (this.profile == null || string.IsNullOrEmpty(remoteVersion))
        {
            if (this.profileImageTexture == null || this.profileThumbnailImageTexture == null)
            {
                Texture2D texture = GetDefaultProfileImage();
                this.profileImageTexture = texture;
                this.profileThumbnailImageTexture = texture;
            }
            OnFinish(this.profileImageTexture);
            yield break;
        }
        string localVersion = this.GetProfileImageVersionFromLocalFile(useThumbnail);
        // Disk hit: the version parsed from the cached file name equals the URL version, so the
        // file is decoded instead of downloaded.
        if (localVersion != string.Empty && localVersion == remoteVersion)
        {
            string filePath = Path.Combine(LSFriendProfile.ProfileImageDirectry, this.GetProfileImageFileName(localVersion, useThumbnail));
            byte[] profileImageBytes = SE9IOHelper.LoadFileToBytes(filePath);
            Texture2D tex = new Texture2D(PROFILE_TEXTURE_WIDTH, PROFILE_TEXTURE_HEIGHT, TextureFormat.ARGB32, false);
            tex.LoadImage(profileImageBytes);
            if (useThumbnail)
            {
                this.profileThumbnailImageTexture = tex;
            }
            else
            {
                this.profileImageTexture = tex;
            }
            OnFinish(tex);
        }
        else if (remoteVersion != string.Empty && localVersion != remoteVersion)
        {
            // The downloaded texture is kept in memory only, and it reaches disk later through
            // SaveProfileImage.
            string url = this.profile.GetPhotoUrl(useThumbnail);
            using (WWW www = new WWW(url))
            {
                yield return www;
                if (www.error != null)
                {
                    SE9Logger.LogError(www.error, null, null);
                    OnFinish(null);
                    yield break;
                }
                if (useThumbnail)
                {
                    this.profileThumbnailImageTexture = www.texture;
                }
                else
                {
                    this.profileImageTexture = www.texture;
                }
                OnFinish(www.texture);
            }
        }
        else
        {
            OnFinish(null);
        }
    }

    private string GetProfileImageFileName(string version, bool useThumbnail)
    {
        // For example, hashed id "abc", version "12" and thumbnail give "abc_12_small.png", which
        // is the pattern GetProfileImageVersionFromLocalFile parses back.
        return string.Format("{0}_{1}_{2}.png", this.EncryptedMid, version, this.GetCacheFileSuffix(useThumbnail));
    }

    /// <summary>
    /// Saves the thumbnail first, then the full size, skipping any size whose texture is not held.
    /// </summary>
    public void SaveProfileImage()
    {
        this.SaveProfileImage(true);
        this.SaveProfileImage(false);
    }

    private void SaveProfileImage(bool thumbnail)
    {
        if (thumbnail)
        {
            if (this.profileThumbnailImageTexture == null)
            {
                return;
            }
        }
        else if (this.profileImageTexture == null)
        {
            return;
        }
        string profileImageVersionFromLocalFile = this.GetProfileImageVersionFromLocalFile(thumbnail);
        string profileImageVersionFromUrl = this.GetProfileImageVersionFromUrl(thumbnail);
        // Nothing is written when the disk already holds the URL's version.
        if (profileImageVersionFromLocalFile != profileImageVersionFromUrl)
        {
            // Deletes the old version's file so that one file per id and size remains.
            if (profileImageVersionFromLocalFile != string.Empty)
            {
                string path = Path.Combine(LSFriendProfile.ProfileImageDirectry, this.GetProfileImageFileName(profileImageVersionFromLocalFile, thumbnail));
                SE9IOHelper.DeleteFile(path);
            }
            string profileImageFileName = this.GetProfileImageFileName(profileImageVersionFromUrl, thumbnail);
            Texture2D tex = (!thumbnail) ? this.profileImageTexture : this.profileThumbnailImageTexture;
            string path2 = Path.Combine(LSFriendProfile.ProfileImageDirectry, profileImageFileName);
            string directoryName = Path.GetDirectoryName(path2);
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
            // EncodeToPNG throws UnityException for a texture that is not readable. The catch logs
            // a warning and skips the write, so the other size can still be saved.
            try
            {
                byte[] bytes = tex.EncodeToPNG();
                SE9IOHelper.WriteFileFromBytes(path2, bytes);
            }
            catch (UnityException)
            {
                Debug.LogWarning("Texture 'NoPhotoIcon' is not readable");
            }
        }
    }

    /// <summary>
    /// For a URL like ".../p?x=1&amp;r=42", splitting on '?' gives two parts, then "x=1" and "r=42"
    /// are checked in turn, and "42" is returned and remembered. A URL without exactly one '?' or
    /// without an "r" key gives empty, which is not remembered.
    /// </summary>
    private string GetProfileImageVersionFromUrl(bool thumbnail)
    {
        if (thumbnail)
        {
            if (!string.IsNullOrEmpty(this.remoteThumbnailVersion))
            {
                return this.remoteThumbnailVersion;
            }
        }
        else if (!string.IsNullOrEmpty(this.remoteVersion))
        {
            return this.remoteVersion;
        }
        if (this.profile != null)
        {
            string photoUrl = this.profile.GetPhotoUrl(thumbnail);
            string[] urlParts = photoUrl.Split(new char[]
            {
                '?'
            });
            if (urlParts.Length == 2)
            {
                string[] queryParams = urlParts[1].Split(new char[]
                {
                    '&'
                });
                foreach (string queryParam in queryParams)
                {
                    string[] keyAndValue = queryParam.Split(new char[]
                    {
                        '='
                    });
                    if (keyAndValue[0] == "r")
                    {
                        string version = keyAndValue[1];
                        if (thumbnail)
                        {
                            this.remoteThumbnailVersion = version;
                        }
                        else
                        {
                            this.remoteVersion = version;
                        }
                        return version;
                    }
                }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Matches files named "&lt;hashedId&gt;_*_&lt;suffix&gt;*" and takes the second '_'-separated
    /// part of the first match, so "abc_12_small.png" gives "12". A missing directory or no match
    /// gives empty without remembering it.
    /// </summary>
    private string GetProfileImageVersionFromLocalFile(bool useThumbnail)
    {
        if (useThumbnail)
        {
            if (!string.IsNullOrEmpty(this.localThumbnailVersion))
            {
                return this.localThumbnailVersion;
            }
        }
        else if (!string.IsNullOrEmpty(this.localVersion))
        {
            return this.localVersion;
        }
        if (!Directory.Exists(LSFriendProfile.ProfileImageDirectry))
        {
            return string.Empty;
        }
        string[] files = Directory.GetFiles(LSFriendProfile.ProfileImageDirectry, string.Format("{0}_*_{1}*", this.EncryptedMid, this.GetCacheFileSuffix(useThumbnail)));
        if (0 < files.Length)
        {
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(files[0]);
            string[] nameParts = fileNameWithoutExtension.Split(new char[]
            {
                '_'
            });
            string version = nameParts[1];
            if (useThumbnail)
            {
                this.localThumbnailVersion = version;
            }
            else
            {
                this.localVersion = version;
            }
            return version;
        }
        return string.Empty;
    }

    private string GetCacheFileSuffix(bool thumbnail)
    {
        return (!thumbnail) ? "big" : "small";
    }

    /// <summary>
    /// A maxLength of 0 returns the full name. Otherwise the name is passed to SE9Utility.TrimByte
    /// with that limit and "..." as the marker. A missing profile gives "unknown".
    /// </summary>
    public string GetDisplayName(int maxLength = 16)
    {
        if (this.profile == null)
        {
            SE9Logger.LogDebug(string.Format("-------------------- GetDisplayName () = unknown --------------------", new object[0]), null);
            return "unknown";
        }
        if (maxLength == 0)
        {
            return this.profile.GetDisplayName();
        }
        return SE9Utility.Instance.TrimByte(this.profile.GetDisplayName(), maxLength, "...");
    }

    /// <summary>
    /// Loaded from a Resources path, and the cast yields null if the asset is missing or is not a
    /// Texture2D.
    /// </summary>
    public static Texture2D GetDefaultProfileImage()
    {
        return Resources.Load("Texture/NoPhotoIcon") as Texture2D;
    }
}
