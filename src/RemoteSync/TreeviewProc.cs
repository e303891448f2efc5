/*
 * Module Operations:
 * ==================
 * This contains the functionalities of populating the Treeview
 * that are received from the client through remoting.
 * 
 * generateTreeView() -Main function that generates Treeview and all the DataStructures
 * 
 * PopulateTreeView() - Generates 'My Computer' treeview.
 * 
 * PopulateFolders() -Recursively creates treeview nodes in the windows explorer structure.
 * 
 * aide_popfolder() - creates and adds treenodes of subfolders of subfolders .
 * 
 * 
 * Maintanence:
 * ============
 * Required Files: - TreeviewProc.cs
 *                    ServerMsgHandler.cs
 *                    Server.cs
 *                    RemoteSycUI.cs
 *                    IRemoteSync.cs
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using System.IO;
namespace RemoteSync
{
    //TreeViewProc - Generates TreeView of the files and Folders on Server side based on
    //               the request sent by the client
    public class TreeViewProc
    {
        /// <summary>
        /// Keys are TreeNode instances compared by reference, so lookups need the same node object.
        /// </summary>
        private Hashtable TreeViewTable; // <key,value> (TreeNode,files)
        private Hashtable DriveFolderTable; // <key,value> (TreeNode,Folders)
        /// <summary>
        /// Keyed by full path; several paths may share one title.
        /// </summary>
        private Hashtable PathTab; //<key,value> (Path,NodeTitle)
        public TreeViewProc()
        {
            TreeViewTable = new Hashtable();
            DriveFolderTable = new Hashtable();
            PathTab = new Hashtable();
        }

        //Generates the treeview on the Server side
        public bool generateTreeView()
        {
            // On failure the tables keep whatever was added before the error. ProcessTreeView does
            // not check the false result.
            try
            {
                PopulateTreeView();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
            return true;
        }

        //PopulateTreeView() - Populates the treeview with files and Folders of My computer.
        public void PopulateTreeView()
        {
            // first step is to generate "My Computer" treenode - "mycomp" 
            TreeNode myComp = new TreeNode("My Computer", 0, 0);
            // Generates a array list for the "My Computer"
            ArrayList arrTN = new ArrayList();

            // The same list is stored again below, so the second assignment keeps the same
            // reference.
            TreeViewTable[myComp as TreeNode] = arrTN as ArrayList;
            //Populates the Windows explorer structure  - Generates new treenode and starts with this

            // Get All Logical drives for "My Computer"
            string[] drives = Environment.GetLogicalDrives();
            string drive_path = "";

            foreach (object arrTL in drives)
            {
                drive_path = (string)arrTL;
                TreeNode rootTN = new TreeNode(drive_path, 1, 2);
                // Adds the root files of those drives to the table   
                arrTN.Add(rootTN);
                TreeNodeCollection childrenTN = rootTN.Nodes;
                // true records each drive's folders and one more level. For "C:\" this gives
                // "C:\X" and "C:\X\Y" but not "C:\X\Y\Z".
                PopulateFolders(rootTN, drive_path, childrenTN, true);
            }
            // Build a table with TreeView Root and Drive Children
            TreeViewTable[myComp as TreeNode] = arrTN as ArrayList;
        }


        //PopulateFolders() - Recursively creates treeview nodes in the 
        //windows explorer structure.

        public void PopulateFolders(TreeNode node, string strCurrDir, TreeNodeCollection fileAndFolderCollection, bool doTwoLevel)
        {
            // One list per call, shared by every subfolder of node. A folder without subfolders
            // never gets a DriveFolderTable entry, and a path that does not exist adds nothing.
            ArrayList arrSubDrTN = new ArrayList();
            //doTwoLevel - This bool value enables the folder to go to next lvl. 
            if (!Directory.Exists(strCurrDir))    //If the file is not an existing directory
            { }
            else
            {
                // Errors other than UnauthorizedAccessException from a subfolder end the loop here
                // and skip the remaining siblings. Entries added so far stay.
                try
                {
                    string[] strArr = Directory.GetDirectories(strCurrDir);//Get the directories for it
                    string path = "";
                    string folder_Title = "";
                    //Go get all the directories in current directory
                    foreach (string drives in strArr)
                    {
                        DirectoryInfo dr = new DirectoryInfo(drives);
                        path = drives;
                        folder_Title = dr.Name.ToString();
                        TreeNode subDrList = new TreeNode(folder_Title, 1, 2);//Creates a node initial image 1 and selected image 2
                        // Populate the pathtable with the path and folder
                        PathTab[path] = folder_Title;
                        // Add the curr dir in the DrList
                        arrSubDrTN.Add(subDrList);
                        //populates the drivefolder table with the arraylist subfolders
                        DriveFolderTable[node] = arrSubDrTN;
                        //Calls the aide_popfolder to create tree nodes for files of this directory
                        //A folder that cannot be listed is shown without subfolders; its siblings still follow
                        try { aide_popfolders(path, doTwoLevel, subDrList); }
                        catch (UnauthorizedAccessException) { }
                    }
                }
                catch { } // Nothing catched
            }
        }




        //aide_popfolder() - recurssively creates treenode of the 
        //                   windows explorer structure

        public void aide_popfolders(string strDirFullPath, bool doTwoLevel, TreeNode curNode)
        {
            // subDr - Sub directories
            string[] subDr = Directory.GetDirectories(strDirFullPath);

            // Checks if the sub directories is the folder is present
            if (subDr.Length > 0)
            {
                // false stops the descent, so the third level is only probed by GetDirectories and
                // never recorded.
                if (doTwoLevel)
                {
                    // new dir for driveEX ex c:
                    string strNewP = strDirFullPath + "\\";
                    // recursively generates folders for the driveEx
                    PopulateFolders(curNode, strNewP, curNode.Nodes, false);
                }
            }
        }

        //getTreeViewTab() Returns the entire treeview hashtable - <key,value> (TreeNode,files)
        public Hashtable getTreeViewTab() { return TreeViewTable; }

        //getDrFolderTab() Returns the entire drivefolder hashtable <key,value> (TreeNode,folders)
        public Hashtable getDrFolderTab() { return DriveFolderTable; }

        //getPathTab() Returns the entire Pathtable - (Path,NodeTitle)
        public Hashtable getPathTab() { return PathTab; }

        //getTVarrList() Returns the files for the corresponding Treenode
        public ArrayList getTVarrList(TreeNode treenode)
        {
            // Linear scan comparing by reference; returns null when the node was never added.
            ArrayList arr = null;
            IDictionaryEnumerator dict1 = TreeViewTable.GetEnumerator();
            while (dict1.MoveNext())
            {
                TreeNode localnode = (TreeNode)dict1.Key;
                if (localnode == treenode)
                    return (ArrayList)dict1.Value;
            }
            return arr;
        }

        //getDFarrList() Returns the folders for the corresponding Treenode
        public ArrayList getDFarrList(TreeNode treenode)
        {
            // Linear scan comparing by reference; returns null when the node has no folder entry.
            ArrayList arr = null;
            IDictionaryEnumerator dict2 = DriveFolderTable.GetEnumerator();
            while (dict2.MoveNext())
            {
                TreeNode localnode = (TreeNode)dict2.Key;
                if (localnode == treenode)
                    return (ArrayList)dict2.Value;
            }
            return arr;
        }
    }
}
