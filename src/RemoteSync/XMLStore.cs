using System;
using System.Xml;
namespace RemoteSync /// All the Functionalities of the ActionList and profiles are implemented as part of XML Store
{

	using System.Collections;
	using System.Windows.Forms;
	
	
	public class XmlStore
	{
		private Hashtable profileTable;
		public XmlStore() 
			{
				profileTable = new Hashtable();
			}
		public void addtoStore(string key, string value) //Adding the entry to storage table
        {
	        // Indexer assignment replaces an existing entry, where Add would throw on a duplicate
	        // key.
	        profileTable[key] = value;
        }

		public void storeActionlist(string profileName, string localpath, string localpattern, string remotepath, string remotepattern, string locdirection, string remdirection)
		{ // Writing the action list file and storing its name in the hash table
			XmlTextWriter xmlstore = null;
			try
			{
				// The file is written to the current directory and named after the profile, so
				// profile "lab1" writes lab1.xml.
				string xmlFilename = profileName+".xml";  // XML File Name
				
				// With a null encoding the writer emits UTF-8 and leaves the encoding attribute
				// out of the declaration.
				xmlstore = new XmlTextWriter(xmlFilename, null);
				xmlstore.Formatting = Formatting.Indented;
				xmlstore.WriteStartDocument();
				xmlstore.WriteComment(" This document structure depicts the action list for a remote machine chosen for synchronization");
				xmlstore.WriteStartElement("ActionList");
				xmlstore.WriteStartElement("RemotemachineName");  // name of the remote machine
				xmlstore.WriteString(profileName);
				xmlstore.WriteEndElement();
				generateActionList(ref xmlstore, localpath,localpattern,remotepath,remotepattern,locdirection,remdirection); // action paramter passed
				xmlstore.WriteEndElement();
				xmlstore.WriteEndDocument();
				xmlstore.Flush();
				xmlstore.Close();
				// The table is updated only after the file is closed, so a failed write leaves no
				// entry for the profile.
				profileTable[profileName] = xmlFilename;
			}
			catch (XmlException xex)
			{
				MessageBox.Show(xex.Message);
			}
		}
		/// <summary>
		/// Writes one Action element and must be called between the start and end of the ActionList
		/// element.
		/// </summary>
		public void generateActionList(ref XmlTextWriter xmlstore, string localpath, string localpattern, string remotepath, string remotepattern, string locdirection, string remdirection)
		{ // Writing the Action list  in local Directory
			
			xmlstore.WriteStartElement("Action");
			
			xmlstore.WriteStartElement("LocalMachine");
			xmlstore.WriteAttributeString("Path", localpath);
			xmlstore.WriteAttributeString("filePattern",localpattern);
			xmlstore.WriteEndElement();

			xmlstore.WriteStartElement("RemoteMachine");
			xmlstore.WriteAttributeString("Path", remotepath);
			xmlstore.WriteAttributeString("filePattern",remotepattern);
			xmlstore.WriteEndElement();


			xmlstore.WriteStartElement("DirectionforLocMachine"); // Specify the direction for the machine where this list is created
			xmlstore.WriteString(locdirection);
			xmlstore.WriteEndElement();

			xmlstore.WriteStartElement("DirectionforRemMachine"); // Specify the direction for machine that will receive this data
			xmlstore.WriteString(remdirection);
			xmlstore.WriteEndElement();


			xmlstore.WriteEndElement();

		}
		public String displayActionList()
		{ // Simple function to get and diplay Action List Current content
			string temp = "";
			// Hashtable order is not defined, so profiles can be listed in any order.
			foreach(DictionaryEntry entry in profileTable)
			{
				temp = temp + "Profile : "+entry.Key.ToString()+"\n";
				temp = temp + " Filename is:"+entry.Value.ToString()+"\n";
			}
			return temp;
		}
		public Hashtable getActlistStore()
		{ // Simple function to get the profile table
			// Returns the live table, so a caller's changes alter this store.
			return profileTable;
		}
}}
