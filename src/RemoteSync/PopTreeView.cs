/////////////////////////////////////////////////////////////////////////////
//  PopTreeView.cs - Client has its local TreeView and its remote TreeView //
//  ver 1.0                                                                //
//                                                                         //
//  (Application:TreeViewProc                                              //
//  Purpose: Implements the population of local and remote TreeViews       //
//    24th April'06 ------ develops and generates local treeview           //
//    26th April'06----- process the acknowledgment of the remote treeview //
//                given the selected root folder from the client.          //
//    27th April'06----- process the expansion of TreeView                 //
//////////////////////////////////////////////////////////////////////////// 

using System;
using System.Windows.Forms;
using System.Collections;
using System.Xml;

namespace RemoteSync
{
  /////////////////////////////////////////////////////////////////////////////
  // PopTreeView class
  //  Populate the local and remote TreeViews on the client side.
  //
  // Required Files:
  //  PopTreeView.cs
  //  TreeViewProc
  //  XmlMsgHandler.cs
  //        
  // Maintainence History
  // ver 1.0:  x Apr ,2006: Implements the population of treeviews.
  //
  public class PopTreeView
  {
    private System.Windows.Forms.TreeView treeView;
    private Hashtable TreeViewTab;
    private Hashtable DFTab;
    /// <summary>
    /// The single TreeViewProc instance builds both tables, and PopFolders and subProc reuse it, so
    /// its folder table always reflects the most recent fill.
    /// </summary>
    private TreeViewProc tv = new TreeViewProc();   

    /// <summary>
    /// Both tables start empty, so genTV called before genTable adds no nodes instead of failing on
    /// a null table.
    /// </summary>
    public PopTreeView(TreeView formtreeView)
    {
      treeView = formtreeView;
      TreeViewTab = new Hashtable();
      DFTab = new Hashtable();  
    }

    /// <summary>
    /// Must run before genTV; it replaces the constructor's empty tables with the ones TreeViewProc
    /// has just generated.
    /// </summary>
    public void genTable()
    {
      tv.generateTreeView();
      TreeViewTab = tv.getTreeViewTab();
      DFTab = tv.getDrFolderTab();     
    }

    /// <summary>
    /// Builds the local tree in two steps: fill the tables, then turn them into nodes.
    /// </summary>
    public void dispTreeView()
    {
      genTable();
      genTV();
    }

    public void dispRemTreeView(String msg)
    {
      ProcessTVreply(msg);     
    }

    /// <summary>
    /// Roots and drives are added first, then the folder lists from DFTab; any exception, such as a
    /// failed cast, is shown in a message box and the remaining population is skipped.
    /// </summary>
    public void genTV()
    {
      try
      {
        IDictionaryEnumerator rootEnum = TreeViewTab.GetEnumerator();

        popRootDir(rootEnum);
        IDictionaryEnumerator DFEnum = DFTab.GetEnumerator();

        popSubDir(DFEnum);                    
      }
      catch (System.Exception ex) 
      {
        System.Windows.Forms.MessageBox.Show(ex.Message);
      }
    }

    /// <summary>
    /// Each key is a root TreeNode and its value an ArrayList of drive TreeNodes; for example, a
    /// key with the list [C:, D:] gives one top-level root with two children.
    /// </summary>
    public void popRootDir(IDictionaryEnumerator Enum)
    {
      while (Enum.MoveNext())
      {
        treeView.Nodes.Add((TreeNode)Enum.Key);
        ArrayList drList = (ArrayList)Enum.Value;
        IEnumerator drEnum = drList.GetEnumerator();      
        while (drEnum.MoveNext())
        {
          ((TreeNode)Enum.Key).Nodes.Add((TreeNode)drEnum.Current);
        }       
      }      
    }

    /// <summary>
    /// Drive nodes are matched to DFTab keys by comparing their ToString forms, not by reference,
    /// so a key that is a different TreeNode object with the same text still matches; the cost is
    /// drives times table entries.
    /// </summary>
    public void RempopSubDir(IDictionaryEnumerator DFEnum)
    {                  
      IDictionaryEnumerator tabEnum = TreeViewTab.GetEnumerator();  
      while (tabEnum.MoveNext()) 
      {          
        ArrayList RootdrList = (ArrayList)tabEnum.Value;
        IEnumerator drEnum = RootdrList.GetEnumerator();
        while (drEnum.MoveNext())
        {
          // DFEnum is reset for each drive, so every drive finds its folders.
          DFEnum.Reset();
          while (DFEnum.MoveNext())
          {
            if (drEnum.Current.ToString() == DFEnum.Key.ToString())
            {
              TreeNodeCollection fileAndFolderCollectionRoot = ((TreeNode)drEnum.Current).Nodes;
              ArrayList dfList = (ArrayList)DFEnum.Value;
              IEnumerator dfEnum = dfList.GetEnumerator();
              while (dfEnum.MoveNext())
              {                
                fileAndFolderCollectionRoot.Add((TreeNode)dfEnum.Current);               
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Appends each value list, which holds child TreeNodes, under the TreeNode used as its key.
    /// </summary>
    public void popSubDir(IDictionaryEnumerator DFEnum)
    {
      while (DFEnum.MoveNext())
      {
        TreeNodeCollection fileAndFolderCollectionRoot = ((TreeNode)DFEnum.Key).Nodes;
        ArrayList dfList = (ArrayList)DFEnum.Value;
        IEnumerator dfEnum = dfList.GetEnumerator();
        while (dfEnum.MoveNext())
        {
          fileAndFolderCollectionRoot.Add((TreeNode)dfEnum.Current);           
        }
      }
    }

    /// <summary>
    /// The clear must come before PopulateFolders so that subProc afterwards attaches only the
    /// folders found for this node.
    /// </summary>
    public void PopFolders(TreeNode node, string strCurrDir, TreeNodeCollection fileAndFolderCollection, bool doTwoLevel)
    {
      // The table still holds the folders already shown, which must not be added again.
      tv.getDrFolderTab().Clear();
      tv.PopulateFolders(node, strCurrDir, fileAndFolderCollection, doTwoLevel);
      subProc();
    }

    /// <summary>
    /// Re-reads the folder table from TreeViewProc because PopulateFolders refilled it, then
    /// attaches those entries to their key nodes.
    /// </summary>
    public void subProc()
    {
      DFTab = tv.getDrFolderTab();
      IDictionaryEnumerator DFEnum = DFTab.GetEnumerator();
      popSubDir(DFEnum);
    }

    /////////////////////////////////////////////////////////////////////////////////////
    // process the reply that populates the remote TreeView
    public void ProcessTVreply(String msg)
    {
      // TreeViewTable must come before SubDirTVTable among the root's children, because Root and
      // drive are filled while reading the first and used by the second; in the other order the
      // root gets empty text and no drives.
      XmlMsgHandler handler = new XmlMsgHandler();
      handler.msgParser(msg);
      XmlDocument doc = new XmlDocument();
      doc = handler.getDoc();
      XmlNode elem = doc.DocumentElement;
      XmlNodeList nodelist = elem.ChildNodes;
      string Root = "";
      ArrayList drive = new ArrayList();
      foreach (XmlNode node in nodelist)
      {
        if (node.Name == "TreeViewTable")
        {          
          XmlNodeList treeAndSubNodes = node.ChildNodes;                              
          foreach (XmlNode trnode in treeAndSubNodes)            
          {
            walkTVtabNode(trnode,ref Root,ref drive);
          }
        }

        if (node.Name == "SubDirTVTable")
        {
          XmlNodeList subdirTable = node.ChildNodes;
          // The root uses image index 0 for both states, while drives and folders use 1 normally
          // and 2 when selected.
          TreeNode rootnode = new TreeNode(Root, 0, 0);
          treeView.Nodes.Add(rootnode);
          TreeNodeCollection fileAndFolderCollectionRoot = rootnode.Nodes;
          foreach (String dr in drive)
          {
            TreeNode DrNode = new TreeNode(dr, 1, 2);
            fileAndFolderCollectionRoot.Add(DrNode);
            TreeNodeCollection fileAndFolderColl = DrNode.Nodes;
            // Passing true gives each drive its subfolders plus one level beneath them, so those
            // folders already show children before the user expands them.
            PopulatesubDirs(dr,fileAndFolderColl,true,subdirTable);
          }
        }        
      }                 
    }

    /// <summary>
    /// Depth-first walk. "#text" nodes are skipped for attributes but still visited; the Name
    /// attribute of the last Root element seen wins, and each Drive element's text is appended in
    /// document order.
    /// </summary>
    public void walkTVtabNode(XmlNode node,ref string root,ref ArrayList drive)
    {      
      if (node.Name != "#text")
      {
        XmlAttributeCollection attrC = node.Attributes;
        foreach (XmlAttribute attr in attrC)
        {
          if (node.Name.ToString() == "Root" && attr.Name.ToString() == "Name")
            root = attr.Value.ToString();
        } 
        if (node.Name == "Drive")
          drive.Add(node.InnerText);
      }
      XmlNodeList nList = node.ChildNodes;
      foreach (XmlNode nd in nList)
      {
        walkTVtabNode(nd, ref root, ref drive);
      }
    }

    /// <summary>
    /// First collects the subfolders recorded for dr, then looks up each subfolder's own entry. For
    /// example, dr "C:\" lists "C:\a"; if a Directory named "C:\a" lists "C:\a\x", that name is
    /// added under the "C:\a" node. Names must match the Name attribute exactly.
    /// </summary>
    public void PopulatesubDirs(string dr, TreeNodeCollection fileAndFolderCollection, bool doTwoLevel, XmlNodeList nodeList)
    {
      ArrayList subDir = new ArrayList();
      foreach (XmlNode node in nodeList)
      {  
        // The search stops at the first Directory entry whose name matches.
        if (searchTable(dr, node, ref subDir) == true)
          break; ;
      }
      foreach (string subdir in subDir)
      {
        TreeNode twoLevelDir = new TreeNode(subdir, 1, 2);
        fileAndFolderCollection.Add(twoLevelDir);
        ArrayList Next_subDir = new ArrayList();
        foreach (XmlNode node in nodeList)
        {          
          if (searchTable(subdir, node, ref Next_subDir) == true)
            break;
        }
        // A subfolder with no entry of its own, or an empty one, is left without children.
        if (Next_subDir.Count > 0)
        {         
          if (doTwoLevel)
          {                       
            foreach (string expDir in Next_subDir)
            {             
              TreeNode expandDir = new TreeNode(expDir, 1, 2);
              twoLevelDir.Nodes.Add(expandDir);
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns true only for a Directory element whose Name attribute equals dir, after gathering
    /// the text of the SubDirectory elements beneath it. A non-matching Directory returns false
    /// without looking at its children. Any SubDirectory element reached by the search adds its
    /// text.
    /// </summary>
    public bool searchTable(string dir, XmlNode node, ref ArrayList subdirs)
    {      
      if (node.Name != "#text")
      {
        XmlAttributeCollection attrC = node.Attributes;
        foreach (XmlAttribute attr in attrC)
        {          
          if (node.Name.ToString() == "Directory" && attr.Name.ToString() == "Name" && attr.Value == dir)
          {            
            XmlNodeList nList = node.ChildNodes;
            foreach (XmlNode nd in nList)
            {
              // The recursive calls' results are ignored; these calls only feed subdirs.
              searchTable(dir, nd, ref subdirs);
            }
            return true;
          }           
        }
       
        if (node.Name.ToString() == "SubDirectory")    
          subdirs.Add(node.InnerText);
      }
      return false;
    }

    /////////////////////////////////////////////////////////////////////////////////////
    // process the expansion of TreeView
    public void ProcessTVSelectReply(String msg)
    {
      // RemoteSelectedNode, NodeIndex and ParentNode are kept as they are read, so they must come
      // before SubDirTVTable, which is handled immediately using them.
      XmlMsgHandler handler = new XmlMsgHandler();
      handler.msgParser(msg);
      XmlDocument doc = new XmlDocument();
      doc = handler.getDoc();
      XmlNode elem = doc.DocumentElement;
      XmlNodeList nodelist = elem.ChildNodes;
      string selectedNode = "";
      string nodeIdx = "";
      string parent = "";
      foreach (XmlNode node in nodelist)
      {
        if (node.Name == "RemoteSelectedNode")
          selectedNode = node.InnerText;
        if (node.Name == "NodeIndex")
          nodeIdx = node.InnerText;
        if (node.Name == "ParentNode")
          parent = node.InnerText;
        if (node.Name == "SubDirTVTable")
        {
          XmlNodeList subdirTable = node.ChildNodes;
          TreeNode parentNode = findParentNode(parent);
          // A reply for a node the tree no longer shows is dropped.
          if (parentNode == null)
            return;
          TreeNode selectNode = findSelectedNode(parentNode, nodeIdx, selectedNode);
          if (selectNode == null)
            return;
          TreeNodeCollection fileAndFolderCollectionSubDirs = selectNode.Nodes;
          // A node that already has children is left as is, so the same folders are not added a
          // second time.
          if (fileAndFolderCollectionSubDirs.Count > 0)
            return;
          // The node's text is used as the directory name to look up in the reply's table.
          PopulatesubDirs(selectNode.Text, fileAndFolderCollectionSubDirs, true, subdirTable);          
        }        
      }
    }

    /// <summary>
    /// Searches each top-level tree in turn, depth first; when several nodes share the text, the
    /// first one reached in pre-order is returned.
    /// </summary>
    public TreeNode findParentNode(string parent)
    {
      TreeNode ParentNode = null;
      TreeNodeCollection treeNodes = treeView.Nodes;
      for (int i = 0; i < treeNodes.Count; i++)
      {
        IsParent(treeNodes[i], parent, ref ParentNode);
        if (ParentNode != null)
          return ParentNode;
      }
      return null;
    }

    /// <summary>
    /// Apart from a direct match on node itself, the return value is null; callers read the result
    /// from ParentNode. An exception ends the search with null returned, and ParentNode keeps
    /// whatever it already held.
    /// </summary>
    public TreeNode IsParent(TreeNode node, string parent, ref TreeNode ParentNode)
    {
      try
      {
        if (node.Text == parent)
        {
          ParentNode = node;                
          return ParentNode;
        }       
        else
        {
          TreeNodeCollection treeSubNodes = node.Nodes;
          foreach (TreeNode subnode in treeSubNodes)
          {            
            // The return value is ignored; the result travels through ParentNode, and the walk
            // stops at the first match.
            IsParent(subnode, parent, ref ParentNode);            
            if (ParentNode != null)
              break;
          }
        }       
      }
      catch
      {
        return null;
      }
      return null;
    }

    /// <summary>
    /// Only the child at position idx is checked, and its text must also equal remoteselectednode.
    /// For example, with idx 2, the result is children[2] if its text is "docs" and the remote name
    /// is "docs"; otherwise it is null.
    /// </summary>
    public TreeNode findSelectedNode(TreeNode parentnode, string index, string remoteselectednode)
    {
      TreeNode selectedNode = null;
      // Throws FormatException when NodeIndex was absent or not numeric.
      int idx = Convert.ToInt32(index);
      TreeNodeCollection parentnodes = parentnode.Nodes;
      for (int i = 0; i < parentnodes.Count; i++)
      {
        if (i == idx)
        {
          if (parentnodes[i].Text == remoteselectednode)
          {
            selectedNode = parentnodes[i];
            return selectedNode;
          }
        }
      }
      // Null when the index is out of range or the text differs; the caller then drops the reply.
      return selectedNode;
    }
  }
}
