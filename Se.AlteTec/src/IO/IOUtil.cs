using System.IO;
using System.Text;

namespace Se.AlteTec.IO
{
	/// <summary>
	/// File and folder helpers.
	/// </summary>
	public class IOUtil
	{
		private IOUtil()
		{
		}

		/// <summary>
		/// The encoding that the file's byte order mark names; a file without one is read with the
		/// system default.
		/// </summary>
		public static Encoding GetTextFileEncoding(string path)
		{
			byte[] bom = new byte[3];
			int read;
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				read = fs.Read(bom, 0, bom.Length);
			}
			if (read >= 3 && bom[0] == 0xEF && bom[1] == 0xBB && bom[2] == 0xBF)
				return Encoding.UTF8;
			if (read >= 2 && bom[0] == 0xFF && bom[1] == 0xFE)
				return Encoding.Unicode;
			if (read >= 2 && bom[0] == 0xFE && bom[1] == 0xFF)
				return Encoding.BigEndianUnicode;
			return Encoding.Default;
		}

		/// <summary>
		/// A file in the folder with a random name of the given length that does not exist yet.
		/// </summary>
		public static FileInfo GetNewUniqueFileInfo(string folder, int nameLength, string extension)
		{
			FileInfo file;
			do
			{
				file = new FileInfo(Path.Combine(folder, StringUtil.GenerateRandomLetterAndDigitString(nameLength) + extension));
			} while (file.Exists);
			return file;
		}

		/// <summary>
		/// Copies the files of source into target, creating target when it is missing.
		/// </summary>
		public static void CopyDirectory(string source, string target, bool overwrite, bool recursive)
		{
			DirectoryInfo sourceDir = new DirectoryInfo(source);
			Directory.CreateDirectory(target);
			foreach (FileInfo file in sourceDir.GetFiles())
			{
				string targetFile = Path.Combine(target, file.Name);
				if (overwrite || !File.Exists(targetFile))
					file.CopyTo(targetFile, true);
			}
			if (recursive)
			{
				foreach (DirectoryInfo dir in sourceDir.GetDirectories())
					CopyDirectory(dir.FullName, Path.Combine(target, dir.Name), overwrite, true);
			}
		}
	}
}
