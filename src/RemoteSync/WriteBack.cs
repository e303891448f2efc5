using System;
using System.IO;
using System.Threading;
namespace RemoteSync
{
	using System.Windows.Forms;
	/// <summary>
	/// WriteBack class is instantiated on the client to write the Data Sent from Server
	/// in the form of stream of any file
	/// </summary>
	public class WriteBack
	{
		private BinaryWriter bw; // This object of BinaryWriter is responsible for binary data creation ans writing to stream
		/// <summary>
        /// It opens the file to where data will be transferred to in the form of writable Stream
		/// </summary>
		/// <param name="path">local path on the machine to which file will be written</param>
		/// <param name="name">file name with extension</param>
		/// <returns></returns>
		public bool OpenBinaryFile(string path, string name)
		{
			//Ensure that path ends with back slash
			if(path[path.Length - 1] != '/' && path[path.Length-1] != '\\') 	path += '/';  // checker for path to make sure that
																					// its properly used
			string baseDir = Path.GetFullPath(path);
			string name1 = path + name;
			name = Path.GetFullPath(name1);   // The path and filename is fetched from parameters 
			// Both sides are full paths, so the prefix test compares like with like and rejects a
			// name whose ..\ segments lead outside path.
			if(!name.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
			{
				MessageBox.Show("File name lies outside the target folder: " + name);
				return false;
			}
			try{
				// FileMode.Create truncates any existing file of the same name.
				FileStream fs = new FileStream(name,FileMode.Create); // instantiation of the file stream
				bw = new BinaryWriter(fs);  // Converted to binary Writer Object using FileStream
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
				return false;
			}
			return true;
		}
        /// <summary>
        /// WritetoClient is the function which actually takes the binary data which is being read from the other side and 
        /// writes it to the Client machine
        /// </summary>
        /// <param name="block"></param>
		public void WriteToClient(byte[] block)
		{
			// The whole array is written, so the caller must pass only the bytes it actually read.
			bw.Write(block);  // functionality of the BinaryWriter object
		}
        /// <summary>
        /// Close Writer function helps to end the stream and see the output of the file written
        /// </summary>
		public void CloseBinaryFile()
		{
			// Needs a successful OpenBinaryFile first, since bw is null until then; closing the
			// writer also closes its FileStream.
			bw.Close();  // Closing the binaryWriter in order to end the stream encoding for Binary data..
		}

		public Thread GetThread()
		{
			// Returns the caller's thread, not a thread owned by this object.
			return Thread.CurrentThread;
		}

}}
