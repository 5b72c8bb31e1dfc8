/*
 * Provides a base page extension that keeps the page it was attached to until cleanup, and a
 * variant that shows alert dialogs on that page. Each dialog method returns a NotificationShell
 * right away, and its result is set when the dialog closes.
 */
using SolmeTix;
using SolmeTix.Extended.Core;
using Microsoft.Maui.Controls;
using System;

namespace SolmeTix.Extended.MAUI
{
	public abstract class PageExtention : IPageExtention
	{
		/// <summary>
		/// Set by OnExtended and cleared by CleanUp; the dialog methods dereference it, so they
		/// only work between those two calls.
		/// </summary>
		protected Page Page { get; private set; }

		public virtual void OnExtended(Page view, ExtendedPageVM viewModel)
		{
			Page = view;
		}

		public virtual void CleanUp()
		{
			Page = null;
		}
	}

	public class SimpleInteractionsExtention : PageExtention, ISimpleInteractions
	{
		public INotification<NotificationResult> AskUser(string message, string title = null, string cancelButtonTitle = null, string acceptButtonTitle = null)
		{
			// Canceled is what Close() would set; if the dialog finishes first, the accept button
			// gives Accepted and the other gives Rejected, since TrySetResult keeps whichever
			// result arrives first.
			var shell = new NotificationShell<NotificationResult>(NotificationResult.Canceled);

			// Default button captions are used when none are passed.
			Page.DisplayAlert(title, message, acceptButtonTitle ?? "Далее", cancelButtonTitle ?? "Отмена")
                .ContinueWith(t => shell.Awaiter.TrySetResult(t.Result ? NotificationResult.Accepted : NotificationResult.Rejected));

			return shell;
		}

		public INotification<bool?> ShowError(string message, string title = null, string acceptButtonTitle = null)
		{
			// True once the dialog is dismissed, false if the shell is closed before that.
			var shell = new NotificationShell<bool?>(false);
			Page.DisplayAlert(title, message, acceptButtonTitle ?? "Ок").ContinueWith(t => shell.Awaiter.TrySetResult(true));
			return shell;
		}

		public INotification<TaskExtentionMethods.Void> ShowFastNotification(string message, string title = null)
		{
			var shell = new NotificationShell<TaskExtentionMethods.Void>(default(TaskExtentionMethods.Void));

			Page.DisplayAlert(title, message, "Ок").ContinueWith(t => shell.Awaiter.TrySetResult(default(TaskExtentionMethods.Void)));

			return shell;
		}

		public INotification<bool?> ShowWarning(string message, string title = null, string acceptButtonTitle = null)
		{
			// Warnings are shown exactly like errors.
			return this.ShowError(message, title, acceptButtonTitle);
		}
	}
}
