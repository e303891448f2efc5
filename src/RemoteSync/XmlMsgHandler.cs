/*
 * Builds and reads the XML messages peers exchange for tree-view browsing, file push and file
 * pull. Every builder writes a Message root with a Type child through an XmlTextWriter into a
 * MemoryStream, then flushes. storeString then reloads those bytes into the shared doc and copies
 * its InnerXml into xmlMsg, which the public builders return. Readers go through msgParser, which
 * also loads into doc and then walks the root's direct children by element name, so doc reflects
 * the latest build or parse on the instance. The top-level builders catch XmlException and show it
 * in a MessageBox, except formTVSelectReplyMsg, which catches any exception and returns null.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Xml;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace RemoteSync
{
    /// <summary>
    /// One instance carries state between calls in doc and xmlMsg, so a build followed by a parse
    /// on the same instance changes what getDoc and getProcdocument hand out.
    /// </summary>
    public class XmlMsgHandler
    {
        /// <summary>
        /// Shared DOM: storeString loads each built message into it and msgParser loads each
        /// received one, replacing the previous content; every reader method then walks
        /// doc.DocumentElement.
        /// </summary>
        private XmlDocument doc;

        public XmlMsgHandler()     //Constructor
        {
            doc = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities named in an incoming
            // message, so parsing depends only on the message text.
            doc.XmlResolver = null;
        }

        /// <summary>
        /// Holds the text of the last built message; only storeString writes into it, and the
        /// public builders return it. Builders that first set it to "" return that empty string
        /// when an XmlException is caught before storeString runs.
        /// </summary>
        private string xmlMsg = null;
        /// <summary>
        /// Returns the compact XML of a TreeViewRequest: a Message root holding RequesterIP,
        /// RequesterPort and Type with the text TreeViewRequest.
        /// </summary>
        public string genTVReqMessage(string locmachine, string locport)   //Form TreeView request Message
        {
            // Cleared first so a caught XmlException yields "" rather than the previous message's
            // text.
            xmlMsg = "";
            FormTVRequestmsg(locmachine, locport);
            return xmlMsg;
        }

       
        /// <summary>
        /// Writes the request document and leaves its text in xmlMsg and doc through storeString;
        /// it returns nothing itself and does not clear xmlMsg.
        /// </summary>
        public void FormTVRequestmsg(string locmachine, string locport)
        {
            XmlTextWriter xmlstore = null;

            // The writer's output stays in memory; storeString later rewinds and parses this same
            // stream.
            MemoryStream memStream = new MemoryStream();
            // Prepositions for xml writing.
            xmlstore = new XmlTextWriter(memStream, System.Text.Encoding.Default); //Declaring memory Stream for storing 

            try
            {
                // append the changes and have Xml text format.
                xmlstore.Formatting = Formatting.Indented;
                // The declaration written here names the writer's encoding, so storeString's Load
                // decodes the bytes with the encoding they were written in.
                xmlstore.WriteStartDocument();
                // The comment becomes a node of the document, and since InnerXml includes comment
                // nodes it also appears in xmlMsg.
                xmlstore.WriteComment("This document depicts the message structure for a TreeView Request message");

                // Message is the single root; genTVChildNodes must run between this and the
                // matching WriteEndElement so its elements become direct children, the only level
                // getReqIP, getReqPort and findmsgType search.
                xmlstore.WriteStartElement("Message");

                genTVChildNodes(ref xmlstore, locmachine, locport);

                xmlstore.WriteEndElement();    //Message
                xmlstore.WriteEndDocument();

                // Flush must come before storeString: until then the writer may still hold
                // buffered output, and Load would see a truncated document.
                xmlstore.Flush();
                // Parsed before Close because closing the writer also closes memStream, after
                // which storeString could not rewind it.
                storeString(memStream);
                xmlstore.Close();
            }
            catch (XmlException xmlexception)
            {
                // Only XmlException is caught here; the user sees the text and xmlMsg keeps
                // whatever it held, which genTVReqMessage has set to "".
                MessageBox.Show(xmlexception.Message);
            }
        }
        
       
       
        /// <summary>
        /// Rewinds the stream, parses it into doc and stores doc.InnerXml in xmlMsg. Because doc
        /// does not preserve whitespace, the indentation the writers add is dropped, so xmlMsg is
        /// compact text holding the declaration, the comment and the Message element. Needs a
        /// flushed, still-open stream holding a complete document.
        /// </summary>
        public void storeString(MemoryStream memStream)  // method to store the document in a string
        {
           
            // The writer left the position at the end; without this reset Load would find no
            // content and throw.
            memStream.Position = 0;
            doc.Load(memStream);
            xmlMsg = doc.InnerXml.ToString();

        }

        /// <summary>
        /// Writes RequesterIP, RequesterPort and Type in that order; WriteString escapes characters
        /// such as &lt; and &amp;, so any machine or port text keeps the document well-formed.
        /// </summary>
        public void genTVChildNodes(ref XmlTextWriter xmlstore, string locmachine, string locport)
        {
            xmlstore.WriteStartElement("RequesterIP");
            xmlstore.WriteString(locmachine);
            xmlstore.WriteEndElement();           //RequesterIP

            xmlstore.WriteStartElement("RequesterPort");
            xmlstore.WriteString(locport);
            xmlstore.WriteEndElement();           //RequesterPort


            // This text is what msgParser and findmsgType return to whoever parses the message.
            xmlstore.WriteStartElement("Type");
            xmlstore.WriteString("TreeViewRequest");
            xmlstore.WriteEndElement();

        }



        /// <summary>
        /// Loads msg into the shared doc and returns the text of its first direct Type child, or
        /// null if there is none. Malformed XML makes Load throw, and nothing here catches it;
        /// every reader method below starts with this call.
        /// </summary>
        public string msgParser(string msg)       //Parsing Message
        {
            UTF8Encoding utf8Enc = new UTF8Encoding();       // convert the message string to bytes
            byte[] buffer;
            buffer = utf8Enc.GetBytes(msg);
            // A fresh stream per call, so parsing never touches the streams the builders write
            // into.
            MemoryStream memStream = new MemoryStream();
            memStream.Write(buffer, 0, buffer.Length);
            memStream.Flush();
            memStream.Position = 0;
            // Read back as the UTF-8 written here, whatever encoding the declaration names.
            doc.Load(new StreamReader(memStream, utf8Enc));
            // findmsgType reads the doc just loaded, so this call must follow Load.
            string msgType = findmsgType();     //checking its Type
            return msgType;
        }



        /// <summary>
        /// Parses msg, replacing doc, and returns the text of the first direct RequesterIP child of
        /// Message, or null if absent; a RequesterIP nested deeper is not found.
        /// </summary>
        public string getReqIP(string msg)       //Finding Member IP
        {
            msgParser(msg);
            XmlNode rootNode = doc.DocumentElement;
            XmlNodeList rootNodelist = rootNode.ChildNodes;
            // Only direct children are checked and the loop returns at the first match, so of
            // duplicate RequesterIP elements the first wins.
            foreach (XmlNode node in rootNodelist)
            {
                if (node.Name.ToString() == "RequesterIP")
                    return node.InnerText.ToString();
            }
            return null;
        }

        /// <summary>
        /// Same walk as getReqIP for RequesterPort; the port comes back as text, with no check that
        /// it is numeric.
        /// </summary>
        public string getReqPort(string msg)     //Finding Member Port
        {
            msgParser(msg);
            XmlNode rootNode = doc.DocumentElement;
            XmlNodeList rootNodelist = rootNode.ChildNodes;
            foreach (XmlNode node in rootNodelist)
            {
                if (node.Name.ToString() == "RequesterPort")
                    return node.InnerText.ToString();
            }
            return null;
        }

        /// <summary>
        /// Returns the live shared document, not a copy, so its contents change with the next build
        /// or parse on this instance.
        /// </summary>
        public XmlDocument getDoc()
        {
            return doc;
        }
      
        /// <summary>
        /// Reads the doc already loaded without parsing anything, so it needs a prior msgParser or
        /// storeString; on a document with no root element, such as a new instance's,
        /// DocumentElement is null and the next line throws NullReferenceException.
        /// </summary>
        public string findmsgType()
        {
            XmlNode rootNode = doc.DocumentElement;
            XmlNodeList rootNodelist = rootNode.ChildNodes;
            foreach (XmlNode node in rootNodelist)
            {
                if (node.Name.ToString() == "Type")
                    return node.InnerText.ToString();
            }
            return null;
        }

      
        /// <summary>
        /// Builds a TreeViewReply from the two tables and returns xmlMsg as storeString last set
        /// it.
        /// </summary>
        public string formTreeViewReply(Hashtable TVtab, Hashtable Subtab)  //Forming Replymessage
        {
            aide_TVReply(TVtab, Subtab);
            return xmlMsg;

        }



        /// <summary>
        /// Same write, flush, storeString, close order as FormTVRequestmsg, with TVReplymsgNodes
        /// filling the Message root. Only XmlException is caught; a cast or Substring failure in
        /// the table methods passes to the caller.
        /// </summary>
        public void aide_TVReply(Hashtable TVtab, Hashtable Subtab)    //Generating Reply Message
        {
            XmlTextWriter xmlstore = null;

            MemoryStream memStream = new MemoryStream();
            // Prepositions for xml writing.
            xmlstore = new XmlTextWriter(memStream, System.Text.Encoding.Default);

            //To add the message into the xmlDocument
            try
            {
                // append the changes and have Xml text format.
                xmlstore.Formatting = Formatting.Indented;
                xmlstore.WriteStartDocument();
                xmlstore.WriteComment("This document depicts the message structure for a TreeView Reply message");

                xmlstore.WriteStartElement("Message");

                TVReplymsgNodes(ref xmlstore, TVtab, Subtab);

                xmlstore.WriteEndElement();    //Message
                xmlstore.WriteEndDocument();

                xmlstore.Flush();

                storeString(memStream);

                xmlstore.Close();
            }
            catch (XmlException xmlexception)
            {
                MessageBox.Show(xmlexception.Message);
            }

        }

       

        /// <summary>
        /// Writes Type with the text TreeViewReply, then TreeViewTable from TVtab and SubDirTVTable
        /// from Subtab.
        /// </summary>
        public void TVReplymsgNodes(ref XmlTextWriter xmlstore, Hashtable TVtab, Hashtable Subtab)    //generating child nodes for Re[ply msg
        {
            xmlstore.WriteStartElement("Type");
            xmlstore.WriteString("TreeViewReply");
            xmlstore.WriteEndElement();

            FormTVtabmsg(ref xmlstore, TVtab);
            FormSubtabmsg(ref xmlstore, Subtab);


        }



        /// <summary>
        /// Each TVtab entry becomes a Root element whose Name attribute is the key's text minus its
        /// first ten characters, holding one Drive element per item of the value list, each cut the
        /// same way. Entries come in Hashtable enumeration order, which is unspecified; an empty
        /// table gives an empty TreeViewTable element.
        /// </summary>
        public void FormTVtabmsg(ref XmlTextWriter xmlstore, Hashtable TVtab)    //Forming Tree View Tablr messages
        {
            String name;
            xmlstore.WriteStartElement("TreeViewTable");

            IDictionaryEnumerator myEnumerator = TVtab.GetEnumerator();
            while (myEnumerator.MoveNext())
            {

                xmlstore.WriteStartElement("Root");    //xmlnodename

                name = myEnumerator.Key.ToString();
                // Substring(10, Length - 10) keeps everything after the first ten characters: a
                // 14-character key keeps its last 4. A key shorter than ten characters makes the
                // length negative and throws ArgumentOutOfRangeException.
                xmlstore.WriteAttributeString("Name", name.Substring(10, name.Length - 10));

                // Each value must be an ArrayList; any other type throws InvalidCastException
                // here.
                ArrayList DriveList = (ArrayList)myEnumerator.Value;
                IEnumerator myenumerator = DriveList.GetEnumerator();
                while (myenumerator.MoveNext())
                {
                    xmlstore.WriteStartElement("Drive");
                    String DriveNode = myenumerator.Current.ToString();
                    // Items are turned into text with ToString and cut by the same ten characters,
                    // so each must be at least ten characters long.
                    xmlstore.WriteString(DriveNode.Substring(10, DriveNode.Length - 10));
                    xmlstore.WriteEndElement();
                }
                xmlstore.WriteEndElement();//Root
            }

            xmlstore.WriteEndElement();//TVTABLE
        }


        /// <summary>
        /// Same shape as FormTVtabmsg for directories: each entry becomes a Directory with a cut
        /// Name attribute and one SubDirectory per list item, under the same ten-character rule.
        /// buildTVSreplyChildNodes reuses it, so both reply types share this SubDirTVTable layout.
        /// </summary>
        public void FormSubtabmsg(ref XmlTextWriter xmlstore, Hashtable Subtab)    //Forming Directories Table messages
        {
            String name;
            xmlstore.WriteStartElement("SubDirTVTable");

            IDictionaryEnumerator myEnumerator = Subtab.GetEnumerator();
            while (myEnumerator.MoveNext())
            {

                xmlstore.WriteStartElement("Directory");    //xmlnodename

                name = myEnumerator.Key.ToString();
                xmlstore.WriteAttributeString("Name", name.Substring(10, name.Length - 10));

                ArrayList SubDirList = (ArrayList)myEnumerator.Value;
                IEnumerator myenumerator = SubDirList.GetEnumerator();
                while (myenumerator.MoveNext())
                {
                    xmlstore.WriteStartElement("SubDirectory");
                    String SubDirNode = myenumerator.Current.ToString();
                    xmlstore.WriteString(SubDirNode.Substring(10, SubDirNode.Length - 10));
                    xmlstore.WriteEndElement();//SubDirectory
                }
                xmlstore.WriteEndElement();//Directory
            }

            xmlstore.WriteEndElement();//SubDirTVTable
        }




        /// <summary>
        /// Builds a LocalFilePushRequest carrying a remote directory and the local files' contents;
        /// returns "" if an XmlException is caught before storeString runs.
        /// </summary>
        public string formLocalFilePushReq(string remoteDirectory, Hashtable localFileContents, string localmachine, string localport)   //Form Local File Push Request Message
        {
            xmlMsg = "";
            XmlTextWriter xmlstore = null;
            MemoryStream memStream = new MemoryStream();
            xmlstore = new XmlTextWriter(memStream, System.Text.Encoding.Default);
            try
            {
                // genXml does the whole write and the storeString call, so xmlMsg is set inside
                // this try.
                genXml(memStream, ref xmlstore, remoteDirectory, localFileContents, localmachine, localport);
            }
            catch (XmlException xmlexception)
            {
                MessageBox.Show(xmlexception.Message);
            }

            return xmlMsg;
        }

        /// <summary>
        /// Same write, flush, storeString, close order as the other builders; it has no catch of
        /// its own and relies on its caller's.
        /// </summary>
        public void genXml(MemoryStream memStream, ref XmlTextWriter xmlstore, string remoteDirectory, Hashtable localFileContents, string localmachine, string localport)
        {

            xmlstore.Formatting = Formatting.Indented;
            xmlstore.WriteStartDocument();
            xmlstore.WriteComment("This document depicts the message structure for a Local File Push Request message");

            xmlstore.WriteStartElement("Message");

            genLFPRChildNodes(ref xmlstore, remoteDirectory, localFileContents, localmachine, localport);

            xmlstore.WriteEndElement();    //Message
            xmlstore.WriteEndDocument();

            xmlstore.Flush();

            storeString(memStream);

            xmlstore.Close();


        }

        /// <summary>
        /// Writes the requester pair, Type with the text LocalFilePushRequest and RemoteDirectory,
        /// then the file list; the RequesterIP and RequesterPort children let getReqIP and
        /// getReqPort answer for this message too.
        /// </summary>
        public void genLFPRChildNodes(ref XmlTextWriter xmlstore, string remoteDirectory, Hashtable localFileContents, string localmachine, string localport)
        {
            xmlstore.WriteStartElement("RequesterIP");
            xmlstore.WriteString(localmachine);
            xmlstore.WriteEndElement();           //RequesterIP

            xmlstore.WriteStartElement("RequesterPort");
            xmlstore.WriteString(localport);
            xmlstore.WriteEndElement();           //RequesterPort

            xmlstore.WriteStartElement("Type");
            xmlstore.WriteString("LocalFilePushRequest");
            xmlstore.WriteEndElement();

            xmlstore.WriteStartElement("RemoteDirectory");
            xmlstore.WriteString(remoteDirectory);
            xmlstore.WriteEndElement();


            genLFPRfileInfo(ref xmlstore, localFileContents);

        }


        /// <summary>
        /// Each entry becomes a File element: the key is split at its last '#' into Name and Time
        /// attributes, and the value's ToString text is the content. Key "notes.txt#42" with value
        /// "hello" gives File with Name notes.txt, Time 42 and text hello. A null value throws
        /// NullReferenceException.
        /// </summary>
        public void genLFPRfileInfo(ref XmlTextWriter xmlstore, Hashtable localFileContents)
        {
            xmlstore.WriteStartElement("LocalMachineFiles");

            IDictionaryEnumerator myenumerator = localFileContents.GetEnumerator();
            while (myenumerator.MoveNext())
            {
                xmlstore.WriteStartElement("File");
                string Name = getfileName(myenumerator.Key.ToString());
                string Time = getfileTime(myenumerator.Key.ToString());
                xmlstore.WriteAttributeString("Name", Name);
                xmlstore.WriteAttributeString("Time", Time);
                xmlstore.WriteString(myenumerator.Value.ToString());
                xmlstore.WriteEndElement();
            }
            xmlstore.WriteEndElement();

        }

        /// <summary>
        /// The name is all before the last '#', so it may hold dots, '#' or neither: "a#b.txt#123"
        /// gives "a#b.txt". A key with no '#' is returned whole.
        /// </summary>
        public string getfileName(string key)      //filename
        {
            // Scanning from the end keeps any earlier '#' in the name; a key starting with '#',
            // such as "#5", gives an empty name.
            int last = key.LastIndexOf('#');
            return last < 0 ? key : key.Substring(0, last);
        }

        /// <summary>
        /// The time is all after the last '#', or "" if there is none. For example, "README#123"
        /// gives "123".
        /// </summary>
        public string getfileTime(string key)     //filetime
        {
            // A trailing '#', as in "a.txt#", gives an empty time.
            int last = key.LastIndexOf('#');
            return last < 0 ? "" : key.Substring(last + 1);
        }

        /// <summary>
        /// Parses msg into the shared doc and returns that same object.
        /// </summary>
        public XmlDocument getProcdocument(string msg)    //get procedure document
        {
            msgParser(msg);
            return doc;
        }



        /// <summary>
        /// Builds a LocalFilePushReply listing the files in timeClashfiles; unlike the other
        /// builders it returns null when an XmlException is caught.
        /// </summary>
        public string formFPRreplymsg(ArrayList timeClashfiles)  //Forming Local File reply msg
        {
            XmlTextWriter xmlstore = null;

            MemoryStream memStream = new MemoryStream();
            xmlstore = new XmlTextWriter(memStream, System.Text.Encoding.Default);
            try
            {
                // append the changes and have Xml text format.
                xmlstore.Formatting = Formatting.Indented;
                xmlstore.WriteStartDocument();
                xmlstore.WriteComment("This document depicts the message structure for a Local File Push Reply message");

                xmlstore.WriteStartElement("Message");

                genFPRreplymsgNodes(ref xmlstore, timeClashfiles);

                xmlstore.WriteEndElement();    //Message
                xmlstore.WriteEndDocument();

                xmlstore.Flush();
                storeString(memStream);

                xmlstore.Close();

                return xmlMsg;
            }
            catch (XmlException xmlexception)
            {
                MessageBox.Show(xmlexception.Message);
                return null;
            }
        }


        /// <summary>
        /// Writes Type, then VersionConflict, then Files; LFPReplyproc relies on VersionConflict
        /// coming before Files, since it stops as soon as it meets the "Null" marker.
        /// </summary>
        public void genFPRreplymsgNodes(ref XmlTextWriter xmlstore, ArrayList timeClashfiles)     //Forming Local File child messages
        {
            xmlstore.WriteStartElement("Type");
            xmlstore.WriteString("LocalFilePushReply");
            xmlstore.WriteEndElement();

            xmlstore.WriteStartElement("VersionConflict");
            // An empty list writes the literal text "Null", any other count "Yes"; the Files
            // element below is written either way, empty when there are no files.
            if (timeClashfiles.Count == 0)
                xmlstore.WriteString("Null");
            else
                xmlstore.WriteString("Yes");
            xmlstore.WriteEndElement();

            xmlstore.WriteStartElement("Files");
            genFilelist(ref xmlstore, timeClashfiles);
            xmlstore.WriteEndElement();

        }

        public void genFilelist(ref XmlTextWriter xmlstore, ArrayList timeClashfiles)    //generate file list
        {
            // foreach casts each item to string, so a non-string item throws InvalidCastException,
            // which formFPRreplymsg does not catch.
            foreach (string filelist in timeClashfiles)
            {
                xmlstore.WriteStartElement("FileName");
                xmlstore.WriteString(filelist);
                xmlstore.WriteEndElement();
            }
        }


        /// <summary>
        /// Parses a LocalFilePushReply and walks the root's children in document order. A
        /// VersionConflict of "Null" ends the scan with null; otherwise the first Files element
        /// yields the string built by genWarnMsg, which is "" if it has no FileName children. With
        /// neither element the result is null.
        /// </summary>
        public string LFPReplyproc(string msg)    //Processing Local File Reply Message 
        {
            string warnMsg = "";
            msgParser(msg);
            XmlNode rootNode = doc.DocumentElement;
            XmlNodeList rootNodelist = rootNode.ChildNodes;
            foreach (XmlNode node in rootNodelist)
            {
                if ((node.Name == "VersionConflict") && (node.InnerText == "Null"))
                    return null;
                if (node.Name == "Files")
                {
                    genWarnMsg(node, ref warnMsg);
                    return warnMsg;
                }
            }
            return null;
        }



        /// <summary>
        /// Appends each direct FileName child's text framed by a newline, a tab and two spaces, so
        /// files a and b give "\n\t  a\n\t  \n\t  b\n\t  ". Other children are skipped, and warnMsg
        /// is extended, not reset, so the caller's starting text stays in front.
        /// </summary>
        public void genWarnMsg(XmlNode node, ref string warnMsg)
        {
            XmlNodeList childNodelist = node.ChildNodes;

            foreach (XmlNode childnode in childNodelist)
            {
                if (childnode.Name == "FileName")
                    warnMsg = warnMsg + "\n\t  " + childnode.InnerText + "\n\t  ";
            }
        }


        /// <summary>
        /// Builds an AutoRemoteFilePullRequest naming a remote directory, a pattern and a local
        /// directory; returns "" if an XmlException is caught before storeString runs.
        /// </summary>
        public string formRemoteFilePullReq(string remoteDirectory, string remotePattern, string localDirectory, string localmachine, string localport)     // Form Remote File Pull Request Message
        {
            xmlMsg = "";
            XmlTextWriter xmlstore = null;
            MemoryStream memStream = new MemoryStream();
            xmlstore = new XmlTextWriter(memStream, System.Text.Encoding.Default);
            try
            {
                genChildren(memStream, ref xmlstore, remoteDirectory, remotePattern, localDirectory, localmachine, localport);
            }
            catch (XmlException xmlexception)
            {
                MessageBox.Show(xmlexception.Message);
            }

            return xmlMsg;

        }

        /// <summary>
        /// Write, flush, storeString, close, with no catch of its own.
        /// </summary>
        public void genChildren(MemoryStream memStream, ref XmlTextWriter xmlstore, string remoteDirectory, string remotePattern, string localDirectory, string localmachine, string localport)
        {
            xmlstore.Formatting = Formatting.Indented;
            xmlstore.WriteStartDocument();
            xmlstore.WriteComment("This document depicts the message structure for a Remote File Pull Request message");

            xmlstore.WriteStartElement("Message");

            genRemPullReqChildNodes(ref xmlstore, remoteDirectory, remotePattern, localDirectory, localmachine, localport);

            xmlstore.WriteEndElement();    //Message
            xmlstore.WriteEndDocument();

            xmlstore.Flush();

            storeString(memStream);

            xmlstore.Close();


        }


        /// <summary>
        /// These element names are the ones extractRemotePullInfo matches, so a renamed element
        /// must be renamed there as well.
        /// </summary>
        public void genRemPullReqChildNodes(ref XmlTextWriter xmlstore, string remoteDirectory, string remotePattern, string localDirectory, string localmachine, string localport)
        {
            xmlstore.WriteStartElement("RequesterIP");
            xmlstore.WriteString(localmachine);
            xmlstore.WriteEndElement();           //RequesterIP

            xmlstore.WriteStartElement("RequesterPort");
            xmlstore.WriteString(localport);
            xmlstore.WriteEndElement();           //RequesterPort

            xmlstore.WriteStartElement("Type");
            xmlstore.WriteString("AutoRemoteFilePullRequest");
            xmlstore.WriteEndElement();

            xmlstore.WriteStartElement("LocalDirectory");
            xmlstore.WriteString(localDirectory);
            xmlstore.WriteEndElement();

            xmlstore.WriteStartElement("RemoteDirectory");
            xmlstore.WriteString(remoteDirectory);
            xmlstore.WriteEndElement();

            xmlstore.WriteStartElement("RemotePattern");
            xmlstore.WriteString(remotePattern);
            xmlstore.WriteEndElement();
        }


        /// <summary>
        /// Parses msg and copies the text of each of the five named children into the matching ref
        /// argument; an argument whose element is absent keeps the value passed in. The loop has no
        /// break, so with duplicates the last one wins. msgParser runs outside the try, so
        /// malformed XML still throws, while the empty catch covers only the loop.
        /// </summary>
        public void extractRemotePullInfo(string msg, ref string remoteDirectory, ref string remotePattern, ref string localDirectory, ref string machine, ref string port)  //Extract Remote Pull Info
        {
            msgParser(msg);
            XmlNode rootNode = doc.DocumentElement;
            XmlNodeList rootNodelist = rootNode.ChildNodes;
            try
            {
                foreach (XmlNode node in rootNodelist)
                {
                    if (node.Name == "RequesterIP")
                        machine = node.InnerText;
                    if (node.Name == "RequesterPort")
                        port = node.InnerText;
                    if (node.Name == "LocalDirectory")
                        localDirectory = node.InnerText;
                    if (node.Name == "RemoteDirectory")
                        remoteDirectory = node.InnerText;
                    if (node.Name == "RemotePattern")
                        remotePattern = node.InnerText;
                }
            }
            catch { }
        }


        /// <summary>
        /// Builds a RemoteFilePullReply carrying a local directory and the file contents; returns
        /// "" if an XmlException is caught before storeString runs.
        /// </summary>
        public string genRemPullReplyMsg(Hashtable remFileContents, string localDirectory)    //generate remote pull reply message
        {
            xmlMsg = "";
            XmlTextWriter xmlstore = null;
            MemoryStream memStream = new MemoryStream();
            xmlstore = new XmlTextWriter(memStream, System.Text.Encoding.Default);

            //To add the message into the xmlDocument
            try
            {
                buildFileInfo(memStream, ref xmlstore, remFileContents, localDirectory);
            }
            catch (XmlException xmlexception)
            {
                MessageBox.Show(xmlexception.Message);
            }

            return xmlMsg;
        }

        public void buildFileInfo(MemoryStream memStream, ref XmlTextWriter xmlstore, Hashtable remFileContents, string localDirectory)
        {

            xmlstore.Formatting = Formatting.Indented;
            xmlstore.WriteStartDocument();
            xmlstore.WriteComment("This document depicts the message structure for a Remote File Pull Reply message");

            xmlstore.WriteStartElement("Message");

            buildFileList(ref xmlstore, remFileContents, localDirectory);

            xmlstore.WriteEndElement();    //Message
            xmlstore.WriteEndDocument();

            xmlstore.Flush();

            storeString(memStream);

            xmlstore.Close();
        }

        /// <summary>
        /// Writes Type with the text RemoteFilePullReply and LocalDirectory, then
        /// RemoteMachineFiles through buildFInfo.
        /// </summary>
        public void buildFileList(ref XmlTextWriter xmlstore, Hashtable remFileContents, string localDirectory)
        {


            xmlstore.WriteStartElement("Type");
            xmlstore.WriteString("RemoteFilePullReply");
            xmlstore.WriteEndElement();

            xmlstore.WriteStartElement("LocalDirectory");
            xmlstore.WriteString(localDirectory);
            xmlstore.WriteEndElement();

            buildFInfo(ref xmlstore, remFileContents);

        }

        /// <summary>
        /// Same name#time key split and value text as genLFPRfileInfo, but under
        /// RemoteMachineFiles. Its children are File elements with attributes, not the FileName
        /// elements genremList writes under the same parent name, so FileListgen collects nothing
        /// from this reply.
        /// </summary>
        public void buildFInfo(ref XmlTextWriter xmlstore, Hashtable remFileContents)
        {
            xmlstore.WriteStartElement("RemoteMachineFiles");

            IDictionaryEnumerator myenumerator = remFileContents.GetEnumerator();
            while (myenumerator.MoveNext())
            {
                xmlstore.WriteStartElement("File");
                string Name = getfileName(myenumerator.Key.ToString());
                string Time = getfileTime(myenumerator.Key.ToString());       //filetime value from the key
                xmlstore.WriteAttributeString("Name", Name);
                xmlstore.WriteAttributeString("Time", Time);
                xmlstore.WriteString(myenumerator.Value.ToString());
                xmlstore.WriteEndElement();
            }
            xmlstore.WriteEndElement();


        }

        /// <summary>
        /// Builds a TreeViewSelectRequest for a node, the integer i and Parent; i travels as its
        /// decimal text in NodeIndex, and TVselReqProc hands it back as a string.
        /// </summary>
        public string formTVSelectRequest(string remoteSelectedNode, string localmachine, string localport, int i, string Parent)   //form TV select request message
        {
            xmlMsg = "";
            XmlTextWriter xmlstore = null;

            MemoryStream memStream = new MemoryStream();
            // Prepositions for xml writing.
            xmlstore = new XmlTextWriter(memStream, System.Text.Encoding.Default);

            //To add the message into the xmlDocument
            try
            {
                genTVSelReqNodes(memStream, ref xmlstore, remoteSelectedNode, localmachine, localport, i, Parent);
            }
            catch (XmlException xmlexception)
            {
                MessageBox.Show(xmlexception.Message);
            }

            return xmlMsg;
        }

        public void genTVSelReqNodes(MemoryStream memStream, ref XmlTextWriter xmlstore, string remoteSelectedNode, string localmachine, string localport, int i, string Parent)
        {
            xmlstore.Formatting = Formatting.Indented;
            xmlstore.WriteStartDocument();
            xmlstore.WriteComment("This document depicts the message structure for a TreeView Select Request message");

            xmlstore.WriteStartElement("Message");

            buildTVSreqChildNodes(ref xmlstore, remoteSelectedNode, localmachine, localport, i, Parent);

            xmlstore.WriteEndElement();    //Message
            xmlstore.WriteEndDocument();

            xmlstore.Flush();

            storeString(memStream);

            xmlstore.Close();


        }

        /// <summary>
        /// Writes the requester pair, Type, then RemoteSelectedNode, NodeIndex and ParentNode, the
        /// three that TVselReqProc reads back.
        /// </summary>
        public void buildTVSreqChildNodes(ref XmlTextWriter xmlstore, string remoteSelectedNode, string localmachine, string localport, int i, string Parent)
        {
            xmlstore.WriteStartElement("RequesterIP");
            xmlstore.WriteString(localmachine);
            xmlstore.WriteEndElement();           //RequesterIP

            xmlstore.WriteStartElement("RequesterPort");
            xmlstore.WriteString(localport);
            xmlstore.WriteEndElement();           //RequesterPort

            xmlstore.WriteStartElement("Type");
            xmlstore.WriteString("TreeViewSelectRequest");
            xmlstore.WriteEndElement();

            xmlstore.WriteStartElement("RemoteSelectedNode");
            xmlstore.WriteString(remoteSelectedNode);
            xmlstore.WriteEndElement();

            xmlstore.WriteStartElement("NodeIndex");
            xmlstore.WriteString(i.ToString());
            xmlstore.WriteEndElement();

            xmlstore.WriteStartElement("ParentNode");
            xmlstore.WriteString(Parent);
            xmlstore.WriteEndElement();


        }

        /// <summary>
        /// Parses a select request, fills index and parent from NodeIndex and ParentNode, and
        /// returns RemoteSelectedNode's text, or "" if that element is absent. msgParser is inside
        /// the try here, so malformed XML gives null instead of an exception; missing elements
        /// leave index and parent as passed, and with duplicates the last one wins.
        /// </summary>
        public string TVselReqProc(string msg, ref string index, ref string parent)      //processing select request message
        {
            string remoteSelectedNode = "";
            try
            {
                msgParser(msg);
                XmlNode rootNode = doc.DocumentElement;
                XmlNodeList rootNodelist = rootNode.ChildNodes;
                foreach (XmlNode node in rootNodelist)
                {
                    if (node.Name == "RemoteSelectedNode")
                        remoteSelectedNode = node.InnerText;
                    if (node.Name == "NodeIndex")
                        index = node.InnerText;
                    if (node.Name == "ParentNode")
                        parent = node.InnerText;
                }
                return remoteSelectedNode;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a TreeViewSelectReply; any exception, not only XmlException, makes it return null
        /// without a message box, otherwise it returns xmlMsg.
        /// </summary>
        public string formTVSelectReplyMsg(string node, ArrayList fileList, Hashtable DirTab, string machine, string port, string index, string parent)    //form TV Select Reply Message
        {
            xmlMsg = "";
            XmlTextWriter xmlstore = null;

            MemoryStream memStream = new MemoryStream();
            // Prepositions for xml writing.
            xmlstore = new XmlTextWriter(memStream, System.Text.Encoding.Default);

            //To add the message into the xmlDocument
            try
            {
                genTVSelReply(memStream, ref xmlstore, node, fileList, DirTab, machine, port, index, parent);
            }
            catch
            {
                return null;
            }

            return xmlMsg;
        }

        public void genTVSelReply(MemoryStream memStream, ref XmlTextWriter xmlstore, string node, ArrayList fileList, Hashtable DirTab, string machine, string port, string index, string parent)
        {
            xmlstore.Formatting = Formatting.Indented;
            xmlstore.WriteStartDocument();
            xmlstore.WriteComment("This document depicts the message structure for a TreeView Select Reply message");

            xmlstore.WriteStartElement("Message");

            buildTVSreplyChildNodes(ref xmlstore, node, fileList, DirTab, machine, port, index, parent);

            xmlstore.WriteEndElement();    //Message
            xmlstore.WriteEndDocument();

            xmlstore.Flush();

            storeString(memStream);

            xmlstore.Close();


        }

        /// <summary>
        /// Writes the same RequesterIP, RequesterPort, RemoteSelectedNode, NodeIndex and ParentNode
        /// children as the request, with Type TreeViewSelectReply, then the file names through
        /// genremList and DirTab through FormSubtabmsg, whose keys and items must therefore be at
        /// least ten characters long.
        /// </summary>
        public void buildTVSreplyChildNodes(ref XmlTextWriter xmlstore, string node, ArrayList fileList, Hashtable DirTab, string machine, string port, string index, string parent)
        {
            xmlstore.WriteStartElement("RequesterIP");
            xmlstore.WriteString(machine);
            xmlstore.WriteEndElement();           //RequesterIP

            xmlstore.WriteStartElement("RequesterPort");
            xmlstore.WriteString(port);
            xmlstore.WriteEndElement();           //RequesterPort

            xmlstore.WriteStartElement("Type");
            xmlstore.WriteString("TreeViewSelectReply");
            xmlstore.WriteEndElement();

            xmlstore.WriteStartElement("RemoteSelectedNode");
            xmlstore.WriteString(node);
            xmlstore.WriteEndElement();

            xmlstore.WriteStartElement("NodeIndex");
            xmlstore.WriteString(index);
            xmlstore.WriteEndElement();

            xmlstore.WriteStartElement("ParentNode");
            xmlstore.WriteString(parent);
            xmlstore.WriteEndElement();


            genremList(ref xmlstore, fileList);
            FormSubtabmsg(ref xmlstore, DirTab);

        }

        /// <summary>
        /// Writes each list item unchanged as a FileName under RemoteMachineFiles, the layout
        /// FileListgen reads; items must be strings, since foreach casts each one.
        /// </summary>
        public void genremList(ref XmlTextWriter xmlstore, ArrayList fileList)
        {
            xmlstore.WriteStartElement("RemoteMachineFiles");
            foreach (string filelist in fileList)
            {
                xmlstore.WriteStartElement("FileName");
                xmlstore.WriteString(filelist);
                xmlstore.WriteEndElement();
            }
            xmlstore.WriteEndElement();
        }

        /// <summary>
        /// Builds a ManualRemoteFilePullRequest naming specific remote files; returns "" if an
        /// XmlException is caught before storeString runs.
        /// </summary>
        public string formManualRemoteFilePullReq(string remoteDirectory, ArrayList remfileList, string localDirectory, string localmachine, string localport)    //Form Remoter File Pull request
        {
            xmlMsg = "";
            XmlTextWriter xmlstore = null;
            MemoryStream memStream = new MemoryStream();
            xmlstore = new XmlTextWriter(memStream, System.Text.Encoding.Default);

            //To add the message into the xmlDocument
            try
            {
                genMFPRNodes(memStream, ref xmlstore, remoteDirectory, remfileList, localDirectory, localmachine, localport);
            }
            catch (XmlException xmlexception)
            {
                MessageBox.Show(xmlexception.Message);
            }

            return xmlMsg;
        }

        public void genMFPRNodes(MemoryStream memStream, ref XmlTextWriter xmlstore, string remoteDirectory, ArrayList remfileList, string localDirectory, string localmachine, string localport)
        {
            xmlstore.Formatting = Formatting.Indented;
            xmlstore.WriteStartDocument();
            xmlstore.WriteComment("This document depicts the message structure for a Manual Remote File Pull Request message");

            xmlstore.WriteStartElement("Message");

            genMPFRReqChildNodes(ref xmlstore, remoteDirectory, remfileList, localDirectory, localmachine, localport);

            xmlstore.WriteEndElement();    //Message
            xmlstore.WriteEndDocument();

            xmlstore.Flush();

            storeString(memStream);

            xmlstore.Close();
        }


        /// <summary>
        /// Unlike genRemPullReqChildNodes, it writes no RemotePattern and instead sends the chosen
        /// file names through genremList, which getRemotePullInfo reads back.
        /// </summary>
        public void genMPFRReqChildNodes(ref XmlTextWriter xmlstore, string remoteDirectory, ArrayList remfileList, string localDirectory, string localmachine, string localport)
        {
            xmlstore.WriteStartElement("RequesterIP");
            xmlstore.WriteString(localmachine);
            xmlstore.WriteEndElement();           //RequesterIP

            xmlstore.WriteStartElement("RequesterPort");
            xmlstore.WriteString(localport);
            xmlstore.WriteEndElement();           //RequesterPort

            xmlstore.WriteStartElement("Type");
            xmlstore.WriteString("ManualRemoteFilePullRequest");
            xmlstore.WriteEndElement();

            xmlstore.WriteStartElement("LocalDirectory");
            xmlstore.WriteString(localDirectory);
            xmlstore.WriteEndElement();

            xmlstore.WriteStartElement("RemoteDirectory");
            xmlstore.WriteString(remoteDirectory);
            xmlstore.WriteEndElement();

            genremList(ref xmlstore, remfileList);
        }


        /// <summary>
        /// Parses msg, fills localDirectory, machine and port from their elements, and returns the
        /// FileName texts under RemoteMachineFiles, an empty list when that element is missing.
        /// Parse errors from msgParser propagate; a failure inside the loop returns null and may
        /// leave the ref arguments partly set.
        /// </summary>
        public ArrayList getRemotePullInfo(string msg, ref string localDirectory, ref string machine, ref string port)  //get remote pull info
        {
            ArrayList fileList = new ArrayList();
            msgParser(msg);
            XmlNode rootNode = doc.DocumentElement;
            XmlNodeList rootNodelist = rootNode.ChildNodes;
            try
            {
                foreach (XmlNode node in rootNodelist)
                {
                    if (node.Name == "RequesterIP")
                        machine = node.InnerText;
                    if (node.Name == "RequesterPort")
                        port = node.InnerText;
                    if (node.Name == "LocalDirectory")
                        localDirectory = node.InnerText;
                    // Called for every child; FileListgen ignores all but RemoteMachineFiles, so
                    // several such elements add their names to one list in document order.
                    FileListgen(node, fileList);
                }
            }
            catch { return null; }
            return fileList;
        }

        /// <summary>
        /// Adds to the caller's list rather than returning one; only direct FileName children
        /// count, so File children such as buildFInfo writes are skipped.
        /// </summary>
        public void FileListgen(XmlNode node, ArrayList fileList)
        {
            if (node.Name == "RemoteMachineFiles")
            {
                XmlNodeList childNodelist = node.ChildNodes;

                foreach (XmlNode childnode in childNodelist)
                {
                    if (childnode.Name == "FileName")
                        fileList.Add(childnode.InnerText);
                }
            }
        }
    }
}
