using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Util.Data
{
    /// <summary>
    /// First-in first-out queue that readers can await. The capacity bounds the number of queued
    /// items: Enqueue throws when the queue is full, EnqueueAsync waits for room. After Dispose
    /// every call throws ObjectDisposedException.
    /// </summary>
    public class DataQueue<T> : IDisposable
    {
        private readonly ConcurrentQueue<T> queue = new ConcurrentQueue<T>();
        private readonly SemaphoreSlim itemCount = new SemaphoreSlim(0);
        private readonly SemaphoreSlim freeCount;
        private bool disposedValue;

        public DataQueue() : this(int.MaxValue)
        {
        }

        public DataQueue(int capacity)
        {
            freeCount = new SemaphoreSlim(capacity, capacity);
        }

        public int Count => queue.Count;

        public void Enqueue(T item)
        {
            CheckDisposed();
            if (!freeCount.Wait(0))
            {
                throw new InvalidOperationException("The queue is full");
            }
            Add(item);
        }

        public async Task EnqueueAsync(T item, CancellationToken ct = default)
        {
            CheckDisposed();
            await freeCount.WaitAsync(ct);
            Add(item);
        }

        public async Task<T> DequeueAsync(CancellationToken ct = default)
        {
            CheckDisposed();
            await itemCount.WaitAsync(ct);
            return Take();
        }

        /// <summary>
        /// Waits at most the timeout for an item; false when none came in time.
        /// </summary>
        public async Task<(bool, T)> TryDequeueAsync(TimeSpan timeout, CancellationToken ct = default)
        {
            CheckDisposed();
            if (!await itemCount.WaitAsync(timeout, ct))
            {
                return (false, default(T));
            }
            return (true, Take());
        }

        public void Dispose()
        {
            if (!disposedValue)
            {
                disposedValue = true;
                itemCount.Dispose();
                freeCount.Dispose();
            }
        }

        private void Add(T item)
        {
            queue.Enqueue(item);
            itemCount.Release();
        }

        private T Take()
        {
            queue.TryDequeue(out T item);
            freeCount.Release();
            return item;
        }

        private void CheckDisposed()
        {
            if (disposedValue)
            {
                throw new ObjectDisposedException(nameof(DataQueue<T>));
            }
        }
    }
}
