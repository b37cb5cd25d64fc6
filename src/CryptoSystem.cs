/*
 * Encrypts strings and bytes with AES, using either the key in the singleton's m_keyLocal field or
 * a key passed in. Strings are encoded as UTF-16 before encryption and come back as Base64, and
 * Decryption reverses Encryption, which is how Game round-trips the save. Text from
 * EncryptionWithKey decrypts here only when its key equals KeyLocal.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class CryptoSystem : Singleton<CryptoSystem> {

	public string m_keyLocal;
	public static string KeyLocal { get { return Instance.m_keyLocal; } }

	/// <summary>
	/// The key is the UTF-8 bytes of KeyLocal, which AES accepts only at 16, 24 or 32 bytes;
	/// setting Key makes the key's length, not the KeySize line above, decide the variant.
	/// </summary>
	private static Aes CreateAes() {
		Aes aes = new AesCryptoServiceProvider();
		aes.KeySize = 256;
		aes.Mode = CipherMode.ECB;
		aes.Key = Encoding.UTF8.GetBytes(KeyLocal);
		return aes;
	}
	
	private static Aes CreateAesWithKey(string p_key) {
		Aes aes = new AesCryptoServiceProvider();
		aes.KeySize = 256;
		aes.Mode = CipherMode.ECB;
		aes.Key = Encoding.UTF8.GetBytes(p_key);
		return aes;
	}

	public static string Encryption(string p_text) {
		byte[] bytesToBeEncrypted = Encoding.Unicode.GetBytes(p_text);
		return Convert.ToBase64String(EncryptionBytes (bytesToBeEncrypted));
	}

	public static byte[] EncryptionBytes(byte[] p_input) {
		Aes aes =  CreateAes();
		ICryptoTransform enc = aes.CreateEncryptor();
		return enc.TransformFinalBlock (p_input, 0, p_input.Length);
	}

	public static string EncryptionWithKey(string p_text, string p_key) {
		byte[] bytesToBeEncrypted = Encoding.Unicode.GetBytes(p_text);
		Aes aes =  CreateAesWithKey(p_key);
		ICryptoTransform enc = aes.CreateEncryptor();
		return Convert.ToBase64String (enc.TransformFinalBlock (bytesToBeEncrypted, 0, bytesToBeEncrypted.Length));
	}

	public static string Decryption(string cypherText) {
		byte[] bytesToBeDecrypted = Convert.FromBase64String (cypherText);
		return Encoding.Unicode.GetString(DecryptionBytes (bytesToBeDecrypted));
	}

	public static byte[] DecryptionBytes(byte[] p_input) {
		Aes aes =  CreateAes();
		ICryptoTransform dec = aes.CreateDecryptor();
		return dec.TransformFinalBlock (p_input, 0, p_input.Length);
	}

}
