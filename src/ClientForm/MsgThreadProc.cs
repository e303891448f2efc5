using System;

namespace ClientForm
{
	/// <summary>
	/// MsgThreadProc runs on its own thread and puts one message, then "quit",
	/// on the queue that Client.SendMsg drains.
	/// </summary>
	public class MsgThreadProc
	{
		private BlockingQueue Q;
		private string msg;

		public MsgThreadProc(BlockingQueue queue, string message)
		{
			Q = queue;
			msg = message;
		}

		public void EnQProc()
		{
			Q.enQ(msg);
			Q.enQ("quit");
		}
	}
}
