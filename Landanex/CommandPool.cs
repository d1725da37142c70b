/*
 * Bounded queue shared between producer threads calling Add and a consumer calling Get, guarded by
 * one lock and coordinated with Monitor wait and pulse.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Landanex
{
    public class CommandPool<T>
    {
        private int Max = 5;
        private readonly Queue<T> CommandList = new Queue<T>();
        private readonly object locker = new object(); // thread lock

        public CommandPool(int max = 5)
        {
            Max = max;
        }

        public void Add(T cmd)
        {
            try
            {
                Monitor.Enter(locker);
                // Oldest entries are dropped to make room: with Max 5 and a, b, c, d, e queued,
                // Add(f) removes a and the queue becomes b to f.
                while (CommandList.Count >= Max)
                {
                    CommandList.Dequeue();
                }
                CommandList.Enqueue(cmd);
                Monitor.PulseAll(locker);
            }
            catch (Exception) { }
            finally
            {
                Monitor.Exit(locker);
            }
        }

        public T Get()
        {
            // Stays default(T) if Dequeue throws, because the exception is swallowed; for strings
            // that is null.
            T cmd = default(T);
            try
            {
                Monitor.Enter(locker);
                if (CommandList.Count <= 0)
                {
                    // Blocks until an Add pulses, and the lock is released while waiting.
                    Monitor.Wait(locker);
                }
                cmd = CommandList.Dequeue();
                Monitor.PulseAll(locker);
            }
            catch (Exception) { }
            finally
            {
                Monitor.Exit(locker);
            }
            return cmd;
        }
    }
}
