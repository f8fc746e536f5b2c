/*
 * Waits for the task of a TaskCompletionSource while honouring a cancellation token and an
 * optional timeout. A linked token source fires one callback that wakes a private overrideTcs. The
 * waiter then reports the source task's outcome if it finished, or else throws a TimeoutException
 * or an OperationCanceledException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UniversalDeviceManager.Extensions
{
    static class TaskCompletionSourceExtensions
    {
        public static async Task<TResult> WaitAsync<TResult>(this TaskCompletionSource<TResult> tcs,
            CancellationToken cancelToken, int timeoutMs = -1, bool updateTcs = false)
        {
            TaskCompletionSource<TResult> overrideTcs = new TaskCompletionSource<TResult>();
            // Only a positive timeoutMs starts a timer; 0 or any negative value waits with no
            // timeout.
            CancellationTokenSource timeoutCancelTokenSource
                = timeoutMs > 0 && timeoutMs != -1 ? new CancellationTokenSource(timeoutMs) : null;
            try
            {
                var timeoutCancelToken = (timeoutCancelTokenSource?.Token) ?? CancellationToken.None;

                using (var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancelToken, timeoutCancelToken))
                {
                    using (linkedTokenSource.Token.Register(() =>
                    {
                        // With updateTcs the source tcs itself is completed: it is faulted with
                        // TimeoutException on timeout and canceled otherwise, so other waiters on
                        // it see the same outcome.
                        if (updateTcs)
                        {
                            if (!tcs.Task.IsCompleted)
                            {
                                if (timeoutCancelTokenSource?.IsCancellationRequested ?? false)
                                {
                                    tcs.TrySetException(new TimeoutException(string.Format("WaitAsync timed out after {0}ms", timeoutMs)));
                                }
                                else
                                {
                                    tcs.TrySetCanceled();
                                }
                            }
                        }
                        overrideTcs.TrySetResult(default(TResult));
                    }))
                    {
                        try
                        {
                            await Task.WhenAny(tcs.Task, overrideTcs.Task);
                        }
                        catch { }

                        // This also covers a tcs completed by the callback above, so with
                        // updateTcs true its exception is what await rethrows here.
                        if (tcs.Task.IsCompleted)
                        {
                            await tcs.Task;
                            return tcs.Task.Result;
                        }

                        // The timeout source is checked first, so when both sources fire the
                        // caller sees TimeoutException.
                        if (timeoutCancelTokenSource?.IsCancellationRequested ?? false)
                        {
                            throw new TimeoutException(string.Format("WaitAsync timed out after {0}ms", timeoutMs));
                        }

                        throw new OperationCanceledException();
                    }
                }
            }
            finally
            {
                timeoutCancelTokenSource?.Dispose();
            }
        }
    }
}
