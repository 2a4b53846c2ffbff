using System.IO;
using System.IO.Compression;

namespace QuateVia.compression
{
	/// <summary>
	/// GZip compression of byte arrays, used for the game state blobs sent to the server.
	/// </summary>
	public static class GZipTool
	{
		public static byte[] CompressGZip(byte[] data)
		{
			using (MemoryStream output = new MemoryStream())
			{
				using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
				{
					gzip.Write(data, 0, data.Length);
				}
				return output.ToArray();
			}
		}

		public static byte[] UncompressBytesGZip(byte[] data)
		{
			using (GZipStream gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
			using (MemoryStream output = new MemoryStream())
			{
				gzip.CopyTo(output);
				return output.ToArray();
			}
		}
	}
}
