/*
 * Acts as a keyboard frame that tracks the visual element named by the latest global focus
 * message. It holds that element only through a weak reference, raises change notifications for
 * FocusedFrame and Editing when focus moves, and lets callers move focus by assigning a frame or
 * toggling Editing. The bus subscription is released in the finalizer.
 */
using SolmeTix.Extended.Core;
using Microsoft.Maui.Controls;
using System;

namespace SolmeTix.Extended.MAUI
{
	public class FormsDefaultKeyboardFrame : Frame, IKeyboardFrame
	{
		private readonly ISubscribtionToken _token;

		public FormsDefaultKeyboardFrame()
		{
			_token = GlobalMessageBus.SubscribeOn<Domain.ElementFocusedGlobalMessage>(OnElementFocused);
		}

		~FormsDefaultKeyboardFrame()
		{
			GlobalMessageBus.Unsubscribe(_token);
		}

		/// <summary>
		/// Weak so that tracking focus does not keep an element alive; it starts with no target.
		/// </summary>
		private WeakReference<VisualElement> _focusedElementRef = new WeakReference<VisualElement>(null);

		private void OnElementFocused(Domain.ElementFocusedGlobalMessage message) 
		{
			// A repeat message for the same element only re-announces Editing; a new element
			// changes FocusedFrame too, so both are raised after the reference is retargeted.
			if (_focusedElementRef.TryGetTarget(out var element) && element == message.FocusedElement)
			{
				base.FirePropertyChanged(nameof(Editing));
			}
			else
			{
				_focusedElementRef.SetTarget(message.FocusedElement);

				base.FirePropertyChanged(nameof(FocusedFrame));
				base.FirePropertyChanged(nameof(Editing));
			}
		}

		public IFrame FocusedFrame 
		{ 
			get 
			{
				if (_focusedElementRef.TryGetTarget(out var element))
				{
					// Null when the element's bound frame is not an IFrame.
					return element.GetBindedFrame() as IFrame;
				}
				else
				{
					return null;
				}
			}
			set 
			{
				// Assigning null unfocuses the current element instead of clearing the reference.
				if (value == null)
				{
					Editing = false;
				}
				else
				{
					var views = value.GetBindedViews();

					// No bound views also unfocuses the current element, more than one view throws
					// because the target is ambiguous, and a single view is focused only if it is
					// a VisualElement.
					if (views.IsNullOrEmpty())
					{
						Editing = false;
					}
					else if (views.Length > 1)
					{
						throw new Exception($"Set FocusedFrame for KeyboardFrame allows only one binded view for frame {value}. It now has {views.Length} views.");
					}
					else
					{
						(views[0] as VisualElement)?.Focus();
					}
				}
			}
		}

		public bool Editing
		{
			// True only while the tracked element is alive and still reports IsFocused.
			get => _focusedElementRef.TryGetTarget(out var element) && element.IsFocused;
			set
			{
				// Both branches do nothing when no element is tracked or it has been collected.
				if (value == false)
				{
					if (_focusedElementRef.TryGetTarget(out var element))
					{
						element.Unfocus();
					}
				}
				else
				{
					if (_focusedElementRef.TryGetTarget(out var element))
					{
						element.Focus();
					}
				}
			}
		}

        public event Action<ITextEditorFrame, EditorRequestType> ActionRequested;
    }
}
