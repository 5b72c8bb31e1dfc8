/*
 * Runs each keyboard frame, with and without the Forms module, against entries bound to frames.
 * Each entry answers its focus requests here, the way a platform answers them. The shared entry
 * list lets one granted focus take focus from every other entry, so only one view is focused at a
 * time. The tests check four things: the keyboard follows the focused entry, it moves focus when
 * its frame is set, it drops focus when editing stops or the frame is cleared, and it rejects a
 * frame bound to two views.
 */
using SolmeTix.Extended.Core;
using Xunit;

namespace SolmeTix.Extended.MAUI.Tests;

public class KeyboardFocusTests
{
    /// <summary>
    /// Each value is a factory, so every run builds its modules and its keyboard fresh, and it
    /// builds the keyboard only after the app has started.
    /// </summary>
    public static TheoryData<Func<Module[]>, Func<IKeyboardFrame>> Keyboards => new()
    {
        { () => [], () => new Frames.MauiDefaultKeyboardFrame() },
        { () => [new SolmeTixExtendedXamarinFormsModule()], () => new Frames.FormsDefaultKeyboardFrame() },
        { () => [new SolmeTixExtendedXamarinFormsModule()], () => new FormsDefaultKeyboardFrame() },
    };

    private readonly List<Entry> _entries = new();

    /// <summary>An entry bound to a frame, whose focus requests are granted as a platform grants them.</summary>
    private Entry BoundEntry(Frame frame)
    {
        var entry = new Entry();
        _entries.Add(entry);
#pragma warning disable CS0618 // The request event is what a platform answers.
        entry.FocusChangeRequested += (_, request) =>
        {
            // Only a focus grant clears the other entries; a release touches just this entry.
            foreach (var other in _entries.Where(other => request.Focus && other != entry))
                ((IView)other).IsFocused = false;
            ((IView)entry).IsFocused = request.Focus;
            request.Result = true;
        };
#pragma warning restore CS0618
        FrameBinder.Bind(entry, frame);
        return entry;
    }

    [Theory, MemberData(nameof(Keyboards))]
    public void KeyboardFrameFollowsAndMovesTheFocus(Func<Module[]> modules, Func<IKeyboardFrame> createKeyboard)
    {
        TestApp.Start(modules());
        var keyboard = createKeyboard();
        var (first, second) = (new Frame(), new Frame());
        var firstEntry = BoundEntry(first);
        var secondEntry = BoundEntry(second);

        ((IView)firstEntry).IsFocused = true;
        Assert.Same(first, keyboard.FocusedFrame);
        Assert.True(keyboard.Editing);

        keyboard.FocusedFrame = second;
        Assert.True(secondEntry.IsFocused);
        Assert.Same(second, keyboard.FocusedFrame);

        keyboard.Editing = false;
        Assert.False(secondEntry.IsFocused);
        Assert.False(keyboard.Editing);

        keyboard.FocusedFrame = first;
        // Setting the first frame and then null shows that clearing the frame unfocuses the entry
        // it had just focused.
        keyboard.FocusedFrame = null;
        Assert.False(firstEntry.IsFocused);
    }

    [Theory, MemberData(nameof(Keyboards))]
    public void FocusingAFrameBoundToSeveralViewsFails(Func<Module[]> modules, Func<IKeyboardFrame> createKeyboard)
    {
        TestApp.Start(modules());
        var keyboard = createKeyboard();
        var shared = new Frame();
        BoundEntry(shared);
        BoundEntry(shared);

        var error = Assert.Throws<Exception>(() => keyboard.FocusedFrame = shared);

        Assert.Equal($"Set FocusedFrame for KeyboardFrame allows only one binded view for frame {shared}. It now has 2 views.", error.Message);
    }
}
