/*
 * Wraps a value that is already known in the IAppResult<T> shape, so callers can use the same
 * callback chain as for pending work. OnSuccess and OnAlways run their action at once on the
 * calling thread, while OnCancelled, OnError, Cancel and Wait do nothing.
 */
using System;

namespace SybeDex.DAL
{
	sealed class AlreadyCompletedAppResult<T> : IAppResult<T>
	{
	    public AlreadyCompletedAppResult(T result)
	    {
	        Result = result;
	    }

	    public bool IsCompleted
	    {
	        get { return true; }
	    }

	    public bool IsCanceled
	    {
	        get { return false; }
	    }

	    public bool IsRanToCompletion
	    {
	        get { return true; }
	    }

	    public T Result { get; private set; }

	    public IAppResult<T> OnSuccess(Action<T> action)
	    {
	        action(Result);
	        return this;
	    }

	    public IAppResult<T> OnCancelled(Action<T> action)
	    {
	        return this;
	    }

	    public IAppResult<T> OnAlways(Action action)
	    {
	        action();
	        return this;
	    }

	    public IAppResult<T> OnError(Action<AggregateException> action)
	    {
	        return this;
	    }

	    public void Cancel()
	    {
	    }

	    public IAppResult<T> Wait()
	    {
	        return this;
	    }
	}
}
