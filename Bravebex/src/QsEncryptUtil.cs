/*
 * Hashes a string's UTF-8 bytes with MD5, SHA-1, SHA-256 or SHA-512 and returns the digest as
 * lowercase hex. All four static methods share the same encode and format helpers.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class QsEncryptUtil {
	public QsEncryptUtil() {
	}

	/// <summary>
	/// MD5
	/// </summary>
	public static string MD5Encrypt(string strIN) {
		byte[] tmpByte;

		MD5 md5 = new MD5CryptoServiceProvider();
		tmpByte = md5.ComputeHash(GetKeyByteArray(strIN));
		// Clear releases the hash object's resources once the digest is taken; the other three
		// methods do the same.
		md5.Clear();

		return GetStringValue(tmpByte);
	}

	/// <summary>
	/// SHA1
	/// </summary>
	public static string SHA1Encrypt(string strIN) {
		byte[] tmpByte;

		SHA1 sha = new SHA1CryptoServiceProvider();
		tmpByte = sha.ComputeHash(GetKeyByteArray(strIN));
		sha.Clear();

		return GetStringValue(tmpByte);
	}


	/// <summary>
	/// SHA256 函数
	/// </summary>
	/// <param name="strIN">原始字符串</param>
	/// <returns>SHA256结果</returns>
	public static string SHA256Encrypt(string strIN) {
		byte[] tmpByte;

		SHA256 sha = new SHA256Managed();
		tmpByte = sha.ComputeHash(GetKeyByteArray(strIN));
		sha.Clear();

		return GetStringValue(tmpByte);
	}

	/// <summary>
	/// SHA512 函数
	/// </summary>
	/// <param name="strIN">原始字符串</param>
	/// <returns>SHA512结果</returns>
	public static string SHA512Encrypt(string strIN) {
		byte[] tmpByte;

		SHA512 sha = new SHA512Managed();
		tmpByte = sha.ComputeHash(GetKeyByteArray(strIN));
		sha.Clear();

		return GetStringValue(tmpByte);		
	}

	/// <summary>
	/// 获取密钥字节数组
	/// </summary>
	private static byte[] GetKeyByteArray(string strKey) {
		// A null string makes Encoding.GetBytes throw ArgumentNullException, so every hash method
		// rejects null.
		return Encoding.UTF8.GetBytes(strKey);
	}

	/// <summary>
	/// Byte数组到字符串的变换函数
	/// </summary>
	private static string GetStringValue(Byte[] Byte) {
		string tmpString = string.Empty;
		for (int i = 0; i < Byte.Length; i++) {
			// Each byte becomes two lowercase hex digits, e.g. 0x0A gives "0a", so a 16-byte MD5
			// digest yields 32 characters and SHA-512 yields 128.
			tmpString = tmpString + Byte[i].ToString("x2");
		}
		return tmpString;
	}
}
