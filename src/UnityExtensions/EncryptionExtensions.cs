/*
 * Encrypt writes the IV, the ciphertext and the tag into one buffer and base64-encodes it, and
 * Decrypt splits that buffer apart again. Decrypt checks the length and the tag before it decrypts
 * anything. Both methods use two keys, each hashed once from a fixed label when the class is first
 * used.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityExtensions
{
	/// <summary>
	/// Text encryption for local files: AES-CBC with a random IV and an HMAC-SHA256 tag, written as
	/// base64. Decrypt returns string.Empty for any text this class did not produce.
	/// </summary>
	public static class EncryptionExtensions
	{
		private const int IvSize = 16;
		private const int TagSize = 32;
		private static readonly byte[] s_aesKey = DeriveKey("ObriTro.local.aes");
		private static readonly byte[] s_macKey = DeriveKey("ObriTro.local.mac");

		public static string Encrypt(this string text)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = s_aesKey;
				aes.GenerateIV();
				byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
				// The layout is [16-byte IV][ciphertext][32-byte tag]. EncryptCbc pads with PKCS7
				// by default, so 5 bytes of text become one 16-byte block, giving 64 bytes in all,
				// or 88 base64 characters.
				byte[] result = new byte[IvSize + cipher.Length + TagSize];
				Buffer.BlockCopy(aes.IV, 0, result, 0, IvSize);
				Buffer.BlockCopy(cipher, 0, result, IvSize, cipher.Length);
				// The tag covers both the IV and the ciphertext, so a change to either one fails
				// the check in Decrypt.
				byte[] tag = HMACSHA256.HashData(s_macKey, new ReadOnlySpan<byte>(result, 0, IvSize + cipher.Length));
				Buffer.BlockCopy(tag, 0, result, IvSize + cipher.Length, TagSize);
				return Convert.ToBase64String(result);
			}
		}

		public static string Decrypt(this string text)
		{
			try
			{
				byte[] data = Convert.FromBase64String(text.Trim());
				int cipherLength = data.Length - IvSize - TagSize;
				// The ciphertext must be a non-empty whole number of 16-byte AES blocks. For
				// example, 64 decoded bytes leave 16 and pass, while 60 leave 12 and are rejected.
				if (cipherLength <= 0 || cipherLength % IvSize != 0)
				{
					return string.Empty;
				}
				byte[] tag = HMACSHA256.HashData(s_macKey, new ReadOnlySpan<byte>(data, 0, IvSize + cipherLength));
				if (!CryptographicOperations.FixedTimeEquals(tag, new ReadOnlySpan<byte>(data, IvSize + cipherLength, TagSize)))
				{
					return string.Empty;
				}
				using (Aes aes = Aes.Create())
				{
					aes.Key = s_aesKey;
					byte[] iv = new byte[IvSize];
					Buffer.BlockCopy(data, 0, iv, 0, IvSize);
					return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(data, IvSize, cipherLength), iv));
				}
			}
			catch (Exception)
			{
				// Bad base64, null text (Trim throws) and padding failures all end up here.
				return string.Empty;
			}
		}

		/// <summary>
		/// Unlike Decrypt, this does not trim and lets exceptions through.
		/// </summary>
		public static byte[] DecodeBase64String(this string text)
		{
			return Convert.FromBase64String(text);
		}

		/// <summary>
		/// The 32-byte SHA-256 digest gives AES a 256-bit key.
		/// </summary>
		private static byte[] DeriveKey(string label)
		{
			return SHA256.HashData(Encoding.UTF8.GetBytes(label));
		}
	}
}
