/*
 * Owns one block of unmanaged memory from NativeMethods.Allocate and exposes it from a movable
 * Front offset, so callers have headroom before the visible bytes. Setting Length grows the block
 * when needed, and Preserve decides whether a regrow keeps the old contents. Close, Dispose and
 * the finalizer all release the block at most once, and the disposed flag tracks whether that has
 * happened.
 */
using System;

namespace ZaldeZa.Media
{
	public partial class Buffer : IDisposable
	{
		private unsafe byte* data;
		private int capacity;
		private int length;
		/// <summary>
		/// Offset of the visible data inside the block. The bytes before it are headroom that
		/// callers may write into just below Data.
		/// </summary>
		private int front;
		private bool preserve;
		private bool disposed;

        public unsafe byte *Data
        {
            get { return data + front; }
        }
        public unsafe int Capacity
        {
            get { return capacity; }
            // Replaces the block with one of exactly value bytes, so it can shrink as well as
            // grow. With Preserve set, the first min(old, new) bytes are copied, counted from the
            // block start and including the headroom. Otherwise nothing is copied.
            set
            {
                byte* grown = (byte*)ZaldeZa.RTP.NativeMethods.Allocate((uint)value);
                if (preserve)
                    System.Buffer.MemoryCopy(data, grown, value, Math.Min(capacity, value));
                ZaldeZa.RTP.NativeMethods.Free(data);
                data = grown;
                capacity = value;
            }
        }
        public int Front
        {
            get { return front; }
            set { front = value; }
        }
        public int Length
        {
            get { return length; }
            set
            {
                // This setter only ever grows the block, which must hold front + value bytes. For
                // example, front 16 and value 40 regrow a 32-byte block to 56 bytes. A smaller
                // value keeps the current block.
                int size = value + front;
                if (size > capacity)
                    Capacity = size;
                length = value;
            }
        }
        public bool Preserve
        {
            get { return preserve; }
            set { preserve = value; }
        }
        public unsafe Buffer(int capacity, int front)
        {
            this.front = front;
            this.length = 0;
            this.capacity = capacity;
            this.preserve = false;
            this.data = (byte*)ZaldeZa.RTP.NativeMethods.Allocate((uint)capacity);
            this.disposed = false;
        }
        public unsafe Buffer()
        {
            // The defaults are 16 bytes of headroom in a 32-byte block, which leaves 16 bytes
            // after Data before the first regrow.
            this.front = 16;
            this.length = 0;
            this.capacity = 32;
            this.preserve = false;
            this.data = (byte*)ZaldeZa.RTP.NativeMethods.Allocate((uint)this.capacity);
            this.disposed = false;
        }
        public unsafe void Write(int offset, byte* source, int count)
        {
            // Copies count bytes to offset bytes past Data. The destination size passed is the
            // room left in the block, so MemoryCopy throws rather than overruns when count exceeds
            // it. Length is not updated here, so callers set it first.
            System.Buffer.MemoryCopy(source, Data + offset, capacity - front - offset, count);
        }
        public unsafe void Close()
        {
            if (!disposed)
            {
                ZaldeZa.RTP.NativeMethods.Free(data);
                data = null;
                disposed = true;
            }
        }
        private unsafe void FreeData()
        {
            if (!disposed)
            {
                ZaldeZa.RTP.NativeMethods.Free(data);
                data = null;
                disposed = true;
            }
        }
        ~Buffer()
        {
            Dispose(false);
        }
        /// <summary>
        /// Both paths free the block only if it is not yet freed, so a Close followed by Dispose or
        /// finalization never frees it twice.
        /// </summary>
        protected virtual unsafe void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!disposed)
                {
                    ZaldeZa.RTP.NativeMethods.Free(data);
                    data = null;
                    disposed = true;
                }
            }
            else
            {
                FreeData();
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
	}
}
