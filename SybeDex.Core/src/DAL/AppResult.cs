/*
 * Adapts a background Task to the IAppResult<T> callback style: each On* method attaches a
 * continuation to the wrapped task, filtered by the task's outcome, and returns the same object,
 * so registrations can be chained before or after the task ends. AppResult<T> keeps the task
 * together with the CancellationTokenSource that Cancel signals. The non-generic AppResult works
 * on Task<object>, reports a null Result, and adds parameterless callbacks that hang off a cached
 * derived task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SybeDex.DAL
{
    public class AppResult : AppResult<object>
    {
        private Task _unwrappedBackgroundTask = null;

        public AppResult(Task<object> task)
            : base(task, new CancellationTokenSource())
        {
        }

        public AppResult(Task<object> task, CancellationTokenSource cts)
            : base(task, cts)
        {
        }

        /// <summary>
        /// Always null, whatever the wrapped task produced.
        /// </summary>
        public override object Result
        {
            get { return null; }
        }

        /// <summary>
        /// Built once on first access and then reused, so every parameterless callback hangs off
        /// the same derived task.
        /// </summary>
        protected Task UnwrappedBackgroundTask
        {
            get
            {
                if (_unwrappedBackgroundTask == null)
                {
                    _unwrappedBackgroundTask = BackgroundTask.DiscardResult();
                }

                return _unwrappedBackgroundTask;
            }
        }

        public AppResult OnSuccess(Action action)
        {
            // Without ExecuteSynchronously, this callback is queued as its own task instead of
            // running inline on the thread that finished the work.
            UnwrappedBackgroundTask.ContinueWith(t => action.ExecuteAndReportErrors(), TaskContinuationOptions.OnlyOnRanToCompletion);
            return this;
        }

        public AppResult OnCancelled(Action action)
        {
            UnwrappedBackgroundTask.ContinueWith(t => action.ExecuteAndReportErrors(), TaskContinuationOptions.OnlyOnCanceled | TaskContinuationOptions.ExecuteSynchronously);
            return this;
        }

        public AppResult OnError(Action<AggregateException> action)
        {
            UnwrappedBackgroundTask.ContinueWith(t => action.ExecuteAndReportErrors(t.Exception), TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
            return this;
        }

        public AppResult OnAlways(Action action)
        {
            // Uses the raw task with no outcome filter, so it fires on success, cancellation and
            // fault alike.
            BackgroundTask.ContinueWith(t => action.ExecuteAndReportErrors(), TaskContinuationOptions.ExecuteSynchronously);
            return this;
        }
    }

	public class AppResult<T> : IAppResult<T>
	{
	    public AppResult(Task<T> task)
	        : this(task, new CancellationTokenSource())
	    {
	    }

	    public AppResult(Task<T> task, CancellationTokenSource cts)
	    {
	        BackgroundTask = task;
	        CancellationTokenSource = cts;
	    }

	    /// <summary>
	    /// Cancel signals this source, and the wrapped task ends as canceled only if it watches
	    /// this source's token; with the one-argument constructors a fresh source is made after the
	    /// task already exists, so Cancel cannot reach that task.
	    /// </summary>
	    private CancellationTokenSource CancellationTokenSource { get; set; }

	    protected Task<T> BackgroundTask { get; private set; }

	    public bool IsCompleted
	    {
	        get { return BackgroundTask.IsCompleted; }
	    }

	    public bool IsCanceled
	    {
	        get { return BackgroundTask.IsCanceled; }
	    }

	    public bool IsFaulted
	    {
	        get { return BackgroundTask.IsFaulted; }
	    }

	    public bool IsRanToCompletion
	    {
	        get { return BackgroundTask.Status == TaskStatus.RanToCompletion; }
	    }

	    public virtual T Result
	    {
	        get
	        {
	            // Refuses rather than blocks while the task runs; once the task has finished, a
	            // faulted or canceled task makes Task.Result throw an AggregateException.
	            if (!IsCompleted)
	                throw new InvalidOperationException("The task is not yet finished.");

	            return BackgroundTask.Result;
	        }
	    }

	    public IAppResult<T> OnSuccess(Action<T> action)
	    {
	        // ContinueWith also fires when the task has already finished, so a callback registered
	        // late still runs.
	        BackgroundTask.ContinueWith(t =>
	                                        {
                                                action.ExecuteAndReportErrors(t.Result);
	                                            return t.Result;
	                                        }, TaskContinuationOptions.OnlyOnRanToCompletion);
	        return this;
	    }

	    public IAppResult<T> OnCancelled(Action<T> action)
	    {
	        // A cancelled task has no result to read, so the callback gets the default.
	        BackgroundTask.ContinueWith(t =>
	                                        {
                                                action.ExecuteAndReportErrors(default(T));
	                                            return default(T);
	                                        }, TaskContinuationOptions.OnlyOnCanceled | TaskContinuationOptions.ExecuteSynchronously);
	        return this;
	    }

	    public IAppResult<T> OnError(Action<AggregateException> action)
	    {
	        BackgroundTask.ContinueWith(t =>
	                                        {
	                                            var ex = t.Exception;
	                                            action.ExecuteAndReportErrors(ex);
	                                            return default(T);
	                                        }, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
	        return this;
	    }

	    public IAppResult<T> OnAlways(Action action)
	    {
	        BackgroundTask.ContinueWith(t =>
	                                        {
	                                            action.ExecuteAndReportErrors();
	                                            return t.Result;
	                                        }, TaskContinuationOptions.ExecuteSynchronously);
	        return this;
	    }

	    public void Cancel()
	    {
	        // Checks the flag first so that repeated calls signal the source only once.
	        if (!CancellationTokenSource.IsCancellationRequested)
	            CancellationTokenSource.Cancel();
	    }

	    public IAppResult<T> Wait()
	    {
	        BackgroundTask.Wait();
	        return this;
	    }

	    public void Wait(TimeSpan timeout)
	    {
	        // The true/false outcome of Task.Wait is dropped, so read IsCompleted afterwards to
	        // learn whether the timeout expired first.
	        BackgroundTask.Wait(timeout);
        }
	}
}
