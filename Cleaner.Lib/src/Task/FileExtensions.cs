/*
 * Tests whether a file is locked by trying an exclusive read-write open; only an IOException
 * counts as locked, and any other failure returns false.
 */
using System;
using System.IO;

namespace Cleaner.Lib.Task
{
	public static class FileExtensions
	{
		public static bool Locked(this FileInfo fileInfo)
		{
			FileStream stream = null;
			try
			{
				stream = fileInfo.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
			}
			catch (IOException)
			{
				return true;
			}
			catch (Exception)
			{
			}
			finally
			{
				if (stream != null)
					stream.Close();
			}
			return false;
		}
	}
}
