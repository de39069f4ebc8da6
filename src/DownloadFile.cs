/*
 * Describes one file to download. From its relative path and checksum it works out the remote URL,
 * a temp file to write into and a final cache path, and it creates both local directories. The
 * downloader writes the temp file and calls MoveFile once the data is verified.
 */
using System.IO;

namespace Shell
{
	public class DownloadFile
	{
		public string shortFile;
		public string crc;
		public string actualShortFile;
		public string actualFullRemoteFile;
		public string destTempFile;
		public string destRawFile;
		public string error;
		public long curSize;
		public bool needMoveFile = true;
		public bool needAddCRC = true;

		public DownloadFile(string rootPath,string shortFile,string crc,bool needAddCRC,bool needMoveFile)
		{
			this.shortFile = shortFile;
			this.crc = crc;
			this.needAddCRC = needAddCRC;
			this.needMoveFile = needMoveFile;

			if(needAddCRC)
			{
				// Example: shortFile a/b.png with crc 1234 gives a/b_1234.png. A name with no dot,
				// or with a dot only at index 0, just gets _1234 appended.
				int idx = shortFile.LastIndexOf('.');
				if(idx > 0)
				{
					string left = shortFile.Substring(0,idx);
					string right = shortFile.Substring(idx);
					actualShortFile = string.Format("{0}_{1}{2}",left,crc,right);
				}
				else
				{
					actualShortFile = string.Format("{0}_{1}",shortFile,crc);
				}
			}
			else
			{
				actualShortFile = shortFile;
			}
			curSize = 0;
			error = string.Empty;
			// Only the remote name carries the CRC; both local paths use shortFile.
			actualFullRemoteFile = string.Format("{0}/{1}",rootPath,actualShortFile);
			destTempFile = string.Format("{0}/{1}",FileMgr.GetCacheTempPath(),shortFile);
			destRawFile = string.Format("{0}/{1}",FileMgr.GetCacheRawPath(),shortFile);
			
			string dir = Path.GetDirectoryName(destTempFile);
			Directory.CreateDirectory(dir);
			
			string dir2 = Path.GetDirectoryName(destRawFile);
			Directory.CreateDirectory(dir2);
		}

		/// <summary>
		/// Replaces any existing cache file with the temp file. When needMoveFile is false it does
		/// nothing, so the data stays at the temp path.
		/// </summary>
		public void MoveFile()
		{
			if(!needMoveFile)
			{
				return;
			}

			if(File.Exists(destRawFile))
			{
				File.Delete(destRawFile);
			}
			File.Move(destTempFile,destRawFile);
		}
	}
}
