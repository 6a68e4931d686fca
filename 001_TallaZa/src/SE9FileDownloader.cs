/*
 * Downloads a URL into a file through a coroutine on the singleton. It creates the destination
 * folder first, then reports success and the file path to an optional callback.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class SE9FileDownloader : SE9Singleton<SE9FileDownloader>
{
    public void FileDownload(string sourceUrl, string destDirPath, string fileName, Action<bool, string> OnFinish = null) {
        StartCoroutine(Download(sourceUrl, destDirPath, fileName, OnFinish));
    }

    IEnumerator Download(string sourceUrl, string destDirPath, string fileName, Action<bool, string> OnFinish = null) {
        SE9IOHelper.CreateDirectory(destDirPath);
        var fullPath = Path.Combine(destDirPath, fileName);

        using (WWW www = new WWW(sourceUrl)) {
            // Yielding the WWW suspends the coroutine until the request finishes.
            yield return www;

            var result = true;
            if (www.error == null) {
                SE9IOHelper.WriteFileFromBytes(fullPath, www.bytes);
            } else {
                result = false;
                SE9Logger.LogDebug(www.error, null);
            }

            if (OnFinish != null) {
                // The path is reported even on failure, when no file was written.
                OnFinish(result, fullPath);
            }
        }

        yield return null;
    }
}
