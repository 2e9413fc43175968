/*
 * Builds a fresh AES instance on every call, with a key and IV derived from constants in this
 * class. Every call and every machine therefore get the same pair: whatever Encrypt writes
 * anywhere, Decrypt reads anywhere, and equal inputs give equal output.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Dornedex.Utility.Security
{
	/// <summary>
	/// Symmetric encryption of short settings (the proxy account) into Base64 text; Decrypt undoes
	/// Encrypt. Empty or missing values stay empty.
	/// </summary>
	public sealed class Encryption
	{
		private static readonly byte[] salt = Encoding.ASCII.GetBytes("Dornedex.DataScanner");
		private const string passPhrase = "Dornedex Utility Security";

		private Encryption()
		{
		}

		public static string Encrypt(string plainText)
		{
			if(string.IsNullOrEmpty(plainText))
				return string.Empty;

			using(SymmetricAlgorithm algorithm = create())
			using(ICryptoTransform encryptor = algorithm.CreateEncryptor())
			{
				byte[] plain = Encoding.UTF8.GetBytes(plainText);
				// Aes.Create defaults to CBC mode with PKCS7 padding, so 5 UTF-8 bytes become 16
				// cipher bytes and 24 Base64 characters.
				return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
			}
		}

		public static string Decrypt(string cipherText)
		{
			if(string.IsNullOrEmpty(cipherText))
				return string.Empty;

			using(SymmetricAlgorithm algorithm = create())
			using(ICryptoTransform decryptor = algorithm.CreateDecryptor())
			{
				// Text that isn't valid Base64 throws FormatException here, and nothing catches
				// it.
				byte[] cipher = Convert.FromBase64String(cipherText);
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
			}
		}

		private static SymmetricAlgorithm create()
		{
			// Key and IV come from one derived byte stream, the first 32 bytes and then the next
			// 16. Changing that order, either count or the iteration count makes earlier
			// ciphertext undecryptable.
			Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(passPhrase, salt, 1000);
			SymmetricAlgorithm algorithm = Aes.Create();
			algorithm.Key = key.GetBytes(32);
			algorithm.IV = key.GetBytes(16);
			return algorithm;
		}
	}
}
