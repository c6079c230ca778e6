/*
 * Encrypts and decrypts strings with AES in CBC mode and PKCS7 padding, and passes ciphertext
 * around as Base64. Each public overload takes its key from the SECURITY_KEY environment variable
 * (or a fixed literal if that is unset) or from a key string the caller passes. It turns the key
 * into UTF-8 key bytes, builds the IV from the key's first 16 characters, and hands both to the
 * private byte-level helpers. The IV is rebuilt from the key and not stored with the ciphertext,
 * so decryption needs the same key string that was used to encrypt.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
 
public class Security
{
    /// <summary>
    /// The value is read on every access, so a changed environment variable takes effect on the
    /// next call. Because keysize is 256, its UTF-8 form must be exactly 32 bytes, or setting the
    /// key throws.
    /// </summary>
    private static string secret => Environment.GetEnvironmentVariable("SECURITY_KEY") ?? "PLACEHOLDER_SECRET_KEY_32_BYTES_"; 

    #region VARIABLES
    public Security()
    {
    }

    const int keysize = 256;
    #endregion

    #region Methods
    public static string DecryptStringAES(string cipherText)
    {
        var keybytes = Encoding.UTF8.GetBytes(secret);
        var iv = Encoding.UTF8.GetBytes(secret.Substring(0, 16));

        // Text that is not valid Base64 throws FormatException here. An empty string decodes to
        // zero bytes, which DecryptStringFromBytes rejects with ArgumentNullException.
        var encrypted = Convert.FromBase64String(cipherText);
        var decriptedFromJavascript = DecryptStringFromBytes(encrypted, keybytes, iv);
        return decriptedFromJavascript;
    }
    public static string DecryptStringAES(string cipherText, string key)
    {
        var keybytes = Encoding.UTF8.GetBytes(key);
        // Substring throws if the key is shorter than 16 characters. Non-ASCII characters make the
        // IV longer than the 16 bytes a 128-bit block needs.
        var iv = Encoding.UTF8.GetBytes(key.Substring(0, 16));

        var encrypted = Convert.FromBase64String(cipherText);
        var decriptedFromJavascript = DecryptStringFromBytes(encrypted, keybytes, iv);
        return decriptedFromJavascript;
    }
    public static string EncryptStringAES(string plainText)
    {
        var keybytes = Encoding.UTF8.GetBytes(secret);
        var iv = Encoding.UTF8.GetBytes(secret.Substring(0, 16));

        var encryptedlString = EncryptStringToBytes(plainText, keybytes, iv);
        return Convert.ToBase64String(encryptedlString);
    }
    public static string EncryptStringAES(string plainText, string key)
    {
        var keybytes = Encoding.UTF8.GetBytes(key);
        var iv = Encoding.UTF8.GetBytes(key.Substring(0, 16));

        var encryptedlString = EncryptStringToBytes(plainText, keybytes, iv);
        return Convert.ToBase64String(encryptedlString);
    }
    /// <summary>
    /// Returns raw ciphertext, not Base64. To decrypt it, pass Convert.ToBase64String of the result
    /// to DecryptStringAES.
    /// </summary>
    public static Byte[] EncryptStringAESToBytes(string plainText)
    {
        var keybytes = Encoding.UTF8.GetBytes(secret);
        var iv = Encoding.UTF8.GetBytes(secret.Substring(0, 16));

        return EncryptStringToBytes(plainText, keybytes, iv);
    }

    private static byte[] EncryptStringToBytes(string plainText, byte[] key, byte[] iv)
    {
        byte[] encrypted;
        // A null or empty plaintext is rejected, so an empty string cannot be encrypted.
        if (plainText == null || plainText.Length <= 0)
        {
            throw new ArgumentNullException("plainText");
        }
        if (key == null || key.Length <= 0)
        {
            throw new ArgumentNullException("key");
        }
        if (iv == null || iv.Length <= 0)
        {
            throw new ArgumentNullException("iv");
        }
        using (var rijAlg = new RijndaelManaged())
        {
            rijAlg.Mode = CipherMode.CBC;
            rijAlg.Padding = PaddingMode.PKCS7;
            rijAlg.KeySize = keysize;
            rijAlg.BlockSize = 128;
            rijAlg.Key = key;
            rijAlg.IV = iv;
            var encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

            using (var msEncrypt = new MemoryStream())
            {
                using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    using (var swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(plainText);
                    }

                    // The writer is disposed first so that it flushes into the CryptoStream, which
                    // then writes the final padded block. PKCS7 always pads: 5 UTF-8 bytes become
                    // 16, and exactly 16 become 32.
                    encrypted = msEncrypt.ToArray();
                }
            }
        }

        return encrypted;
    }

    private static string DecryptStringFromBytes(byte[] cipherText, byte[] key, byte[] iv)
    {
        if (cipherText == null || cipherText.Length <= 0)
        {
            throw new ArgumentNullException("cipherText");
        }
        if (key == null || key.Length <= 0)
        {
            throw new ArgumentNullException("key");
        }
        if (iv == null || iv.Length <= 0)
        {
            throw new ArgumentNullException("iv");
        }

        string plaintext = null;
        using (var rijAlg = new RijndaelManaged())
        {
            rijAlg.Mode = CipherMode.CBC;
            rijAlg.Padding = PaddingMode.PKCS7;
            rijAlg.KeySize = keysize;
            rijAlg.BlockSize = 128;
            rijAlg.Key = key;
            rijAlg.IV = iv;
            var decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);
            // Only failures while reading the stream, such as bad padding from a wrong key, come
            // back as "keyError". A key or IV of the wrong size throws from the setters above,
            // outside this try.
            try
            {
                using (var msDecrypt = new MemoryStream(cipherText))
                {
                    using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (var srDecrypt = new StreamReader(csDecrypt)
                        )
                        {
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
            catch
            {
                plaintext = "keyError";
            }
        }

        return plaintext;
    }
    #endregion
}
