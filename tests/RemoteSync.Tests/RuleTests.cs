/*
 * Checks three rules without the window: how a file key splits back into name and time, that a
 * message declaring an ANSI code page keeps its non-ASCII text, and which node findParentNode
 * returns when two nodes share a text.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace RemoteSync.Tests
{
    public class RuleTests
    {
        [Theory]
        [InlineData("README")]
        [InlineData("a.txt")]
        [InlineData("a#b.txt")]
        public void File_key_gives_name_and_time(string name)
        {
            // The time text comes from DateTime.ToString in the current culture; the name
            // "a#b.txt" holds a '#' of its own and must still come back whole.
            string time = new DateTime(2026, 12, 13, 14, 5, 6).ToString();
            XmlMsgHandler handler = new XmlMsgHandler();
            Assert.Equal(name, handler.getfileName(name + "#" + time));
            Assert.Equal(time, handler.getfileTime(name + "#" + time));
        }

        [Fact]
        public void Message_naming_an_ANSI_code_page_keeps_its_non_ASCII_text()
        {
            string msg = "<?xml version=\"1.0\" encoding=\"Windows-1252\"?><Message><Type>\u00d6l-M\u00fchle</Type></Message>";
            Assert.Equal("\u00d6l-M\u00fchle", new XmlMsgHandler().msgParser(msg));
        }

        [Fact]
        public void Parent_found_by_text_is_the_first_in_depth_first_order()
        {
            TreeView tv = new TreeView();
            TreeNode first = new TreeNode("tmp");
            TreeNode var = new TreeNode("var");
            var.Nodes.Add(new TreeNode("tmp"));
            TreeNode root = new TreeNode("My Computer");
            root.Nodes.AddRange(new[] { first, var });
            tv.Nodes.Add(root);
            // Both nodes are called tmp; the one directly under the root comes before var, so it
            // is met first and must be returned.
            Assert.Same(first, new PopTreeView(tv).findParentNode("tmp"));
        }
    }
}
