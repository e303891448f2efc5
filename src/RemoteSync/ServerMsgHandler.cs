/*
 * Module Operations:
 * ==================
 * This contains the functionalities of process request's and reply's
 * that are received from the client through remoting.
 * This module accepts Messages that are transmited from the
 * client through the wire(messages are transfered through XML documents).
 *  The other processing is also handled such as:
 *   a) Populating the Treeview 
 *   b) Extracting the local files  
 *   c) Copying the Remote Files to the Local machine done automatically
 *   d) Manual Copy of the Files from the Remote to the Local
 *   e) Gives measure of time taken for "Copying remote files to local machine"
 *   f) Displaying Synchronisation status when the files/folders are copied.
 * 
 * 
 * Public Interface:
 * =================
 *  AcceptMsg(string msg);
 *  TreeViewRequestProc(string msg);
 *  TreeViewReplyProc(string msg);
 *  LocalFilePushRequestProc(string msg);
 *  LocFilePushReplyProc(string msg);
 *  RemotePullReplyProc(string msg);
 * 
 * 
 * Maintanence:
 * ============
 * Required Files: 
 *   Server.cs 
 *   RemoteSycUI.cs 
 *   HRTimer.cs 
 *   FileEncoder.cs 
 *   XmlMsgHandler.cs
 *   IRemoteSync.cs 
 *   TreeViewProc.cs
 *   LanguageExtension.cs
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Collections;
using Project4Helpers;

namespace RemoteSync
{
    /// <summary>
    /// Receives remoting calls, which run off the UI thread, so every UI update is queued with
    /// form.BeginInvoke. BeginInvoke returns without waiting for the form.
    /// </summary>
    public class ServerMsgHandler : MarshalByRefObject
    {
        private XmlMsgHandler msgHandler;
        private Form1 form = null;
        delegate void MsgEvent(string msg,string machine,string port);
        private event MsgEvent MsgEv;//event - to send xml doc containg the message constructed
        delegate void ReplyTVProc(string msg);
        private event ReplyTVProc repDel;//Event to populate treeviews in UI
        delegate void SyncFileReplyDel(string msg);
        private event SyncFileReplyDel SyncFiledel;//event s when files are copied to local machine
        //executes when there is any conflict between the files that are being copied to local machine
        delegate void StatusDel(string msg);
        private event StatusDel updateStatdel;//Event that executed when status of request is updated in status bar
        delegate void progBarDel();
        private event progBarDel updateProg;//Event raised when request are processed and updated in Progress bar
        //Event raised when treeviews are populated
        delegate void TVSelDel(string msg);
        private event TVSelDel selectDel;
        delegate void ServTime(string msg);
        private event ServTime MeasureTime;
        /// <summary>
        /// machine and port name where the next reply is posted. Request handlers overwrite them,
        /// so they hold the values of the latest request that set them.
        /// </summary>
        private string machine;
        private string port;

        //ServerMsghandler Constructor
        public ServerMsgHandler()
        {

            //Gets the form link from Server 
            form = Server.GetServerForm();
            //Creates a xml message handler link
            msgHandler = new XmlMsgHandler();
            //Add events for the events that are created and fires
            MsgEv += new MsgEvent(form.PostMsg);
            repDel += new ReplyTVProc(form.genRemTreeView);
            SyncFiledel += new SyncFileReplyDel(form.PopWarningMsg);
            updateStatdel += new StatusDel(form.updateStatus);
            updateProg += new progBarDel(form.updateProgress);
            selectDel += new TVSelDel(form.genremoteFiles);
            MeasureTime += new ServTime(form.ServiceTime);

            // Empty until a request supplies them.
            machine = "";
            port = "";
        }

        /*----< main processing of messages >------------------------------*/
        public void AcceptMsg(string msg)
        {
            // Any failure in decoding, parsing or handling is shown in a message box and is not
            // passed back to the remote caller.
            try
            {
                //Decode recieved msg
                DecodeMsg(ref msg);
                //parse the string to find the msg type
                string mtype = msgHandler.msgParser(msg);
                //using the mtype execute the processing of msgs
                MessageProcessor(msg, mtype);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /*----<Splits the the msgs based on their types >------------------------------*/
        public void MessageProcessor(string msg, string type)
        {
            // Each type is tested on its own. The names are distinct, so at most one handler runs,
            // and ProcessMsg is still called for every message.
            if (type == "TreeViewRequest")
                TreeViewRequestProc(msg);
            if (type == "TreeViewReply")
                TreeViewReplyProc(msg);
            if (type == "LocalFilePushRequest")
                LocalFilePushRequestProc(msg);
            if (type == "LocalFilePushReply")
                LocFilePushReplyProc(msg);
            // call this function to handle rest of types of msgs
            ProcessMsg(msg, type);
        }


        /*----<Process the rest of the messages that are /remaining>------------------------------*/
        public void ProcessMsg(string msg, string type)
        {
            // A type that matches nothing here or in MessageProcessor runs no handler and is
            // dropped without notice.
            if (type == "AutoRemoteFilePullRequest")
                AutoRemFilePullReqProc(msg);
            if (type == "RemoteFilePullReply")
                RemotePullReplyProc(msg);
            if (type == "TreeViewSelectRequest")
                TreeViewSelectRequestProc(msg);
            if (type == "TreeViewSelectReply")
                TreeViewSelectReplyProc(msg);
            if (type == "ManualRemoteFilePullRequest")
                ManualRemFilePullReqProc(msg);

        }

        /*----< Decodes the message received >------------------------------*/
        public void DecodeMsg(ref string msg)
        {
            // A null message is left null. Text that is not valid Base64 makes FromBase64String
            // throw, and AcceptMsg reports it.
            if (msg != null)
            {
                //Converts Base 64 to array of 8-bit char's
                byte[] b = System.Convert.FromBase64String(msg);
                //Gets the UTF-8 encoding for converting the bytes array to string
                Encoding encode=Encoding.UTF8;
                //decodes bytes
                msg=encode.GetString(b);
            }
        }

        /*----< Process the Tree View request to tree view table, sub folder hashtable,
         * path hashtable >------------------------------*/
        public void TreeViewRequestProc(string msg)
        {

            Hashtable TVTab = new Hashtable();
            Hashtable SubFTab = new Hashtable();
            Hashtable PathTab = new Hashtable();
            
            // machine and port must be set before the reply is posted, since the reply goes to
            // them.
            machine = msgHandler.getReqIP(msg);//gets the IP of the machine that has sent request
            port = msgHandler.getReqPort(msg);//gets the port no of the machine from which req has been sent
            //ProcessTreeView - Populates the Treeview tables
            ProcessTreeView(ref TVTab, ref SubFTab, ref PathTab);
            //Form the xml document for the Treeview reply msg
            string requestMsg = msgHandler.formTreeViewReply(TVTab, SubFTab);
            // This will Fire the PostMsg event on the client
            if (MsgEv != null)
                form.BeginInvoke(MsgEv, new object[] { requestMsg, machine, port });

        }


        /*----< Creates the treeViewtable,  driveFolderTable, 
         * pathtable by calling TreeViewProc.generateTreeView() >------------------------------*/
        public TreeViewProc ProcessTreeView(ref Hashtable TVtab, ref Hashtable Subtab, ref Hashtable Pathtab)
        {
            // On any failure the caller's tables are left as passed in and null is returned.
            try
            {
                // Builds folder tables for every logical drive, so the cost grows with the number
                // of drives and folders.
                TreeViewProc proc = new TreeViewProc();
                //calls the method ingenerateTreeView
                proc.generateTreeView();
                //populates pathtable, drivefoldertbale, treeview
                TVtab = proc.getTreeViewTab();
                Subtab = proc.getDrFolderTab();
                Pathtab = proc.getPathTab();
                return proc;
            }
            catch 
            {
               return null;
            }


        }
        /*----< Processes the Treeview of the files that are sent from the client after the 
         * definite request has been sent. This reply msg of pop up of client when the files are loading from
         * the server,uses the  StatusDel - to update the status msgs in the UI and repDel -
         * includes the parsing of the Treeview.
         * >------------------------------*/
        public void TreeViewReplyProc(string msg)
        {
            
            // Calls queued by BeginInvoke on the same form run in order, so the tree is filled
            // before the status text changes.
            if (repDel != null)//repDel-Event to populate treeviews in UI.
                // Generates a requested treeview reply
                form.BeginInvoke(repDel, new object[] { msg });

            string stat = "Remote machine directory loaded...";//when the treeview is loaded

            if (updateStatdel != null)
                //updateStatdel - executed when the status msg of request is updated in the status bar
                form.BeginInvoke(updateStatdel, new object[] { stat });
        }

        /*----< This function receives the Local File(s) push request from client >------------------------------*/
        public void LocalFilePushRequestProc(string msg)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc = msgHandler.getProcdocument(msg);//gets the request order in the form of a document
                // Parsedoc also resets machine and port from the document, so the reply goes to
                // the requester named there. A failed parse yields null.
                string requestMsg = Parsedoc(doc);
                if (MsgEv != null)//MsgEv - Posts the msg and creates an event for displaying the response 
                    //to the msg in the UI
                    form.BeginInvoke(MsgEv, new object[] { requestMsg, machine, port });
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /*----< Parses the xml reply docs that are being sent from the client . It fetches the 
         * machine name, machine port, remote directory, 
         * local machine files and sends to the
         * xml msg handler to create a response message
         * to be sent to client machine >------------------------------*/
        public string Parsedoc(XmlDocument doc)
        {
            // A document without a root element throws here, before the try, and the exception
            // reaches the caller.
            XmlNode nodeRoot = doc.DocumentElement;
            XmlNodeList nodeListRoot = nodeRoot.ChildNodes;
            string directory = "";//Remote files path
            // Holds the names of incoming files that were not written because the existing copy is
            // newer or the time could not be read.
            ArrayList timeClashfiles = new ArrayList();//Contains the files that have same filename and conflicting times
           
            try
            {
                //goes to fetch all the information for pushing the local files to remote
                foreach (XmlNode nodeBody in nodeListRoot)
                {
                    if (nodeBody.Name == "RequesterIP")
                        machine = nodeBody.InnerText;
                    if (nodeBody.Name == "RequesterPort")
                        port = nodeBody.InnerText;
                    // Children are read in document order. RemoteDirectory must come before
                    // LocalMachineFiles, or the files are handled with an empty directory.
                    if (nodeBody.Name == "RemoteDirectory")
                        directory = nodeBody.InnerText;
                    if (nodeBody.Name == "LocalMachineFiles")
                    {
                        //Length is no. of files that are sent for synchronization
                        XmlNodeList newList = nodeBody.ChildNodes;
                        // 0 keeps per-file status messages off for pushes.
                        foreach (XmlNode node in newList)
                            walklist(node, directory, ref timeClashfiles,0);//Walks through the local machine files to be copied to remote machine
                    }
                }

                //Creates the contents of the files to form response
                string responseMsg = msgHandler.formFPRreplymsg(timeClashfiles);
                return responseMsg;
            }
            catch
            {
                return null;
            }
        }

        /*----< Walks through xml doc to find the local machine files >------------------------------*/
        public void walklist(XmlNode node, string directory,ref ArrayList timeClashfiles,int i)
        {
            string fileName = "";
            string fileTime = "";
            string contents = "";
        
                // Only a File element supplies Name and Time. Any other node reaches
                // ProcessOverwrites with both empty.
                if (node.Name != "#text")
                {
                    XmlAttributeCollection c = node.Attributes;
                    foreach (XmlAttribute attr in c)
                    {
                        if (node.Name.ToString() == "File" && attr.Name.ToString() == "Name")
                            fileName = attr.Value;
                        if (node.Name.ToString() == "File" && attr.Name.ToString() == "Time")
                            fileTime = attr.Value;
                    }
                    //Gets the contents of the local machine file
                    contents = node.InnerText;
                }
            //calls this process overwrites to extract the local machine directory that is being sent
            ProcessOverwrites(directory, fileName, fileTime, contents, ref timeClashfiles,i);
        }

        /*----< Extract the local machine directory that is being sent by the user for overwriting
         * and compares with the existing files or any files on the new machine not already there.>------------------------------*/
        public void ProcessOverwrites(string directory, string fileName, string fileTime, string contents, ref ArrayList timeClashfiles,int i)
        {
            // Existing files are scanned for a matching name. A match is overwritten only if
            // CompareFileTimes allows it, and no match means the file is written as new.
            FileProc fileproc = new FileProc();
            try
            {
                string[] fileList = fileproc.RequestFileNames(directory);
                //Gets all the files of the local machine and gets to compare withthe remote machines
                foreach (string filePath in fileList)
                {
                    // Names are compared with ==, which is ordinal and case-sensitive.
                    string Files = Path.GetFileName(filePath);
                     System.IO.FileInfo system = new System.IO.FileInfo(filePath);
                     //compare if the local files are same as remote machine files
                    if (Files == fileName)
                    {
                        // false means the name was recorded as a clash and the existing file is
                        // left untouched.
                        if (!CompareFileTimes(system, fileName, fileTime, ref timeClashfiles))
                            return;
                        else
                        {
                            if (fileproc.RequestOverWrite(contents, directory, fileName))//Overwrite the remote machine file to the local 
                            {
                                // i is 1 only on the pull path through processNodes, which reports
                                // each file in the status bar.
                                if (i == 1)
                                    updateStat(fileName + " transferred....", false);
                                return;
                            }
                        }

                    }
                }
                //after comparing 
                if (fileproc.RequestOverWrite(contents, directory, fileName))
                {
                    if (i == 1)
                        updateStat(fileName + " transferred....", false);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Errors are shown per file; the caller goes on with the next node.
                MessageBox.Show(ex.Message);
            }
        }

        /*----< Overwrite the new file from the local and remote machine depending on the time
         >------------------------------*/
        public bool CompareFileTimes(System.IO.FileInfo fi, string fileName, string fileTime, ref ArrayList timeClashfiles)
        {
            try
            {
                //converts the precise of files time
                DateTime FileTime = DateTime.Parse(fileTime);
                //gets the local files time
                DateTime overrideFileTime = fi.LastWriteTimeUtc;
                // a positive result means the existing file is newer than the received one
                int e = DateTime.Compare(overrideFileTime, FileTime);
                // Equal times count as not newer, so the received file overwrites. Example:
                // existing 10:05 and received 10:00 give a positive result, and the file is kept.
                if (e > 0 && e != 0)
                {
                    timeClashfiles.Add(fileName);
                    // do not overwrite
                    return false;
                }
                else //if remote machine files is having the latest file content than local machine
                    return true;
            }
            catch
            {
                // a time that cannot be read is named back as a clash, and the file is kept
                timeClashfiles.Add(fileName);
                return false;
            }
        }

        /*----< Status msgs updated............ >------------------------------*/
        public void LocFilePushReplyProc(string msg)
        {
            string stat = "Synchronization completed...";//Status msg shown in the status bar of UI
            //Update the status of request in the status bar of the UI
            if (updateStatdel != null)
                form.BeginInvoke(updateStatdel, new object[] { stat });
            //Gets the msg that are to be shown to user if there are any files with conflicting times and filenames
            string SyncFileReply = msgHandler.LFPReplyproc(msg);
            // Null from LFPReplyproc means there is nothing to warn about, so only the progress
            // bar advances. Otherwise the warning is queued before the progress update.
            if (SyncFileReply == null)
                form.BeginInvoke(updateProg, new object[] { });
            else
            {
                form.BeginInvoke(
                SyncFiledel, new object[] { SyncFileReply }
                );
                //Update the progress bar which processes the request 
                form.BeginInvoke(updateProg, new object[] { });
            }
        }


        /*----<  ENTRY POINT FOR  REMOTE USER - REQUEST FOR LOCAL FILE(s) PULL >------------------------------*/
        public void AutoRemFilePullReqProc(string msg)
        {
            try
            {
                string remoteDir = "";
                string file = "";
                string LocalDir = "";
                // Also overwrites machine and port with the requester's values.
                msgHandler.extractRemotePullInfo(msg, ref file, ref LocalDir, ref remoteDir, ref machine, ref port);
                ArrayList files = new ArrayList();
                // Directory.GetFiles takes the folder first and a search pattern second. So file
                // is the folder searched and LocalDir the pattern, and subfolders are not
                // included.
                string[] temp = Directory.GetFiles(file, LocalDir);
                foreach (string a in temp)
                    files.Add(a);
                // remoteDir is passed on as the directory written into the reply.
                string remPullReplyMsg = ProcessRemFiles(files, remoteDir);
                if (MsgEv != null)
                    form.BeginInvoke(MsgEv, new object[] { remPullReplyMsg, machine, port });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /*----< Processess all the remote machine files to be sent to local machine>------------------------------*/
        public string ProcessRemFiles(ArrayList fileList, string localDirectory)
        {
            Hashtable remFilesDir = new Hashtable();
            string responseMsg = "";
            try
            {
                foreach (string s in fileList)
                {
                    // extract file name
                    string fileName = Path.GetFileName(s);
                    // extract time onlu
                    string fileTime = File.GetLastWriteTimeUtc(s).ToString();
                    // The key is "name#time", e.g. "a.txt#" followed by the UTC write time as
                    // ToString() formats it in the current culture. A repeated key replaces the
                    // earlier entry.
                    string files = fileName + "#" + fileTime;
                    FileEncoder enc = new FileEncoder();
                    string contents = enc.ReadFile(s);
                    remFilesDir[files] = contents;
                }
                //Generates message - remotePullReplyMsg to be sent to local machines
                responseMsg = msgHandler.genRemPullReplyMsg(remFilesDir, localDirectory);
            }
            catch
            {
                // One unreadable file makes the whole reply null rather than a partial one.
                return null;
            }
            return responseMsg;
        }


        /*----< Updates the progress and status bar messages in User interface>------------------------------*/
        public void RemotePullReplyProc(string msg)
        {
            try
            {
                // Helps to add the files and filenames that are having the same names
                //   Writes them in a SyncfilesReply message and pops up in the UI
                string syncFileReplyMsg = "";
                XmlDocument doc = new XmlDocument();
                doc = msgHandler.getProcdocument(msg);
                syncFileReplyMsg = SyncFiles(doc);
                // The clash list is posted even when empty. An empty string means every received
                // file was written.
                form.BeginInvoke(SyncFiledel, new object[] { syncFileReplyMsg });
                // Status and progress are queued after the warning, so they follow it.
                updateStat("Synchronization completed...", true);  //Updates status msg in the status bar
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }



        /// <summary>
        /// val true also advances the progress bar, which is queued before the status text.
        /// </summary>
        public void updateStat(string statmsg, bool val)
        { //val - when true the progress bar is updated as well as the status msg

            if (updateProg != null)
            {
                if (val)
                    // Updation of progress bar - values are processed progress bar
                    form.BeginInvoke(updateProg, new object[] { });

            }
            if (updateStatdel != null)
            {
                form.BeginInvoke(updateStatdel, new object[] { statmsg });
            }
        }

        /*----< Synchronisation of files status displayed >------------------------------*/
        public string SyncFiles(XmlDocument doc)
        {           
            string ods = "";
            // Go to documnet element
            XmlNode nodeRoot = doc.DocumentElement;
            XmlNodeList nodeListRoot = nodeRoot.ChildNodes;
            string directory = "";
            ArrayList timeClashfiles = new ArrayList();
            try
            {
                //Walk through the list to the end
                processNodes(nodeListRoot, directory, timeClashfiles);
                // Returns "" when nothing clashed and null on failure.
                if (timeClashfiles.Count == 0)
                    return ods;
                // Each name is wrapped as "\n\t  name\n\t  ", so names "a" and "b" give "\n\t
                // a\n\t  \n\t  b\n\t  ".
                foreach (string str in timeClashfiles)
                    ods = ods + "\n\t  " + str + "\n\t  ";
                return ods;
            }
            catch
            {
                return null;
            }
        }


        /*----< Walks through xml doc to find the remote machine files to be sync to local machine >------------------------------*/
        public void processNodes(XmlNodeList nodeList, string directory, ArrayList timeClashfiles)
        {

            foreach (XmlNode nodeLoopVar in nodeList)
            {
                // directory is a local copy. LocalDirectory must precede RemoteMachineFiles to
                // apply to those files.
                if (nodeLoopVar.Name == "LocalDirectory")
                    directory = nodeLoopVar.InnerText;
                if (nodeLoopVar.Name == "RemoteMachineFiles")
                {
                    XmlNodeList newList = nodeLoopVar.ChildNodes;//Contains the remote machine files
                    // 1 turns on the per-file "transferred" status.
                    foreach (XmlNode localDir in newList)
                        walklist(localDir, directory, ref timeClashfiles,1);
                    //Walk through the remote machine files
                }
            }
        }


      /*---<  DISPLAYING CONTENTS OF THE FILES/FOLDERS IN MY COMPUTER STRUCTURE >--------------*/
        public void TreeViewSelectRequestProc(string msg) 
        {
            Hashtable TVtab = new Hashtable();//Creates a new hashtable to store the Treenode
            Hashtable Subtab = new Hashtable();
            Hashtable Pathtab = new Hashtable();

           
            // proc is used by getDirectories below, so it must not be null.
            TreeViewProc proc = ProcessTreeView(ref TVtab, ref Subtab, ref Pathtab);
            
            string selectedDir = "";
            string doc = "";
            
            //gets the path for selecting the folder in my computer on client
            string curnode = msgHandler.TVselReqProc(msg, ref doc, ref selectedDir);
                    
            // Titles are matched against PathTab values. If several folders share a title, the
            // path returned depends on Hashtable enumeration order.
            string node = findNode(curnode, Pathtab);
            // With no match, curnode itself is used as the path.
            if (node == null)
                node = curnode;
            ArrayList fileList = new ArrayList();
            getFiles(node,ref fileList);
            Subtab = getDirectories(proc, node, curnode);
            // machine and port are taken from this request just before the reply is posted.
            machine = msgHandler.getReqIP(msg);
            port = msgHandler.getReqPort(msg);
            string requestMsg = msgHandler.formTVSelectReplyMsg(curnode, fileList, Subtab, machine, port, doc, selectedDir);
            if (MsgEv != null)
                form.BeginInvoke(MsgEv, new object[] { requestMsg, machine, port });
                //sends the response msg of selected folder in my computer to the user it was sent from.
        }


        /*---< finds the selected folder in TreeViewTable as per the given node >--------------*/
        public string findNode(string node, Hashtable Pathtab)
        {
            string path = "";
            // Linear scan over all recorded folders. It returns the first path whose title equals
            // node, or null.
            IDictionaryEnumerator idict = Pathtab.GetEnumerator();
            while (idict.MoveNext())
            {
                if (node == idict.Value.ToString())
                {
                    path = idict.Key.ToString();
                    return path;
                }
            }
            return null;
        }

        /*---< gets the filests for selected node >--------------*/
        public void getFiles(string Dir, ref ArrayList fileList)
        {
            // Any failure leaves fileList as it was, so an unreadable folder reports no files.
            // Only top-level files are listed.
            try
            {
                // "My Computer" is the root title, not a folder, so it has no files.
                if (Dir == "My Computer")
                    return;
                string[] filesPath = Directory.GetFiles(Dir);//gets all the files in the selected dir
                if (filesPath.Length == 0)
                    return;
                foreach (string files in filesPath)
                {
                    fileList.Add(files);//Adds the files in the ArrayList
                }
            }
            catch { }

        }

        /*---< Gets the directories for the selected dir >--------------*/
        public Hashtable getDirectories(TreeViewProc proc, string selectedDir, string curnode)
        {
            Hashtable Subtab = new Hashtable();
            //Creates a new node which populates the files and the directories of the respective selected 
            //folders in my computer to the client side tree view
            TreeNode node = new TreeNode(curnode, 1, 2);
            // The node is built only to drive PopulateFolders and is not kept.
            TreeNodeCollection collTreeNodeCollection = node.Nodes;
            proc.PopulateFolders(node, selectedDir, collTreeNodeCollection,true);
            // This is proc's shared DriveFolderTable. Besides the selected folder's entries, it
            // still holds every entry from the earlier full tree build.
            Subtab = proc.getDrFolderTab();//gets the folders list for the selected node
            return Subtab;
        }
        public void TreeViewSelectReplyProc(string msg)
        {
            // Queued before the status text, so the tree updates first.
            if (selectDel != null)
                form.BeginInvoke(selectDel, new object[] { msg });//updates the treeview values to trees for the respective selected folder
                                                                  //executes this when the files are loading

            // calls genremoteFiles to UI to update the tree nodes on the net work list
            string upgmsg = "Remote machine files loaded...";
            if (updateStatdel != null)
                form.BeginInvoke(updateStatdel, new object[] { upgmsg });
        }
        /*---<  CONTROL OF A MANUAL FILE(s)/FOLDER(s) PULL FROM REMOTE MACHINE  >--------------*/
        public void ManualRemFilePullReqProc(string msg)
        {
        

            try
            {
                // The timer brackets only ProcessRemFiles: reading, encoding and forming the
                // reply. Parsing the request and sending are not included.
                HRTimer.HiResTimer timer = new HRTimer.HiResTimer();
                ulong time;
                string LocalDir = "";
                ArrayList files = new ArrayList();
                //extracts all the files that are ready to be pulled form the remote machine to local machine
                files = msgHandler.getRemotePullInfo(msg, ref LocalDir, ref machine, ref port);


                timer.Start();
                // LocalDir is the destination named in the reply.
                string remPullReplyMsg = ProcessRemFiles(files, LocalDir);//processes the remote machine files
                timer.Stop();

                //stores the time taken to process the remote machine files into the reply message
                time = timer.ElapsedMicroseconds;
                // Sent as microseconds, e.g. "1500" for 1.5 ms.
                string time_meas = time.ToString();//time is copied in string so it a sto display in the status bar of the user interface

                //time is shown in the UI to measure the performance
                form.BeginInvoke(MeasureTime, new object[] { time_meas });
                //This sends the xml message to with all the remote contents to the user from where the request machin is.
                
                if (MsgEv != null)
                    form.BeginInvoke(MsgEv, new object[] { remPullReplyMsg, machine, port });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    } //end class
}
