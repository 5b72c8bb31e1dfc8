/*
 * Tracks which visual element has focus, learned from global focus messages, and exposes it both
 * as the frame bound to that element and as an editing flag. The constructor subscribes to the
 * message bus, and the finalizer unsubscribes with the same token. Focus changes raise
 * property-change notifications. Setting either property moves focus on the MAUI elements
 * themselves rather than updating stored state.
 */
using System;
using SolmeTix;
using SolmeTix.Extended.Core;
using VisualElement = Microsoft.Maui.Controls.VisualElement;

namespace SolmeTix.Extended.MAUI.Frames
{
    using SolmeTix.Extended.MAUI.Domain;

    public class FormsDefaultKeyboardFrame : Frame, IKeyboardFrame
    {
        private readonly ISubscribtionToken _token;

        /// <summary>
        /// The element is held weakly so the frame does not keep a removed element alive, and every
        /// reader must handle the target being gone.
        /// </summary>
        private WeakReference<VisualElement> _focusedElementRef = new WeakReference<VisualElement>(null);
        public FormsDefaultKeyboardFrame()
        {
            _token = GlobalMessageBus.SubscribeOn<ElementFocusedGlobalMessage>(OnElementFocused);
        }

        ~FormsDefaultKeyboardFrame()
        {
            GlobalMessageBus.Unsubscribe(_token);
        }

        private void OnElementFocused(ElementFocusedGlobalMessage message)
        {
            // A repeat message for the same element only refreshes Editing, because FocusedFrame
            // cannot have changed.
            if (_focusedElementRef.TryGetTarget(out var element) && element == message.FocusedElement)
            {
                FirePropertyChanged("Editing");
                return;
            }
            _focusedElementRef.SetTarget(message.FocusedElement);
            FirePropertyChanged("FocusedFrame");
            FirePropertyChanged("Editing");
        }

        public IFrame FocusedFrame
        {
            get
            {
                if(_focusedElementRef.TryGetTarget(out var element))
                {
                    return FrameBinder.GetBindedFrame(element) as IFrame;
                }
                return null;
            }
            set
            {
                // A null frame or one with no bound views clears focus by unfocusing the last
                // focused element instead of focusing anything.
                if (value == null)
                {
                    Editing = false;
                    return;
                }
                var bindedViews = FrameBinder.GetBindedViews(value);
                if (bindedViews.IsNullOrEmpty())
                {
                    Editing = false;
                    return;
                }
                if(bindedViews.Length > 1)
                {
                    throw new Exception($"Set FocusedFrame for KeyboardFrame allows only one binded view for frame {value}. It now has {bindedViews.Length} views.");
                }
                (bindedViews[0] as VisualElement)?.Focus();
            }
        }

        public bool Editing
        {
            get
            {
                // Returns false when the element has been collected, so a stale reference never
                // reports editing.
                return _focusedElementRef.TryGetTarget(out var element) && element.IsFocused;
            }
            set
            {
                if (value == false)
                {
                    if(_focusedElementRef.TryGetTarget(out var element))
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
