using System;
using System.IO;

namespace RemoteSync
{
	using System.Windows.Forms;
	using Project4Helpers;  // FileEncoder class is the inner helper class for the Functionality for Remote Sync
	/// <summary>
	/// FileProc is functional class which is instantiated in  both client and 
	/// Server to facilitate and Packageing in big chunks for Sneding and Receiving
	/// Files.On the Client, this class is instantiated to check for multiple conditions
	/// for file Access and Properties.
	/// </summary>
	///
	public class FileProc
	{
		BinaryReader br;  // Binary Reader 
		WriteBack wb; // this field is for class WriteBack
		public FileProc(){ wb = new WriteBack();}
		public string[] RequestFileNames(string path) //Get the File Names for the Corresponsing working files(Synchronised Documents)
		{
			return Directory.GetFiles(path);
		}
		/// <summary>
		/// Stages the Base64 contents in a local file, then copies that file into path/filename in
		/// 1024-byte blocks.
		/// </summary>
		public bool RequestOverWrite(string contents,string path, string filename) //After getting the contents and 
		{
			string tempPath = WriteContents(contents);  // Write the file with the contents
			if(null == tempPath)
				return false;
			FileInfo fi = new FileInfo(tempPath);
			long totbytes = fi.Length;
			try
			{
				FileStream fs = new FileStream(tempPath,FileMode.Open);
				br = new BinaryReader(fs);
				OverWriteFile(br,path, filename, totbytes); // CALL for OverWriteFile function, This input path from the writePath 
				br.Close();                                  // function is having 
				// The target is closed here only after a full copy; when a block fails,
				// OverWriteFile closes it itself.
				wb.CloseBinaryFile();
			}
			catch
			{
				if(br != null)
					br.Close();  // the received file is released whatever failed
				MessageBox.Show("Could not open file!");
				return false;
			}
			return true;
		}
		public string WriteContents(string contents)
		{
			// Every call reuses this one name in the current directory, so each received file
			// replaces the one before it.
			string filename = "ReceivedFile.txt";
			string tempPath = "";
			FileEncoder fc = new FileEncoder();
			try
			{
				string path = Directory.GetCurrentDirectory();
				// A separator is added only when missing, so "C:\dir" gives
				// C:\dir/ReceivedFile.txt and "C:\dir\" gives C:\dir\ReceivedFile.txt.
				if(path[path.Length - 1] != '/' && path[path.Length-1] != '\\')
					path += '/';
				tempPath = path+filename;
				fc.WriteFile(tempPath, contents);
				return tempPath;
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message); // In case of Exceptions
				return null;
			}
		}
		public void OverWriteFile(BinaryReader br, string path, string filename, long size)
		{// OverWriteFile function is Responsible for writing the file as requested with 
			// the help of the Content contained in the File with the help of a
			// Binary Reader
			if(!wb.OpenBinaryFile(path, filename))  // OpenBinaryFile has shown why
				throw new IOException("Could not write " + filename);
			byte[] block = new byte[1024];
			// The count drops by 1024 on each pass, whatever ReadBytes returned; a 2500-byte file
			// takes three passes, and the last one writes 452 bytes.
			while (size > 0)
			{
				try
				{
					block = br.ReadBytes(1024);
					size -= 1024;
					wb.WriteToClient(block);
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.Message);
					wb.CloseBinaryFile();  // the copy stops, and RequestOverWrite reports it
					throw;
				}
}}}}
