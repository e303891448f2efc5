using System;
using System.Threading;
using System.Text;

using System.IO;
using System.Collections;


namespace RemoteSync
{
	using System.Runtime.Remoting;
	using System.Runtime.Remoting.Channels;
	using System.Runtime.Remoting.Channels.Tcp;
	using ClientForm;  // BlockingQueue is present in ClientForm
	using System.Windows.Forms;   // Required for implementing Message Boxes


	///<summary>
	//////// Client Class is written to facilitate a connection between Client and Server.
	///////It facilitates the transfer of Messages and Files between both sides
	/////</summary>
	public class Client
	{
		private static int count = 0;
		ServerMsgHandler proxy;
		private string _machine;
		private string _port;
	
		Form1 UIForm = null;
		private TcpClientChannel chan = null;
        /// <summary>
        /// constructor for the Client class, which gets input from Object in Form1
        /// while creating an instance in UI, Parameters,form,Machine and Port are passed
        /// </summary>
        /// <param name="form">Object of ClientForm1</param>
        /// <param name="machine"></param>
        /// <param name="port"></param>
		public Client(Form1 form, string machine, string port)
		{
			UIForm = form;
			_machine = machine;
			_port = port;
		}
        /// <summary>
        /// Generic Function which lets any Client or code to create a 
        /// communication channel between Server and Client in remote Synchronization
        /// </summary>
		public void SetUpChannelToServer()
		{
			// The counter is shared by all clients, so channels are named sender1, sender2 and so
			// on, because registering two channels with the same name throws.
			count++;
			string uri = "sender" + count.ToString();
			chan = new TcpClientChannel(uri, new BinaryClientFormatterSinkProvider());
			ChannelServices.RegisterChannel(chan);
		}
        /// <summary>
        /// ActivateRemoteObject obtains the proxy for the server's message handler
        /// through which messages are sent to the Server
        /// </summary>
        /// <returns></returns> 
		public bool ActivateRemoteObject()
		{
			string machAndPort = _machine + ":" + _port;
			string URL = "tcp://" + machAndPort + "/ServerMsgHandlerObject";
				proxy = (ServerMsgHandler) Activator.GetObject(
				typeof(ServerMsgHandler), 
				URL);  // Reference for Remote Object
			if(proxy == null)
				return false;
			return true;
		}
        /// <summary>
        /// This functions lets you to send Requests and Messages from Client to Server.
        /// It is done by the blocking queue through the method of making the Multithreaded
        /// Messages to get passed
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="Q"></param>
        /// <returns></returns>
		public bool SendMsg(string msg ,BlockingQueue Q)
		{
			
            
			
			// Returns false if any step here throws; failures inside the sender threads are not
			// seen by this method.
			try{

           

				BlockingQueue sendQ = new BlockingQueue();
				sendQ = Q; // Client's Blocking Queue is moved into the Sender Queue
				string enMsg = "";
				// The producer thread fills the same queue this loop drains, and the loop ends
				// only when it dequeues "quit", which is never sent.
				MsgThreadProc msgEn = new MsgThreadProc(sendQ ,msg); // Message Thread is created and passed the message
				Thread msgT = new Thread(new ThreadStart(msgEn.EnQProc)); // Thread is wrapped with the Message Passed
				msgT.Start();

				// Seperate Sender is created to pass each messages
				// Client is interested in Multiple Messages
				while ((enMsg = sendQ.deQ()) != "quit")
				{
					EncodeMsg(ref enMsg);
					// Each message goes out on its own thread, so messages can reach the server in
					// any order.
					Sender msgSender = new Sender(proxy, enMsg);
					Thread msgSendT = new Thread(new ThreadStart(msgSender.threadProc));
					msgSendT.Start();
				}


			}
			catch
			{
				return false;
			}
			
			return true;
		}

	
		/// <summary>
		/// EncodeMessage is the basic function to encode the content in form of string to b64 format 
		/// which gives us a string that is easy to decode on Receiver's side..
		/// </summary>
		/// <param name="msg"></param>
		public void EncodeMsg(ref string msg)
		{
			Byte[] bytes;
			 UTF8Encoding uenc = new UTF8Encoding();
			 bytes = uenc.GetBytes(msg);
			 // For example "hi" becomes the UTF-8 bytes 0x68 0x69 and then the Base64 text "aGk=".
			 string b64Msg = Convert.ToBase64String(bytes, 0, bytes.Length);
			msg = b64Msg;
		}


	}

	internal class Sender
	{
		ServerMsgHandler _proxy;
		string _msg;
		public Sender(ServerMsgHandler proxy, string msg)
		{
			_proxy = proxy;
			_msg = msg;
		}

		public void threadProc()
		{

			// A blocking remote call; this thread ends when the server returns or the call throws.
			_proxy.AcceptMsg(_msg);
		}
   }
} // -----End of the Client Class and Client File--------
