/*
 * Hands strings between threads: enQ enqueues under a lock on the queue and sets the event, and
 * deQ, finding the queue empty, resets the event and waits for the next enQ.
 */
using System;
using System.Collections;
using System.Threading;

namespace ClientForm
{
	public class BlockingQueue
	{
		// class variables
		private Queue blockingQ;
		private ManualResetEvent ev;
		private Boolean waitFlag = false;  

		public BlockingQueue()
		{
			// instance variables
			Queue q = new Queue();
			blockingQ = q;
			ev = new ManualResetEvent(false);
		}

		// methods

		public void enQ(string msg)
		{
			lock(blockingQ)
			{
				blockingQ.Enqueue(msg);
				ev.Set();
			}
		}

		public string deQ()
		{
			lock(blockingQ)
			{
				if(blockingQ.Count == 0)
				{
					ev.Reset();
					waitFlag = true;
				}
			}
			// Waiting outside the lock lets enQ take it and set the event.
			if(waitFlag)
				ev.WaitOne();

			waitFlag = false;

			string focus;
			lock(blockingQ)
			{
				focus = (string)blockingQ.Dequeue();
			}
			return focus;
		}
	}
}
