/*
 * Module Operations:
 * ==================
 * HiResTimer measures the time a piece of work takes, in microseconds.
 * ServerMsgHandler times the serving of a manual file pull with it.
 *
 * Public Interface:
 * =================
 *  Start();
 *  Stop();
 *  ElapsedMicroseconds
 */
using System;
using System.Diagnostics;

namespace HRTimer
{
    public class HiResTimer
    {
        private Stopwatch watch = new Stopwatch();

        //Starts timing afresh
        public void Start()
        {
            watch.Reset();
            watch.Start();
        }

        //Stops timing; ElapsedMicroseconds then holds the time from Start to Stop
        public void Stop()
        {
            watch.Stop();
        }

        public ulong ElapsedMicroseconds
        {
            get { return (ulong)(watch.ElapsedTicks * 1000000 / Stopwatch.Frequency); }
        }
    }
}
