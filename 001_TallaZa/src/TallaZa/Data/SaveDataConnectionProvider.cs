/*
 * Owns the single static SQLite connection to the save database. Open has to run before Get, and
 * Close clears the connection so Open can run again. Before opening, Open moves an old encrypted
 * save into place if one exists, or otherwise copies the database bundled in streaming assets when
 * there is no save yet. Both copy paths first write to a temp file and then replace or move it
 * onto the save path. After opening, it can run a quick integrity check and then sets WAL
 * journaling and in-memory temp storage.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using TallaZa.Data.SQLite;
using UnityEngine;

namespace TallaZa.Data
{
    public class SaveDataConnectionProvider
    {
        public static readonly string SAVE_DATA_PATH;
        public static readonly string STREAMING_ASSETS_SAVE_DATA_PATH;
        private static readonly string OLD_ENCRYPTED_SAVE_DATA_PATH;

        static SaveDataConnectionProvider()
        {
            // Both save paths are resolved in the user data directory through SE9IOHelper, and the
            // seed database comes from Unity's streaming assets folder.
            SAVE_DATA_PATH = SE9IOHelper.GetUserDataPath("global.db");
            STREAMING_ASSETS_SAVE_DATA_PATH = Path.Combine(Application.streamingAssetsPath, "global.db");
            OLD_ENCRYPTED_SAVE_DATA_PATH = SE9IOHelper.GetUserDataPath("global-enc.db");
        }

        private static TallaZa.Data.SQLite.SQLiteConnection dbConnection;
        public static bool IsOpen { get { return dbConnection != null; } }

        public static void Open(bool quickCheckIntegrity = true)
        {
            // A second Open without a Close in between throws rather than replacing the
            // connection.
            if (dbConnection != null)
            {
                throw new InvalidOperationException("db already open.");
            }

            string dstDbPath = SAVE_DATA_PATH;
            // An old encrypted file takes precedence and overwrites any existing save.
            if (File.Exists(OLD_ENCRYPTED_SAVE_DATA_PATH))
            {
                CopyEncryptedDBContents(OLD_ENCRYPTED_SAVE_DATA_PATH, dstDbPath);
                // The old file is deleted only after the copy returns, so a failed copy keeps it
                // and the migration is tried again on the next Open.
                File.Delete(OLD_ENCRYPTED_SAVE_DATA_PATH);
            }
            else if (!File.Exists(dstDbPath))
            {
                CopyStreamingAssetsDb(STREAMING_ASSETS_SAVE_DATA_PATH, dstDbPath);
            }
            string path = SAVE_DATA_PATH;
            dbConnection = new TallaZa.Data.SQLite.SQLiteConnection(path, DateTimeStoreMode.JapanTimeZoneTimeStamp);


            if (quickCheckIntegrity)
            {
                // SQLite's quick check returns the single row "ok" when it finds no problems, and
                // error text otherwise.
                var quickCheckResult = dbConnection.ExecuteScalar<string>("PRAGMA QUICK_CHECK");
                // dbConnection is already set when this throws, so IsOpen stays true and a retry
                // must call Close first.
                if (quickCheckResult != "ok")
                {
                    throw SQLite4Unity3d.SQLiteException.New(SQLite4Unity3d.SQLite3.Result.OK, "SQLite Quick Check failed: " + quickCheckResult);
                }

            }

            dbConnection.SetJournalMode("WAL");
            // A temp_store value of 2 keeps SQLite's temporary tables and indices in memory.
            dbConnection.Execute("PRAGMA temp_store = 2");

            
        }

        public static TallaZa.Data.SQLite.SQLiteConnection Get()
        {
            if (dbConnection == null)
            {
                throw new InvalidOperationException("Database Connection not yet opened.");
            }

            return dbConnection;
        }

        public static void Close()
        {
            if (dbConnection != null)
            {
                try
                {
                    dbConnection.Close();
                }
                finally
                {
                    // Runs in finally, so the connection is cleared even when Close throws and
                    // Open can be called again.
                    dbConnection = null;
                }
            }
        }

        // ０．１５．０３以前のDBをコピーし、新しい形式に置き換える
        private static void CopyEncryptedDBContents(string encryptedDbPath, string dstDbPath)
        {
            string tempfilePath = SE9TempFileManager.GetTempFilePath();
            // Decrypts with AES, using a key and IV fixed in code and the cipher settings from
            // SE9Security.CreateAES.
            Aes crypto = SE9Security.CreateAES("<AES_KEY>");
            crypto.IV = HexStringToByteArray("<AES_IV_HEX>");

            // テンポラリファイルに書き出す
            using (var fsr = new FileStream(encryptedDbPath, FileMode.Open, FileAccess.Read))
            {
                using (ICryptoTransform desencrypt = crypto.CreateDecryptor())
                {
                    using (CryptoStream cryptStream = new CryptoStream(fsr, desencrypt, CryptoStreamMode.Read))
                    {
                        using (var fsw = new FileStream(tempfilePath, FileMode.Create, FileAccess.Write))
                        {
                            SE9Utility.CopyStream(cryptStream, fsw);
                        }
                    }
                }
            }

            // 複製
            if (File.Exists(dstDbPath))
            {
                // File.Replace needs the destination to exist, so File.Move is used when it does
                // not. No backup file is kept.
                File.Replace(tempfilePath, dstDbPath, null);
            }
            else
            {
                File.Move(tempfilePath, dstDbPath);
            }
        }

        // インストール時に作ってあるDBを使用する
        private static void CopyStreamingAssetsDb(string streamingAssetsDbPath, string dstDbPath)
        {
            string tempfilePath = SE9TempFileManager.GetTempFilePath();
            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(streamingAssetsDbPath);
                while (!www.isDone)
                {
                    // isDone プロパティがtrueになるまで待つ
                    Thread.Sleep(10);
                }

                using (var fsw = new FileStream(tempfilePath, FileMode.Create, FileAccess.Write))
                {
                    fsw.Write(www.bytes, 0, www.bytes.Length);                
                }
            }
            else
            {
                File.Copy(streamingAssetsDbPath, tempfilePath);
            }

            // 複製
            if (File.Exists(dstDbPath))
            {
                File.Replace(tempfilePath, dstDbPath, null);
            }
            else
            {
                File.Move(tempfilePath, dstDbPath);
            }
        }

        private static byte[] HexStringToByteArray(String hex)
        {
            // Turns each pair of hex digits into one byte, for example "0aFF" gives {0x0A, 0xFF}.
            // An odd-length string makes the last Substring throw.
            return Enumerable.Range(0, hex.Length)
                     .Where(x => x % 2 == 0)
                     .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                     .ToArray();
        }
    }
}
