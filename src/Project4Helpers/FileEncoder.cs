/*
 * Converts whole files to and from Base64 text. ReadFile opens the file for shared reading and
 * returns all its bytes as one Base64 string, or "" when opening fails, while WriteFile creates or
 * truncates the target and writes the decoded bytes. Both work through the fs field that the Open
 * methods set.
 */
using System;
using System.IO;
namespace Project4Helpers
{
	internal class FileEncoder
	{
		FileStream fs = null;
		public bool OpenForRead(string fileName)
		{
			try
			{
				fs = File.Open(fileName,FileMode.Open,
					FileAccess.Read,FileShare.Read);
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}
		public string ReadFile(string fileName)
		{
			if(OpenForRead(fileName)) {
				Byte[] buffer = new Byte[fs.Length];
				int inbytes = fs.Read(buffer,0,(int)fs.Length);
				// Each 3 bytes become 4 characters, so a 3-byte file yields a 4-character string.
				string outBytes = Convert.ToBase64String(buffer,0,(int)fs.Length);
				fs.Close();
				return outBytes;
			}
			return "";
		}
		public bool OpenForWrite(string fileName)
		{
			try
			{
				fs = File.Open(fileName,FileMode.Create,
					FileAccess.Write);
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}
		public bool WriteFile(string fileName, string EncodedBinary)
		{
			bool writeSucceeded;
			if(OpenForWrite(fileName) && null != EncodedBinary) {
				Byte[] buffer = Convert.FromBase64String(EncodedBinary);
				fs.Write(buffer,0,buffer.Length);
				writeSucceeded = true;
			}
			else
				writeSucceeded = false;
			fs.Close();
			return writeSucceeded;
		}
	}
}
