/*
 * Runs a background worker that takes queued command strings from a bounded pool and hands each to
 * the subclass's SendCommand, along with the current IP and WinXinType. AddCommand may be called
 * from any thread. The worker blocks in the pool until a command arrives, so sends happen one at a
 * time in queue order. Dispose stops the loop and aborts the worker.
 */
using System;
using System.Threading;

namespace Landanex
{
    public abstract class AbsCommandSender : IDisposable
    {
        private CommandPool<string> CmdPool;
        private Thread Worker;
        private bool IsWorking = true;
        /// <summary>
        /// Called only on the worker thread, one command at a time.
        /// </summary>
        protected abstract void SendCommand(string ip, string WinXinType, string cmd);

        public string IP { get; set; }
        public string WinXinType { get; set; }

        public AbsCommandSender()
        {
            CmdPool = new CommandPool<string>();
            IsWorking = true;
            Worker = new Thread(Work);
            Worker.IsBackground = true;
            Worker.Start();
        }

        public void AddCommand(string cmd)
        {
            CmdPool.Add(cmd);
        }

        private void Work()
        {
            try
            {
                while (IsWorking)
                {
                    string cmd = CmdPool.Get();
                    // IP is read at send time, so a command taken while IP is null or empty is
                    // discarded, and a command queued before IP changes goes to the new IP.
                    if (cmd != null && !string.IsNullOrEmpty(IP))
                    {
                        // A failed send drops that command only; the worker goes on to the next.
                        try
                        {
                            SendCommand(IP, WinXinType, cmd);
                        }
                        catch (Exception) { }
                    }
                }
            }
            catch (Exception){ }
        }

        public virtual void Dispose()
        {
            try
            {
                IsWorking = false;
                if (Worker != null && Worker.IsAlive)
                {
                    Worker.Abort();
                    Worker = null;
                }
            }
            catch (Exception) { }
        }
    }
}
