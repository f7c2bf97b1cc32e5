/*
 * The outcome of work that can be cancelled or waited on; each On… method takes a callback and
 * returns an IAppResult<T>, so calls chain.
 */
using System;

namespace SybeDex.DAL
{
	public interface IAppResult<T>
	{
		bool IsCompleted { get; }

		bool IsCanceled { get; }

		bool IsRanToCompletion { get; }

		T Result { get; }

		IAppResult<T> OnSuccess(Action<T> action);

		IAppResult<T> OnCancelled(Action<T> action);

		IAppResult<T> OnAlways(Action action);

		IAppResult<T> OnError(Action<AggregateException> action);

		void Cancel();

		IAppResult<T> Wait();
	}
}
