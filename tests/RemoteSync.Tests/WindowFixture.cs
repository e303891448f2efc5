using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using RemoteSync;
using Xunit;

namespace RemoteSync.Tests
{
    // The window as the program makes it; only the message box of kept files is recorded instead.
    public class TestForm : Form1
    {
        public ArrayList Warnings = ArrayList.Synchronized(new ArrayList());
        public TestForm(int port) : base(port) { }
        public override void PopWarningMsg(string msg) { Warnings.Add(msg); }
    }

    // One window with its Server for all window tests, connected to its own port.
    public class WindowFixture : IDisposable
    {
        public TestForm Form;
        public int Port;
        // The tests' folders, right under "/": what they make in it is two levels below the drive node.
        public string Base = "/rs-test-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public WindowFixture()
        {
            Directory.CreateDirectory(Path.Combine(Base, "rs-leaf", "sub"));
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            Port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            ManualResetEvent shown = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                Form = new TestForm(Port);
                Form.Shown += (s, e) => shown.Set();
                Application.Run(Form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.True(shown.WaitOne(120000), "window did not open");
            Set("txtRemoteMachine", "localhost");
            Set("txtRemotePort", Port.ToString());
        }

        public void Dispose()
        {
            Directory.Delete(Base, true);
            Ui(() => Form.Close());
        }

        // Runs on the window's thread; a window that hangs fails the test instead of stopping the run.
        public T Ui<T>(Func<T> f)
        {
            if (!Form.InvokeRequired)
                return f();
            IAsyncResult r = Form.BeginInvoke(f);
            Assert.True(r.AsyncWaitHandle.WaitOne(60000), "the window does not answer");
            return (T)Form.EndInvoke(r);
        }
        public void Ui(Action a) { Ui(() => { a(); return 0; }); }
        public T Find<T>(string name) where T : Control { return Ui(() => (T)Form.Controls.Find(name, true)[0]); }
        public void Set(string name, string text) { Ui(() => Find<Control>(name).Text = text); }
        public string Get(string name) { return Ui(() => Find<Control>(name).Text); }
        public void Click(string name) { Ui(() => Find<Button>(name).PerformClick()); }

        public bool WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 600; i++)
            {
                if (Ui(done))
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        // The node reached from the root through the given texts, or null.
        public TreeNode Node(string tree, params string[] texts)
        {
            return Ui(() =>
            {
                TreeNodeCollection nodes = Find<TreeView>(tree).Nodes;
                TreeNode node = null;
                foreach (string text in new[] { "My Computer" }.Concat(texts))
                {
                    node = nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == text);
                    if (node == null)
                        return null;
                    nodes = node.Nodes;
                }
                return node;
            });
        }

        // Connects, then selects the remote folder Base/name and waits for its files to be listed.
        public TreeNode OpenRemote(string name, int files)
        {
            Click("btnConnect");
            TreeNode node = null;
            Assert.True(WaitFor(() => (node = Node("tvRemote", "/", Path.GetFileName(Base), name)) != null), "remote tree lacks " + name);
            Set("statusBar", "");
            Ui(() => Find<TreeView>("tvRemote").SelectedNode = node);
            Assert.True(WaitFor(() => Find<ListBox>("lstRemoteFiles").Items.Count == files
                && Find<Control>("statusBar").Text == "Remote machine files loaded..."), "files not listed");
            return node;
        }
    }

    [CollectionDefinition("window")]
    public class WindowCollection : ICollectionFixture<WindowFixture> { }
}
