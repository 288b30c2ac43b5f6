/*
 * Lets one caller wait for a single driver-command response. A responder passes the Response to
 * SetResponse, which signals an AutoResetEvent that GetResponseAsync waits on inside a thread-pool
 * task. Cancellation and Dispose also set the event so that the waiter wakes. The waiter then
 * checks cancellation, disposal, a missing response and an error status, in that order, before it
 * returns the message. The isDisposing flag is the state shared across these paths.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.DriverCommands
{
    [Localizable(false)]
    class AsyncRequestData : IDisposable
    {
        /// <summary>
        /// Starts unsignalled and resets itself after releasing one wait, so each Set wakes one
        /// waiter.
        /// </summary>
        private readonly AutoResetEvent responseEvent = new AutoResetEvent(false);
        
        private CancellationTokenRegistration cancellationTokenRegistration;
        private bool isDisposing = false;
        private Response response;

        public void Dispose()
        {
            // Set before the event is signalled so that a waiter woken by Dispose returns an empty
            // string instead of reading response.
            isDisposing = true;
            // If GetResponseAsync was never called, this is a default registration, and disposing
            // it does nothing.
            cancellationTokenRegistration.Dispose();
            responseEvent.Set();
            responseEvent.Dispose();
        }

        public void SetResponse(Response response)
        {
            if (!isDisposing)
            {
                // Turns out Dispose can still happen at any time even though we need to check isDisposing :(
                try
                {
                    this.response = response;
                    responseEvent.Set();
                }
                catch (ObjectDisposedException)
                {

                }
            }
        }

        public async Task<string> GetResponseAsync(int timeout = 30000, CancellationToken ct = default(CancellationToken))
        {
            // Kept so that Dispose can unregister OnCancel.
            cancellationTokenRegistration=ct.Register(() => OnCancel());
            // Task.Run moves the blocking WaitOne off the caller's thread.
            return await Task.Run(() =>
             {
                 // Returns false once timeout milliseconds pass without a signal (30000 is 30 s),
                 // which leads to the Timeout exception below.
                 if (responseEvent.WaitOne(timeout))
                 {
                     // Checked first, so a cancel wins even when a response arrived at the same
                     // moment; it throws OperationCanceledException.
                     ct.ThrowIfCancellationRequested();

                     if (isDisposing)
                     {
                         return string.Empty;
                     }

                     if (response == null)
                     {
                         Tracking.Tracker.Instance.TrackError("Response NULL (AsyncRequestData)");
                         return string.Empty;
                     }

                     // An error response becomes a DriverCommandException that carries the
                     // response's own message and status.
                     if (response.IsError)
                     {
                         throw new DriverCommandException(response.Message, response.Status);
                     }

                     return response.Message;
                 }
                 throw new DriverCommandException("Timeout when sending command", ResponseStatus.Timeout);
             });
        }

        /// <summary>
        /// Called when a cancel request comes. This is done by setting the lock handler, so that response wait ends.
        /// </summary>
        public void OnCancel()
        {
            try
            {
                if (!isDisposing)
                {
                    responseEvent.Set();
                }
            }
            catch (ObjectDisposedException)
            {

            }
        }
    }
}
