using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

// The game's save store. Each value is kept in PlayerPrefs encrypted (AES) with the key given to Initialize,
// under a name hashed with that key: the saved file shows no plain value, and another key finds none of them.
[Serializable]
public class EncryptedPlayerPrefs
{
	private static byte[] secret;

	public static void Initialize(string key)
	{
		secret = SHA256.HashData(Encoding.UTF8.GetBytes(key));
	}

	private static string StoredName(string name)
	{
		return Convert.ToBase64String(HMACSHA256.HashData(secret, Encoding.UTF8.GetBytes(name)));
	}

	public static bool HasKey(string name)
	{
		return PlayerPrefs.HasKey(StoredName(name));
	}

	public static string GetString(string name)
	{
		string stored = PlayerPrefs.GetString(StoredName(name));
		if (stored.Length == 0) {
			return string.Empty;
		}
		byte[] data = Convert.FromBase64String(stored);
		using (Aes aes = Aes.Create()) {
			aes.Key = secret;
			return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
		}
	}

	public static void SetString(string name, string value)
	{
		byte[] iv = RandomNumberGenerator.GetBytes(16);
		using (Aes aes = Aes.Create()) {
			aes.Key = secret;
			byte[] data = iv.Concat(aes.EncryptCbc(Encoding.UTF8.GetBytes(value), iv)).ToArray();
			PlayerPrefs.SetString(StoredName(name), Convert.ToBase64String(data));
		}
	}

	public static int GetInt(string name)
	{
		string value = GetString(name);
		return value.Length == 0 ? 0 : int.Parse(value);
	}

	public static void SetInt(string name, int value)
	{
		SetString(name, value.ToString());
	}
}
