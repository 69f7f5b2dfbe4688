// Stand-in for Xamarin.GooglePlayServices.Tasks: a Task that is already complete, with either a
// result or an exception.
using System;

namespace Android.Gms.Tasks
{
	public class Task : Java.Lang.Object
	{
		readonly Java.Lang.Object result;
		readonly Java.Lang.Exception exception;

		internal Task(Java.Lang.Object result, Java.Lang.Exception exception)
		{
			this.result = result;
			this.exception = exception;
		}

		internal static Task FromResult(Java.Lang.Object result)
		{
			return new Task(result, null);
		}

		internal static Task FromException(Java.Lang.Exception exception)
		{
			return new Task(null, exception);
		}

		public bool IsComplete { get { return true; } }
		public bool IsCanceled { get { return false; } }
		public bool IsSuccessful { get { return exception == null; } }

		/// <summary>
		/// The failure, null when the task succeeded.
		/// </summary>
		public Java.Lang.Exception Exception { get { return exception; } }

		/// <summary>
		/// The result; throws (as Android) when the task failed.
		/// </summary>
		public Java.Lang.Object Result
		{
			get
			{
				if (exception != null)
				{
					throw new RuntimeExecutionException(exception);
				}
				return result;
			}
		}

		/// <summary>
		/// The task is already complete, so a successful one hands its result on at once.
		/// </summary>
		public Task AddOnSuccessListener(IOnSuccessListener listener)
		{
			if (IsSuccessful)
			{
				listener.OnSuccess(result);
			}
			return this;
		}
	}

	public interface IOnSuccessListener
	{
		void OnSuccess(Java.Lang.Object result);
	}

	public class RuntimeExecutionException : Java.Lang.RuntimeException
	{
		public RuntimeExecutionException(Java.Lang.Exception cause) : base(cause.Message)
		{
			Cause = cause;
		}

		public Java.Lang.Exception Cause { get; private set; }
	}
}
