/*
 * Wraps a notification in a task that completes with the result fixed at construction when Close
 * is called; Close then runs the optional close callback.
 */
using System.Threading.Tasks;
using SolmeTix.Extended.Core;

namespace SolmeTix.Extended.MAUI.Extentions
{
	public class NotificationShell<T>: INotification<T>
	{
		public readonly TaskCompletionSource<T> Awaiter = new TaskCompletionSource<T>();
		private readonly T _closeResult;

		public NotificationShell(T closeResult)
		{
			_closeResult = closeResult;
		}

		public System.Action CloseDelegate { get; set; }

		public void Close()
		{
			// TrySetResult ignores repeat calls, so a second Close leaves the first result in
			// place and still runs the callback again.
			Awaiter.TrySetResult(_closeResult);
			CloseDelegate?.Invoke();
		}

		public Task<T> WaitForResult()
		{
			return Awaiter.Task;
		}
	}
}
