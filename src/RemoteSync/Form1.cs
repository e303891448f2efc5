/*
 * Module Operations:
 * ==================
 * The window of RemoteSync. It shows the local folder tree and, once
 * connected, the remote machine's tree; it sends the requests of the user
 * to the other machine and shows what comes back:
 *   a) Connect: the remote machine's folder tree
 *   b) Selecting a remote folder: its subfolders and its files
 *   c) Selecting a local folder: its subfolders and its path
 *   d) Push of local files, Pull by pattern and Pull of selected files
 *   e) Storing an action list (profile) for the remote machine
 *
 * Public Interface:
 * =================
 *  Form1(int port);
 *  PostMsg(string msg, string machine, string port);
 *  genRemTreeView(string msg);
 *  genremoteFiles(string msg);
 *  PopWarningMsg(string msg);
 *  updateStatus(string msg);
 *  updateProgress();
 *  ServiceTime(string msg);
 *
 * Maintanence:
 * ============
 * Required Files:
 *   Server.cs, ServerMsgHandler.cs, Client.cs, XmlMsgHandler.cs,
 *   PopTreeView.cs, TreeViewProc.cs, XMLStore.cs, FileEncoder.cs
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using ClientForm;
using Project4Helpers;

namespace RemoteSync
{
    /// <summary>
    /// The window both sends requests and shows answers. Server keeps it in a static field that
    /// GetServerForm returns, and the public methods from PostMsg to ServiceTime change its
    /// controls. TestForm in the tests overrides only PopWarningMsg.
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// Kept as text because it goes into the title and into every request as the reply port;
        /// OnLoad turns it back into a number for Server.
        /// </summary>
        private string localPort;
        /// <summary>
        /// Null until OnLoad; the constructor does not start listening.
        /// </summary>
        private Server server = null;
        private PopTreeView localPop;
        /// <summary>
        /// Wraps the remote tree, which stays empty until a Connect reply fills it.
        /// </summary>
        private PopTreeView remPop;
        private XmlMsgHandler msgHandler = new XmlMsgHandler();
        private XmlStore store = new XmlStore();

        private TreeView tvLocal;
        private TreeView tvRemote;
        private ImageList imageList;
        private TextBox txtLocalMachine;
        private TextBox txtRemoteMachine;
        private TextBox txtRemotePort;
        private Button btnConnect;
        private TextBox txtLocalFolder;
        private TextBox txtLocalPattern;
        private TextBox txtRemoteFolder;
        private TextBox txtRemotePattern;
        private ListBox lstRemoteFiles;
        private Button btnPush;
        private Button btnPull;
        private Button btnPullSelected;
        private ComboBox cmbDirection;
        private Button btnSaveProfile;
        private Label lblProfiles;
        private ProgressBar progressBar;
        private Label lblServiceTime;
        private StatusBar statusBar;

        public Form1(int port)
        {
            localPort = port.ToString();
            // Must come first: the lines below use txtLocalMachine, tvLocal and tvRemote, which
            // are null until it has run.
            InitializeComponent();
            Text = "RemoteSync - port " + localPort;
            // This host name is sent as the reply machine in every request built below.
            txtLocalMachine.Text = Dns.GetHostName();
            localPop = new PopTreeView(tvLocal);
            localPop.dispTreeView();
            remPop = new PopTreeView(tvRemote);
        }

        /*----< The server starts once the window has its handle, which the replies are invoked on >----*/
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            server = new Server(this, Convert.ToInt32(localPort));
        }

        /// <summary>
        /// Builds every control in code at fixed pixel positions; the Name given to each control is
        /// what the tests look it up by.
        /// </summary>
        private void InitializeComponent()
        {
            imageList = new ImageList();
            imageList.Images.Add(iconOf(Color.SteelBlue));   // 0: My Computer
            imageList.Images.Add(iconOf(Color.Goldenrod));   // 1: drive or folder
            imageList.Images.Add(iconOf(Color.Orange));      // 2: selected drive or folder

            txtLocalMachine = addField("txtLocalMachine", "Local machine:", 10, 10, "");
            tvLocal = addTree("tvLocal", 10, 40);
            tvLocal.AfterSelect += new TreeViewEventHandler(tvLocal_AfterSelect);
            txtLocalFolder = addField("txtLocalFolder", "Local folder:", 10, 400, "");
            txtLocalPattern = addField("txtLocalPattern", "Local pattern:", 10, 430, "*.*");

            txtRemoteMachine = addField("txtRemoteMachine", "Remote machine:", 450, 10, "");
            txtRemotePort = addField("txtRemotePort", "Port:", 450, 40, "");
            btnConnect = addButton("Connect", 760, 38, new EventHandler(btnConnect_Click));
            tvRemote = addTree("tvRemote", 450, 70);
            tvRemote.Height = 200;
            tvRemote.AfterSelect += new TreeViewEventHandler(tvRemote_AfterSelect);
            lstRemoteFiles = new ListBox();
            lstRemoteFiles.Name = "lstRemoteFiles";
            lstRemoteFiles.SetBounds(450, 280, 420, 110);
            lstRemoteFiles.SelectionMode = SelectionMode.MultiExtended;
            Controls.Add(lstRemoteFiles);
            txtRemoteFolder = addField("txtRemoteFolder", "Remote folder:", 450, 400, "");
            txtRemotePattern = addField("txtRemotePattern", "Remote pattern:", 450, 430, "*.*");

            btnPush = addButton("Push", 10, 470, new EventHandler(btnPush_Click));
            btnPull = addButton("Pull", 110, 470, new EventHandler(btnPull_Click));
            btnPullSelected = addButton("Pull selected", 210, 470, new EventHandler(btnPullSelected_Click));
            cmbDirection = new ComboBox();
            cmbDirection.Name = "cmbDirection";
            cmbDirection.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbDirection.Items.AddRange(new object[] { "Push", "Pull" });
            cmbDirection.SelectedIndex = 0;
            cmbDirection.SetBounds(450, 472, 90, 24);
            Controls.Add(cmbDirection);
            btnSaveProfile = addButton("Save profile", 550, 470, new EventHandler(btnSaveProfile_Click));
            lblProfiles = new Label();
            lblProfiles.Name = "lblProfiles";
            lblProfiles.SetBounds(450, 505, 420, 60);
            Controls.Add(lblProfiles);

            progressBar = new ProgressBar();
            progressBar.Name = "progressBar";
            progressBar.SetBounds(10, 510, 300, 20);
            progressBar.Step = 10;
            Controls.Add(progressBar);
            lblServiceTime = new Label();
            lblServiceTime.Name = "lblServiceTime";
            lblServiceTime.Text = "Service time:";
            lblServiceTime.SetBounds(10, 540, 300, 20);
            Controls.Add(lblServiceTime);
            statusBar = new StatusBar();
            statusBar.Name = "statusBar";
            statusBar.Text = "Ready";
            Controls.Add(statusBar);

            ClientSize = new Size(880, 600);
        }

        /// <summary>
        /// Draws a 16x16 bitmap with a 12x10 coloured block at (2,3); the order of the three Add
        /// calls gives the image indexes noted beside them.
        /// </summary>
        private Bitmap iconOf(Color color)
        {
            Bitmap bmp = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(bmp))
                g.FillRectangle(new SolidBrush(color), 2, 3, 12, 10);
            return bmp;
        }

        /// <summary>
        /// Puts a 110-pixel label at (x, y+3) and a 190-pixel text box at x+115, so a field ends at
        /// x+305. For the port field at x=450 that is 755, just left of Connect at 760.
        /// </summary>
        private TextBox addField(string name, string caption, int x, int y, string text)
        {
            Label lbl = new Label();
            lbl.Text = caption;
            lbl.SetBounds(x, y + 3, 110, 20);
            Controls.Add(lbl);
            TextBox txt = new TextBox();
            txt.Name = name;
            txt.Text = text;
            txt.SetBounds(x + 115, y, 190, 24);
            Controls.Add(txt);
            return txt;
        }

        private Button addButton(string text, int x, int y, EventHandler click)
        {
            Button btn = new Button();
            // Spaces are dropped from the caption, so "Pull selected" gets the Name
            // "btnPullselected".
            btn.Name = "btn" + text.Replace(" ", "");
            btn.Text = text;
            btn.SetBounds(x, y, 95, 26);
            btn.Click += click;
            Controls.Add(btn);
            return btn;
        }

        private TreeView addTree(string name, int x, int y)
        {
            TreeView tv = new TreeView();
            tv.Name = name;
            tv.ImageList = imageList;
            // Keeps the selected node highlighted when focus moves elsewhere, so the chosen folder
            // stays visible while the buttons are used.
            tv.HideSelection = false;
            tv.SetBounds(x, y, 420, 350);
            Controls.Add(tv);
            return tv;
        }

        [STAThread]
        static void Main(string[] args)
        {
            // The port is 8080 when no argument is given; a non-numeric first argument makes
            // Convert.ToInt32 throw before the window opens.
            int port = 8080;
            if (args.Length > 0)
                port = Convert.ToInt32(args[0]);
            Application.Run(new Form1(port));
        }

        /*----< Sends a message to the server of the given machine and port >----*/
        public void PostMsg(string msg, string machine, string port)
        {
            // A new Client is made per message. When ActivateRemoteObject returns false, nothing
            // is sent and PostMsg returns without a word. Each call passes a fresh, empty
            // BlockingQueue to SendMsg.
            Client client = new Client(this, machine, port);
            client.SetUpChannelToServer();
            if (client.ActivateRemoteObject())
                client.SendMsg(msg, new BlockingQueue());
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            // Asks for the remote folder tree, giving this machine's name and port as the place to
            // answer.
            PostMsg(msgHandler.genTVReqMessage(txtLocalMachine.Text, localPort), txtRemoteMachine.Text, txtRemotePort.Text);
        }

        /*----< Fills the remote tree anew from a TreeViewReply >----*/
        public void genRemTreeView(string msg)
        {
            // Cleared first so that a second Connect replaces the tree rather than adding a second
            // copy of it.
            tvRemote.Nodes.Clear();
            remPop.dispRemTreeView(msg);
        }

        private void tvRemote_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode node = e.Node;
            if (node.Parent == null)   // "My Computer" is no folder
                return;
            // Sends the node's text, its index among its siblings and its parent's text; for a
            // drive node, the parent text is the root's.
            PostMsg(msgHandler.formTVSelectRequest(node.Text, txtLocalMachine.Text, localPort, node.Index, node.Parent.Text),
                txtRemoteMachine.Text, txtRemotePort.Text);
        }

        /*----< Lists the files of a TreeViewSelectReply and adds its folders under the selected node >----*/
        public void genremoteFiles(string msg)
        {
            string dir = "", machine = "", port = "";
            // Cleared first so the list shows only the folder of the latest reply; the strings
            // added here are what btnPullSelected_Click later sends back.
            lstRemoteFiles.Items.Clear();
            foreach (string file in msgHandler.getRemotePullInfo(msg, ref dir, ref machine, ref port))
                lstRemoteFiles.Items.Add(file);
            remPop.ProcessTVSelectReply(msg);
        }

        private void tvLocal_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode node = e.Node;
            if (node.Parent == null)
                return;
            string path = localPath(node);
            txtLocalFolder.Text = path;
            // Subfolders are read only for a node with no children yet, so selecting the same
            // folder again adds nothing.
            if (node.Nodes.Count == 0)
                localPop.PopFolders(node, path, node.Nodes, true);
        }

        /*----< The drive node's text joined with the folder names below it >----*/
        private string localPath(TreeNode node)
        {
            // A node right below the root is a drive and gives its own text; below that, names are
            // joined with Path.Combine. Example: "/" then "rs-test-x" then "rs-leaf" gives
            // "/rs-test-x/rs-leaf".
            if (node.Parent.Parent == null)
                return node.Text;
            return Path.Combine(localPath(node.Parent), node.Text);
        }

        private void btnPush_Click(object sender, EventArgs e)
        {
            // Keys are the file name, "#" and the UTC last-write time as text; the value is what
            // FileEncoder.ReadFile returns for the file.
            Hashtable files = new Hashtable();
            FileEncoder enc = new FileEncoder();
            try
            {
                // An empty or missing folder, or a bad pattern, makes GetFiles throw; the catch
                // shows the message and returns before anything is sent.
                foreach (string f in Directory.GetFiles(txtLocalFolder.Text, txtLocalPattern.Text))
                    files[Path.GetFileName(f) + "#" + File.GetLastWriteTimeUtc(f).ToString()] = enc.ReadFile(f);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); return; }
            PostMsg(msgHandler.formLocalFilePushReq(txtRemoteFolder.Text, files, txtLocalMachine.Text, localPort),
                txtRemoteMachine.Text, txtRemotePort.Text);
        }

        private void btnPull_Click(object sender, EventArgs e)
        {
            // Pull by pattern: the remote folder and pattern say what to fetch, and the local
            // folder says where it goes.
            PostMsg(msgHandler.formRemoteFilePullReq(txtRemoteFolder.Text, txtRemotePattern.Text, txtLocalFolder.Text, txtLocalMachine.Text, localPort),
                txtRemoteMachine.Text, txtRemotePort.Text);
        }

        private void btnPullSelected_Click(object sender, EventArgs e)
        {
            // Copies the selected entries, which are the strings genremoteFiles listed; with
            // nothing selected, an empty list is still sent.
            ArrayList selected = new ArrayList(lstRemoteFiles.SelectedItems);
            PostMsg(msgHandler.formManualRemoteFilePullReq(txtRemoteFolder.Text, selected, txtLocalFolder.Text, txtLocalMachine.Text, localPort),
                txtRemoteMachine.Text, txtRemotePort.Text);
        }

        private void btnSaveProfile_Click(object sender, EventArgs e)
        {
            string here = (string)cmbDirection.SelectedItem;
            // Picks the other of the two directions: 1 - index maps 0 to 1 and 1 to 0, so choosing
            // Pull here stores Push for the remote machine.
            string there = (string)cmbDirection.Items[1 - cmbDirection.SelectedIndex];
            // Stored under the remote machine's text; for the machine localhost, the tests find
            // the result in localhost.xml.
            store.storeActionlist(txtRemoteMachine.Text, txtLocalFolder.Text, txtLocalPattern.Text,
                txtRemoteFolder.Text, txtRemotePattern.Text, here, there);
            lblProfiles.Text = store.displayActionList();
        }

        /*----< Names the files that were kept because their copy was newer >----*/
        public virtual void PopWarningMsg(string msg)
        {
            // Null, empty or whitespace-only text shows no box.
            if (msg == null || msg.Trim().Length == 0)
                return;
            // MessageBox.Show blocks until the box is closed; TestForm overrides this method to
            // record msg instead.
            MessageBox.Show("These files were kept, as their copy is newer:" + msg, "RemoteSync");
        }

        public void updateStatus(string msg)
        {
            statusBar.Text = msg;
        }

        public void updateProgress()
        {
            // Advances by Step, set to 10 above; with the default range of 0 to 100, ten calls
            // fill the bar and later calls leave it full.
            progressBar.PerformStep();
        }

        public void ServiceTime(string msg)
        {
            // msg is shown as given; the tests expect digits followed by " microseconds".
            lblServiceTime.Text = "Service time: " + msg + " microseconds";
        }
    }
}
