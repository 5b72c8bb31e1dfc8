/*
 * Keeps a weak link to the element last reported as focused on the global bus, and exposes it both
 * as a frame and as an editing flag. Each focus message updates the link and raises change
 * notifications. FocusedFrame and Editing both read and act through that same link, and
 * FrameBinder maps between views and frames in both directions.
 */
using System;
using Microsoft.Maui.Controls;
using IKeyboardFrame = SolmeTix.Extended.Core.IKeyboardFrame;

namespace SolmeTix.Extended.MAUI.Frames
{
    using SolmeTix.Extended.MAUI.Domain;

    /// <summary>
    /// Default MAUI implementation of <see cref="IKeyboardFrame"/>.
    /// Tracks the single currently focused element globally via the message bus,
    /// using a <see cref="WeakReference{T}"/> to avoid preventing GC of elements,
    /// which risks causing interference with other parts of the app, including operation inside singleton managers.
    /// </summary>
    public class MauiDefaultKeyboardFrame : Frame, IKeyboardFrame
    {
        private readonly ISubscribtionToken _token;

        private WeakReference<VisualElement?> _focusedElementRef = new WeakReference<VisualElement?>(null);

        public MauiDefaultKeyboardFrame()
        {
            // The token is kept so that the finalizer can remove this subscription later.
            _token = GlobalMessageBus.SubscribeOn<ElementFocusedGlobalMessage>(OnElementFocused);
        }

        /// <summary>
        /// Unsubscription happens only when the frame is finalized, and it runs on the finalizer
        /// thread rather than the UI thread.
        /// </summary>
        ~MauiDefaultKeyboardFrame()
        {
            GlobalMessageBus.Unsubscribe(_token);
        }

        private void OnElementFocused(ElementFocusedGlobalMessage message)
        {
            // A repeat message for the element already held raises only Editing, because its focus
            // state may have changed while the focused frame stayed the same.
            if (_focusedElementRef.TryGetTarget(out var currentElement) && currentElement == message.FocusedElement)
            {
                FirePropertyChanged(nameof(Editing));
                return;
            }
            // A different element replaces the target, so both the frame and the editing state are
            // announced as changed.
            _focusedElementRef.SetTarget(message.FocusedElement);
            FirePropertyChanged(nameof(FocusedFrame));
            FirePropertyChanged(nameof(Editing));
        }

        public event Action<ITextEditorFrame, EditorRequestType>? ActionRequested;

        public IFrame? FocusedFrame
        {
            get
            {
                if (_focusedElementRef.TryGetTarget(out var focusedElement))
                {
                    // Null when the element has no bound frame or when its bound object is not an
                    // IFrame.
                    return FrameBinder.GetBindedFrame(focusedElement) as IFrame;
                }
                return null;
            }
            set
            {
                // A null frame does not clear the link; it only unfocuses the element that is
                // currently tracked.
                if (value == null)
                {
                    Editing = false;
                    return;
                }
                var views = FrameBinder.GetBindedViews(value);
                if (views.IsNullOrEmpty())
                {
                    Editing = false;
                    return;
                }
                // Focusing needs exactly one view, because with two bound views it is unclear
                // which one should receive focus.
                if (views.Length > 1)
                    throw new Exception($"Set FocusedFrame for KeyboardFrame allows only one binded view for frame {value}. It now has {views.Length} views.");
                (views[0] as VisualElement)?.Focus();
            }
        }

        public bool Editing
        {
            get
            {
                if (_focusedElementRef.TryGetTarget(out var focusedElement))
                {
                    // This reads the element's live IsFocused, so after a blur it returns false
                    // even though the link still holds the element.
                    return focusedElement.IsFocused;
                }
                return false;
            }
            // Both branches do nothing once the tracked element has been collected.
            set
            {
                if (!value)
                {
                    if (_focusedElementRef.TryGetTarget(out var focusedElement))
                    {
                        focusedElement.Unfocus();
                    }
                }
                else
                {
                    if (_focusedElementRef.TryGetTarget(out var focusedElement))
                    {
                        focusedElement.Focus();
                    }
                }
            }
        }
    }
}
