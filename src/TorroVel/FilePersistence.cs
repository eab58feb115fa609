using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace TorroVel
{
	/// <summary>
	/// Keeps each value in its own file under a folder, as JSON encrypted with AES (the key is
	/// SHA-256 of the given key bytes, each file starts with its IV). A missing or unreadable file
	/// gives the default.
	/// </summary>
	public class FilePersistence : IPersistence
	{
		private readonly string folder;
		private readonly byte[] key;

		public FilePersistence(string folder, byte[] key)
		{
			this.folder = folder;
			this.key = SHA256.HashData(key);
		}

		public T Get<T>(string key, T defaultValue = default(T))
		{
			string path = Path.Combine(folder, key);
			if (!File.Exists(path))
			{
				return defaultValue;
			}
			try
			{
				byte[] data = File.ReadAllBytes(path);
				using (Aes aes = Aes.Create())
				{
					aes.Key = this.key;
					byte[] iv = new byte[aes.BlockSize / 8];
					Array.Copy(data, iv, iv.Length);
					byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(data, iv.Length, data.Length - iv.Length), iv);
					return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(plain));
				}
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogWarning("FilePersistence: cannot read " + path + ": " + e.Message);
				return defaultValue;
			}
		}

		public bool Put(string key, object value)
		{
			string path = Path.Combine(folder, key);
			try
			{
				byte[] plain = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
				using (Aes aes = Aes.Create())
				{
					aes.Key = this.key;
					aes.GenerateIV();
					byte[] cipher = aes.EncryptCbc(plain, aes.IV);
					byte[] data = new byte[aes.IV.Length + cipher.Length];
					aes.IV.CopyTo(data, 0);
					cipher.CopyTo(data, aes.IV.Length);
					Directory.CreateDirectory(folder);
					File.WriteAllBytes(path, data);
				}
				return true;
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogWarning("FilePersistence: cannot write " + path + ": " + e.Message);
				return false;
			}
		}
	}
}
