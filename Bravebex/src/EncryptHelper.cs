/*
 * Encrypts and decrypts strings with RC2 in the .NET default cipher mode and padding, using the
 * key and IV returned by TTSecret. EncryptRC2 turns UTF-8 text into Base64 ciphertext and
 * DecryptRC2 reverses those steps, so text round-trips only when both calls get the same key and
 * IV. Both methods report any failure by returning null rather than throwing.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 加密帮助类 供打包时使用
/// </summary>
public class EncryptHelper
{
    /// <summary>
    /// RC2加密
    /// </summary>
    /// <param name="strSource"></param>
    /// <returns></returns>
    public static string EncryptRC2(string strSource)
    {
        try
        {
            byte[] data = Encoding.UTF8.GetBytes(strSource);
            byte[] key = TTSecret.GetEncryptKey();
            byte[] iv = TTSecret.GetEncryptIV();

            RC2CryptoServiceProvider rc2CSP = new RC2CryptoServiceProvider();


            rc2CSP.IV = iv;
            rc2CSP.Key = key;
            ICryptoTransform encryptor = rc2CSP.CreateEncryptor();

            MemoryStream msEncrypt = new MemoryStream();
            CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);

            csEncrypt.Write(data, 0, data.Length);
            // FlushFinalBlock pads and writes the last block; without it the memory stream would
            // hold incomplete ciphertext.
            csEncrypt.FlushFinalBlock();

            byte[] encrypted = msEncrypt.ToArray();

            // Base64 lets the binary ciphertext be stored as text, and DecryptRC2 decodes it back
            // before decrypting.
            return Convert.ToBase64String(encrypted);
        }
        catch (Exception e)
        {
            // Any failure, such as a null input or a key of an unsupported size, yields null
            // instead of an exception.
            return null;
        }
    }

    /// <summary>
    /// RC2解密
    /// </summary>
    /// <param name="Source"></param>
    /// <returns></returns>
    public static string DecryptRC2(string Source)
    {
        try
        {
            // Input that is not valid Base64 throws a FormatException here, which the catch below
            // turns into null.
            byte[] bytesSource = Convert.FromBase64String(Source);
            byte[] key = TTSecret.GetEncryptKey();
            byte[] iv = TTSecret.GetEncryptIV();

            RC2CryptoServiceProvider rc2CSP = new RC2CryptoServiceProvider();


            rc2CSP.IV = iv;
            rc2CSP.Key = key;

            MemoryStream msDecrypt = new MemoryStream(bytesSource, 0, bytesSource.Length);
            ICryptoTransform decryptor = rc2CSP.CreateDecryptor();
            CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);
            StreamReader sourceReader = new StreamReader(csDecrypt, UTF8Encoding.UTF8);
            // Reading through the CryptoStream decrypts, removes the padding and decodes the
            // plaintext as UTF-8.
            return sourceReader.ReadToEnd();
        }
        catch (Exception e)
        {
            // Bad Base64, a key or IV that fails the padding check, or any other error all give
            // null.
            return null;
        }

    }
}
