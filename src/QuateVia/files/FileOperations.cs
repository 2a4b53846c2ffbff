using System.IO;

namespace QuateVia.files
{
	/// <summary>
	/// Whole-file reads and writes. The writes create the file's directory when it is missing.
	/// </summary>
	public static class FileOperations
	{
		public static string[] ReadTextLines(FileInfo file)
		{
			return File.ReadAllLines(file.FullName);
		}

		public static byte[] ReadBinaryFileBytesAuto(FileInfo file)
		{
			return File.ReadAllBytes(file.FullName);
		}

		public static void WriteBinaryFileAuto(byte[] data, FileInfo file)
		{
			if (!file.Directory.Exists)
			{
				file.Directory.Create();
			}
			File.WriteAllBytes(file.FullName, data);
		}
	}
}
