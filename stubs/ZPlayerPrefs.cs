// Stand-in for the ZPlayerPrefs plug-in (encrypted PlayerPrefs). Not the plug-in; a plain stand-in
// with its own simple encoding: each key is stored as the SHA-256 hex of password + salt + key, each
// value AES-encrypted (key and IV from PBKDF2 over password and salt) and saved base64 in PlayerPrefs.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class ZPlayerPrefs
{
    static string secret = string.Empty;
    static byte[] aesKey;
    static byte[] aesIV;

    public static void Initialize(string password, string salt)
    {
        secret = password + salt;
        byte[] derived = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), Encoding.UTF8.GetBytes(salt),
            1000, HashAlgorithmName.SHA256, 48);
        aesKey = derived[..32];
        aesIV = derived[32..];
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        string stored = PlayerPrefs.GetString(StoredKey(key));
        if (string.IsNullOrEmpty(stored)) return defaultValue;
        try
        {
            using (Aes aes = CreateAes())
            {
                byte[] plain = aes.DecryptCbc(Convert.FromBase64String(stored), aesIV);
                return int.Parse(Encoding.UTF8.GetString(plain), CultureInfo.InvariantCulture);
            }
        }
        catch (Exception e) when (e is CryptographicException || e is FormatException || e is OverflowException)
        {
            return defaultValue;
        }
    }

    public static void SetInt(string key, int value)
    {
        using (Aes aes = CreateAes())
        {
            byte[] plain = Encoding.UTF8.GetBytes(value.ToString(CultureInfo.InvariantCulture));
            PlayerPrefs.SetString(StoredKey(key), Convert.ToBase64String(aes.EncryptCbc(plain, aesIV)));
        }
    }

    static string StoredKey(string key)
    {
        return Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(secret + key)));
    }

    static Aes CreateAes()
    {
        if (aesKey == null) Initialize(string.Empty, string.Empty);
        Aes aes = Aes.Create();
        aes.Key = aesKey;
        return aes;
    }
}
