/*
 * Publishes a global message carrying the bound VisualElement each time it gains focus; the
 * Focused handler is attached on bind and detached on unbind before the base unbinding runs.
 */
using SolmeTix.Extended.Core;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System;

namespace SolmeTix.Extended.MAUI
{
	public class ElementFocusChangedController : BindingController<VisualElement, Object>
	{
		protected override void Bind()
		{
			View.Focused += OnFocused;
		}

		private void OnFocused(object sender, FocusEventArgs e)
		{
			Publish(new ElementFocusedGlobalMessage(View));
		}

		protected override void Unbind()
		{
			View.Focused -= OnFocused;
			base.Unbind();
		}
	}

	/// <summary>
	/// Internal, so only this assembly can create or read the message.
	/// </summary>
	internal struct ElementFocusedGlobalMessage
	{
		public VisualElement FocusedElement;

		public ElementFocusedGlobalMessage(VisualElement view) => FocusedElement = view;
	}
}
