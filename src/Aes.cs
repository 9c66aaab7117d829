using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES for downloaded files, keyed by the key the server lists with each file: AES-CBC, the key's
/// UTF-8 bytes as key (16, 24 or 32 bytes), its first 16 bytes as IV, zero padding (callers cut the
/// plain data to the listed size). With bUseAes off the data passes through unchanged.
/// </summary>
public static class Aes
{
	public static bool bUseAes = true;

	/// <summary>
	/// Null when the key does not fit or the data is not whole blocks.
	/// </summary>
	public static byte[] Decrypt(byte[] data, string key)
	{
		if (!bUseAes)
		{
			return data;
		}
		try
		{
			using (SymmetricAlgorithm aes = create(key))
			using (ICryptoTransform dec = aes.CreateDecryptor())
			{
				return dec.TransformFinalBlock(data, 0, data.Length);
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning("Aes.Decrypt : " + e.Message);
			return null;
		}
	}

	/// <summary>
	/// Reads the file and decrypts it; null when it can't be read or decrypted.
	/// </summary>
	public static byte[] Decrypt2(string filePath, string key)
	{
		byte[] data;
		try
		{
			data = File.ReadAllBytes(filePath);
		}
		catch (Exception e)
		{
			Debug.LogWarning("Aes.Decrypt2 : " + e.Message);
			return null;
		}
		return Decrypt(data, key);
	}

	/// <summary>
	/// Encrypts data and writes it to savePath, after what the file holds when append is set.
	/// </summary>
	public static void Encrypt2(byte[] data, string savePath, string key, bool append)
	{
		byte[] output = data;
		if (bUseAes)
		{
			using (SymmetricAlgorithm aes = create(key))
			using (ICryptoTransform enc = aes.CreateEncryptor())
			{
				output = enc.TransformFinalBlock(data, 0, data.Length);
			}
		}
		using (FileStream fs = new FileStream(savePath, append ? FileMode.Append : FileMode.Create, FileAccess.Write))
		{
			fs.Write(output, 0, output.Length);
		}
	}

	private static SymmetricAlgorithm create(string key)
	{
		byte[] key_bytes = Encoding.UTF8.GetBytes(key);
		SymmetricAlgorithm aes = System.Security.Cryptography.Aes.Create();
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.Zeros;
		aes.Key = key_bytes;
		byte[] iv = new byte[16];
		Array.Copy(key_bytes, iv, 16);
		aes.IV = iv;
		return aes;
	}
}
