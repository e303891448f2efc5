/*
 * Module Operations:
 * ==================
 * Server keeps the window of this machine and listens on its port for
 * the messages of the other machine: ServerMsgHandler is registered as
 * "ServerMsgHandlerObject" on a TcpServerChannel.
 *
 * Public Interface:
 * =================
 *  Server(Form1 form, int port);
 *  GetServerForm();
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace RemoteSync
{
    public class Server
    {
        private static Form1 serverForm = null;
        private TcpServerChannel chan;

        public Server(Form1 form, int port)
        {
            serverForm = form;
            chan = new TcpServerChannel("server" + port.ToString(), port);
            ChannelServices.RegisterChannel(chan, false);
            // Each message gets a handler of its own, which finds the form through GetServerForm
            RemotingConfiguration.RegisterWellKnownServiceType(
                typeof(ServerMsgHandler), "ServerMsgHandlerObject", WellKnownObjectMode.SingleCall);
        }

        //Returns the window that the message handlers report to
        public static Form1 GetServerForm()
        {
            return serverForm;
        }
    }
}
