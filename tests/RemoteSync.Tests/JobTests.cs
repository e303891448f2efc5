/*
 * Drives the one shared window of WindowFixture through its controls, the way a user would. The
 * remote machine is set to localhost and the window's own port, so every request goes out through
 * Client to the window's own Server, and the reply comes back to the same window. Each test makes
 * its folders under F.Base and blanks the status bar or label it will watch. It then polls with
 * WaitFor until the expected text or file appears, giving up after 600 tries 100 ms apart. Tests
 * in the "window" collection share the fixture and run one after another, so each must leave the
 * window usable for the next.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ClientForm;
using Xunit;

namespace RemoteSync.Tests
{
    // Each job from the window, with the window connected to its own Server.
    [Collection("window")]
    public class JobTests
    {
        private WindowFixture F;
        public JobTests(WindowFixture fixture) { F = fixture; }

        /// <summary>
        /// Makes F.Base/name with each file holding the text "name/file", so files of different
        /// folders never have the same content.
        /// </summary>
        private string Folder(string name, params string[] files)
        {
            string dir = Path.Combine(F.Base, name);
            Directory.CreateDirectory(dir);
            foreach (string file in files)
                File.WriteAllText(Path.Combine(dir, file), name + "/" + file);
            return dir;
        }

        /// <summary>
        /// True only when b exists and holds the same bytes as a; a must exist, or ReadAllBytes
        /// throws.
        /// </summary>
        private static bool Same(string a, string b)
        {
            return File.Exists(b) && File.ReadAllBytes(a).SequenceEqual(File.ReadAllBytes(b));
        }

        [Fact]
        public void Start_shows_local_tree_and_listens()
        {
            // Base sits right under "/", so its node is two levels below My Computer; the
            // TcpClient proves the Server listens on F.Port.
            Assert.NotNull(F.Node("tvLocal", "/", Path.GetFileName(F.Base)));
            using (TcpClient c = new TcpClient("localhost", F.Port))
                Assert.True(c.Connected);
            Assert.NotNull(F.Find<StatusBar>("statusBar"));
            Assert.NotNull(F.Find<ProgressBar>("progressBar"));
            Assert.StartsWith("Service time", F.Get("lblServiceTime"));
        }

        [Fact]
        public void Connect_fills_remote_tree()
        {
            // The tree and status are blanked first, so the wait can only succeed on a fresh
            // reply.
            F.Ui(() => F.Find<TreeView>("tvRemote").Nodes.Clear());
            F.Set("statusBar", "");
            F.Click("btnConnect");
            Assert.True(F.WaitFor(() => F.Get("statusBar") == "Remote machine directory loaded..."));
            Assert.NotNull(F.Node("tvRemote", "/"));
        }

        [Fact]
        public void Open_remote_folder_adds_subfolders_and_lists_files()
        {
            string dir = Folder("rs-open", "a.txt", "b.txt");
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            // OpenRemote returns once both files are listed and the status says the files were
            // loaded.
            TreeNode node = F.OpenRemote("rs-open", 2);
            Assert.Equal(new[] { "sub" }, F.Ui(() => node.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
            string[] listed = F.Ui(() => F.Find<ListBox>("lstRemoteFiles").Items.Cast<string>().ToArray());
            // Entries are full paths that exist on disk; only their file names are compared, in
            // sorted order.
            Assert.Equal(new[] { "a.txt", "b.txt" }, listed.Select(Path.GetFileName).OrderBy(n => n));
            Assert.All(listed, f => Assert.True(File.Exists(f), f));

            // Opened again: its reply adds nothing
            F.Ui(() => F.Find<TreeView>("tvRemote").SelectedNode = node.Parent);
            // The parent is selected first so that selecting node again raises AfterSelect and
            // sends a second request; its reply must leave the one subfolder as it is.
            F.Set("statusBar", "");
            F.Ui(() => F.Find<TreeView>("tvRemote").SelectedNode = node);
            Assert.True(F.WaitFor(() => F.Get("statusBar") == "Remote machine files loaded..."));
            Assert.Equal(1, F.Ui(() => node.Nodes.Count));

            // A reply for a folder the tree does not show changes nothing
            F.Ui(() => F.Form.genremoteFiles(new XmlMsgHandler().formTVSelectReplyMsg("rs-gone", new ArrayList(), new Hashtable(), "localhost", "1", "0", "rs-nowhere")));
            // A reply naming a folder absent from the tree leaves the node's children as they
            // were.
            Assert.Equal(1, F.Ui(() => node.Nodes.Count));
        }

        private static int CountNodes(TreeNodeCollection nodes)
        {
            // Each node counts one, plus all the nodes below it.
            return nodes.Cast<TreeNode>().Sum(n => 1 + CountNodes(n.Nodes));
        }

        [Fact]
        public void Open_local_folder_adds_subfolders_once_and_shows_path()
        {
            TreeNode leaf = F.Node("tvLocal", "/", Path.GetFileName(F.Base), "rs-leaf");
            TreeView tv = F.Find<TreeView>("tvLocal");
            // The fixture made rs-leaf with one subfolder, sub, which the tree does not show until
            // rs-leaf is selected, so the whole tree grows by exactly one node.
            int before = F.Ui(() => CountNodes(tv.Nodes));
            F.Ui(() => tv.SelectedNode = leaf);
            Assert.Equal(Path.Combine(F.Base, "rs-leaf"), F.Get("txtLocalFolder"));
            Assert.Equal(new[] { "sub" }, F.Ui(() => leaf.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
            Assert.Equal(before + 1, F.Ui(() => CountNodes(tv.Nodes)));
        }

        [Fact]
        public void Push_writes_files_and_keeps_newer_copies()
        {
            string src = Folder("rs-push", "a.txt", "README");
            // All 256 byte values, to check that a binary file arrives byte for byte.
            File.WriteAllBytes(Path.Combine(src, "bin.dat"), Enumerable.Range(0, 256).Select(i => (byte)i).ToArray());
            string dst = Folder("rs-push-to");
            F.Set("txtLocalFolder", src);
            F.Set("txtLocalPattern", "*.*");
            F.Set("txtRemoteFolder", dst);
            F.Set("statusBar", "");
            F.Click("btnPush");
            Assert.True(F.WaitFor(() => F.Get("statusBar") == "Synchronization completed..."));
            foreach (string name in new[] { "a.txt", "README", "bin.dat" })
                Assert.True(Same(Path.Combine(src, name), Path.Combine(dst, name)), name);

            string there = Path.Combine(dst, "a.txt");
            File.WriteAllText(there, "newer");
            // The copy there is made a day newer, so the second push must keep it and report a.txt
            // among the kept files.
            File.SetLastWriteTimeUtc(there, DateTime.UtcNow.AddDays(1));
            // Cleared so the wait sees only the warning of this push.
            F.Form.Warnings.Clear();
            F.Click("btnPush");
            Assert.True(F.WaitFor(() => F.Form.Warnings.Count > 0));
            Assert.Contains("a.txt", (string)F.Form.Warnings[0]);
            Assert.Equal("newer", File.ReadAllText(there));
        }

        [Fact]
        public void Messages_queued_together_are_all_sent()
        {
            // A tree request waits in the queue; the push goes with it (two pushes at once would share ReceivedFile.txt).
            string to = Folder("rs-queue");
            string port = F.Port.ToString();
            Hashtable files = new Hashtable();
            // The key has the push format name#time; the value is the Base64 text of "queued".
            files["a.txt#" + DateTime.UtcNow.ToString()] = Convert.ToBase64String(Encoding.UTF8.GetBytes("queued"));
            XmlMsgHandler handler = new XmlMsgHandler();
            BlockingQueue q = new BlockingQueue();
            // A tree request waits in the queue before SendMsg is called with the push; both
            // results are awaited below.
            q.enQ(handler.genTVReqMessage("localhost", port));
            F.Ui(() => F.Find<TreeView>("tvRemote").Nodes.Clear());
            Client client = new Client(F.Form, "localhost", port);
            client.SetUpChannelToServer();
            client.ActivateRemoteObject();
            // SendMsg runs on its own thread so that, with Join, a call that never returns fails
            // the test after 30 seconds instead of hanging the run.
            Thread send = new Thread(() => client.SendMsg(handler.formLocalFilePushReq(to, files, "localhost", port), q));
            send.IsBackground = true;
            send.Start();
            Assert.True(send.Join(30000), "SendMsg does not return");
            Assert.True(F.WaitFor(() => File.Exists(Path.Combine(to, "a.txt")) && F.Node("tvRemote", "/") != null));
        }

        [Fact]
        public void Push_from_an_empty_folder_field_says_why_and_keeps_the_window()
        {
            F.Set("txtLocalFolder", "");
            // BeginInvoke is used instead of Click because the error box blocks the window's
            // thread until it is closed, and Ui would wait on it. The box is then found as the
            // open form other than the window.
            F.Form.BeginInvoke((Action)(() => F.Find<Button>("btnPush").PerformClick()));
            Form box = null;
            Assert.True(F.WaitFor(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != F.Form)) != null));
            F.Ui(() => box.Close());
            // Once the box is closed, only the main window remains open.
            Assert.True(F.WaitFor(() => Application.OpenForms.Count == 1));
        }

        [Fact]
        public void Pull_by_pattern_brings_matching_files()
        {
            string src = Folder("rs-pull", "a.txt", "b.txt", "c.dat");
            string dst = Folder("rs-pull-to", "a.txt");
            // The local a.txt is dated 2000, older than the source, so the pull must replace it;
            // c.dat does not match *.txt and must stay away.
            File.SetLastWriteTimeUtc(Path.Combine(dst, "a.txt"), new DateTime(2000, 1, 1));
            F.Set("txtRemoteFolder", src);
            F.Set("txtRemotePattern", "*.txt");
            F.Set("txtLocalFolder", dst);
            F.Set("statusBar", "");
            F.Click("btnPull");
            Assert.True(F.WaitFor(() => F.Get("statusBar") == "Synchronization completed..."));
            Assert.True(Same(Path.Combine(src, "a.txt"), Path.Combine(dst, "a.txt")));
            Assert.True(Same(Path.Combine(src, "b.txt"), Path.Combine(dst, "b.txt")));
            Assert.False(File.Exists(Path.Combine(dst, "c.dat")));
        }

        [Fact]
        public void Pull_selected_brings_only_selected_and_shows_service_time()
        {
            string src = Folder("rs-select", "x.txt", "y.txt");
            string dst = Folder("rs-select-to");
            F.OpenRemote("rs-select", 2);
            F.Ui(() =>
            {
                ListBox list = F.Find<ListBox>("lstRemoteFiles");
                // Selects only the entry whose path ends with y.txt.
                list.SetSelected(list.Items.Cast<string>().ToList().FindIndex(f => f.EndsWith("y.txt")), true);
            });
            F.Set("txtRemoteFolder", src);
            F.Set("txtLocalFolder", dst);
            // Blanked so that the match below proves a fresh service time.
            F.Set("lblServiceTime", "");
            F.Set("statusBar", "");
            F.Click("btnPullSelected");
            Assert.True(F.WaitFor(() => F.Get("statusBar") == "Synchronization completed..."));
            Assert.True(Same(Path.Combine(src, "y.txt"), Path.Combine(dst, "y.txt")));
            Assert.False(File.Exists(Path.Combine(dst, "x.txt")));
            Assert.Matches(new Regex(@"\d+ microseconds"), F.Get("lblServiceTime"));
        }

        [Fact]
        public void Save_profile_writes_action_list_and_shows_it()
        {
            F.Set("txtLocalFolder", "/here");
            F.Set("txtLocalPattern", "*.cs");
            F.Set("txtRemoteFolder", "/there");
            F.Set("txtRemotePattern", "*.txt");
            // Index 1 is Pull, so the direction stored for the remote machine must be Push.
            F.Ui(() => F.Find<ComboBox>("cmbDirection").SelectedIndex = 1);
            F.Click("btnSaveProfile");
            XmlDocument doc = new XmlDocument();
            // The action list lands in localhost.xml in the working folder, after the remote
            // machine's name; it is deleted once loaded.
            doc.Load("localhost.xml");
            File.Delete("localhost.xml");
            Assert.Equal("localhost", doc.SelectSingleNode("/ActionList/RemotemachineName").InnerText);
            Assert.Equal("/here", doc.SelectSingleNode("//LocalMachine/@Path").Value);
            Assert.Equal("*.cs", doc.SelectSingleNode("//LocalMachine/@filePattern").Value);
            Assert.Equal("/there", doc.SelectSingleNode("//RemoteMachine/@Path").Value);
            Assert.Equal("*.txt", doc.SelectSingleNode("//RemoteMachine/@filePattern").Value);
            Assert.Equal("Pull", doc.SelectSingleNode("//DirectionforLocMachine").InnerText);
            Assert.Equal("Push", doc.SelectSingleNode("//DirectionforRemMachine").InnerText);
            Assert.Contains("Profile : localhost", F.Get("lblProfiles"));
            Assert.Contains("localhost.xml", F.Get("lblProfiles"));
        }
    }
}
