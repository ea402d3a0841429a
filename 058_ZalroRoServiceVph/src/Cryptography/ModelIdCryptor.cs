/*
 * Turns a model ID into a fixed 64-character lowercase hex name by hashing its UTF-8 bytes with
 * SHA-256, so one ID always gives the same name.
 */
using System.Security.Cryptography;
using System.Text;

namespace ZalroRo.Cryptography
{
	/// <summary>
	/// モデルIDからモデルデータのファイル名を作ります。
	/// </summary>
	public static class ModelIdCryptor
	{
		/// <summary>
		/// モデルIDを、元に戻せないファイル名(SHA-256の16進文字列)に変換する
		/// </summary>
		/// <param name="modelId">モデルID</param>
		/// <returns>モデルデータのファイル名</returns>
		public static string Encrypt(string modelId)
		{
			using (var sha = SHA256.Create())
			{
				var sb = new StringBuilder();
				foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(modelId)))
				{
					// "x2" writes each of the 32 hash bytes as two zero-padded lowercase digits;
					// byte 10 becomes "0a".
					sb.Append(b.ToString("x2"));
				}
				return sb.ToString();
			}
		}
	}
}
