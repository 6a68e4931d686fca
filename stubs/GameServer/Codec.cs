// Stand-in for the game server: the client's wire protocol. Requests are form fields whose `data` is
// hex(AES-CBC(gzip?(JSON))) and whose `did`/`id` are hex(AES(text)), all with the request's `iv`;
// answers are JSON {method, iv, data} with data encoded the same way (gzip marked by the
// X-Content-Encoding: ldg-zip header). The key is the TALLAZA_AES_KEY setting shared with the client.
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace GameServer;

public static class Codec
{
    public const string KeySetting = "TALLAZA_AES_KEY";
    // The same development default the client uses when the setting is absent; not a real server's key.
    const string DevelopmentKey = "local-development-key-0123456789";
    const string IvChars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

    public static string Key
    {
        get
        {
            var key = Environment.GetEnvironmentVariable(KeySetting);
            return string.IsNullOrEmpty(key) ? DevelopmentKey : key;
        }
    }

    public static string NewIV()
    {
        var bytes = RandomNumberGenerator.GetBytes(16);
        return new string(bytes.Select(b => IvChars[b % IvChars.Length]).ToArray());
    }

    static Aes CreateAes(string iv)
    {
        var aes = Aes.Create();
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        aes.Key = Encoding.UTF8.GetBytes(Key);
        var ivBytes = new byte[16];
        var raw = Encoding.UTF8.GetBytes(iv ?? "");
        Array.Copy(raw, ivBytes, Math.Min(16, raw.Length));
        aes.IV = ivBytes;
        return aes;
    }

    public static byte[] Decrypt(string hex, string iv)
    {
        using var aes = CreateAes(iv);
        var cipher = Convert.FromHexString(hex);
        return aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length);
    }

    public static string Encrypt(byte[] plain, string iv)
    {
        using var aes = CreateAes(iv);
        return Convert.ToHexString(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length)).ToLowerInvariant();
    }

    public static string DecryptText(string hex, string iv) => Encoding.UTF8.GetString(Decrypt(hex, iv));

    public static byte[] Gzip(byte[] data)
    {
        var ms = new MemoryStream();
        using (var gz = new GZipStream(ms, CompressionMode.Compress))
            gz.Write(data, 0, data.Length);
        return ms.ToArray();
    }

    public static byte[] Gunzip(byte[] data)
    {
        using var gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress);
        var ms = new MemoryStream();
        gz.CopyTo(ms);
        return ms.ToArray();
    }

    /// <summary>key=value&amp;... with percent escapes (and + for space).</summary>
    public static Dictionary<string, string> ParseForm(string body)
    {
        var result = new Dictionary<string, string>();
        foreach (var pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = eq < 0 ? pair : pair.Substring(0, eq);
            string value = eq < 0 ? "" : pair.Substring(eq + 1);
            result[Unescape(key)] = Unescape(value);
        }
        return result;
    }

    static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
}
