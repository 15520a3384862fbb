using System;
using System.Threading.Tasks;
using UnityEngine;
 
namespace Services.Firebase
{
	/// <summary>
	/// Adapters that let callers consume Tasks through callbacks instead of awaiting them.
	/// </summary>
	public static class FirebaseExtensions
	{
		#region Methods

		/// <summary>
		/// Wait for a <see cref="Task" /> to complete.
		/// </summary>
		/// <param name="task">
		/// <see cref="Task" />.
		/// </param>
		/// <param name="onComplete">
		/// On complete callback. Can be null.
		/// </param>
		/// <param name="onError">
		/// On error callback. Can be null.
		/// </param>
		public static async void Await(this Task task, Action onComplete = null, Action<string> onError = null)
		{
			// async void: the caller cannot await or catch anything here, so every outcome is
			// reported only through the callbacks.
			try
			{
				await task;
				onComplete?.Invoke();
			}
			catch (Exception e)
			{
				// onError gets the inner exception's message, or the exception's own when there is
				// no inner exception (await hands on the task's first error itself).
				onError?.Invoke((e.InnerException ?? e).Message);
			}
		}

		/// <summary>
		/// Wait for a <see cref="Task" /> to complete.
		/// </summary>
		/// <param name="task">
		/// <see cref="Task" />.
		/// </param>
		/// <param name="onComplete">
		/// On complete callback. Can be null.
		/// </param>
		/// <param name="onError">
		/// On error callback. Can be null.
		/// </param>
		public static async void Await<T>(this Task<T> task, Action<T> onComplete = null, Action<string> onError = null)
		{
			try
			{
				var result = await task;

				// A null result is logged and reported to onError instead of onComplete, so onComplete
				// only ever sees non-null values.
				if (result != null)
					onComplete?.Invoke(result);
				else
				{
					Debug.LogError("Problem while made an async operation.");
					onError?.Invoke("Problem while made an async operation.");
				}
				
				if(task.IsFaulted)
					Debug.LogError(task.Exception);
				if(task.IsCanceled)
					Debug.LogWarning("Task cancelled");
				
			}
			catch (Exception e)
			{
				onError?.Invoke((e.InnerException ?? e).Message);
			}
		}

		#endregion
	}
}
