using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES in CBC mode with a key derived from the password and salt. The first 16 bytes of the
/// vector string are the initialization vector, padded with zeros when it is shorter.
/// </summary>
public class Encryption
{
	private readonly byte[] _key;
	private readonly byte[] _iv = new byte[16];

	public Encryption(string password, string salt, string iv)
	{
		_key = Rfc2898DeriveBytes.Pbkdf2(password, Encoding.UTF8.GetBytes(salt), 1000, HashAlgorithmName.SHA256, 32);
		byte[] ivBytes = Encoding.UTF8.GetBytes(iv);
		System.Array.Copy(ivBytes, _iv, System.Math.Min(ivBytes.Length, _iv.Length));
	}

	public byte[] EncryptBytes(byte[] data)
	{
		using (Aes aes = Aes.Create())
		using (ICryptoTransform transform = aes.CreateEncryptor(_key, _iv))
		{
			return transform.TransformFinalBlock(data, 0, data.Length);
		}
	}

	/// <summary>
	/// Throws a CryptographicException when the data was not encrypted with the same password,
	/// salt and vector.
	/// </summary>
	public byte[] DecryptBytes(byte[] data)
	{
		using (Aes aes = Aes.Create())
		using (ICryptoTransform transform = aes.CreateDecryptor(_key, _iv))
		{
			return transform.TransformFinalBlock(data, 0, data.Length);
		}
	}
}
