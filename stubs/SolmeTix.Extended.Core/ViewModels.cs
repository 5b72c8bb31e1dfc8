// Stands in for the view models of the SolmeTix framework's extended core. Written from the calls in
// src/.
namespace SolmeTix.Extended.Core;

public interface IExtention
{
    /// <summary>Called when the frame the extension is attached to is unbound.</summary>
    void CleanUp();
}

public class ExtendedPageVM : Frame
{
    public TextFrame Title { get; protected set; } = new TextFrame();

    public string Tag { get; set; }

    public ISimpleInteractions SimpleInteractions => GetExtention<ISimpleInteractions>();

    /// <summary>Receives the arguments of the page that was shown for this view model.</summary>
    public virtual void PassArguments(IPageVMBundle bundle)
    {
    }

    /// <summary>Receives the arguments handed back when navigation returns to this view model.</summary>
    public virtual void ReturnArguments(IPageVMBundle bundle)
    {
    }

    /// <summary>True when the view model handled the back button itself.</summary>
    public virtual bool HandleBackPressed() => false;

    public virtual void OnResume()
    {
    }

    public virtual void OnPause()
    {
    }
}

public class ExtendedItemVM : Frame
{
    /// <summary>The name of the view that shows this item: its type name less the VM suffix.</summary>
    public virtual string GetLayoutViewName() => PageHelper.GetPageViewModelName(GetType());
}

public enum FrameState
{
    Normal,
    Hibernated,
}

public class ApplicationVM : Frame
{
    public FrameState State { get; private set; }

    public void SetState(FrameState state)
    {
        if (State == state)
            return;
        State = state;
        FirePropertyChanged(nameof(State));
    }
}

/// <summary>A frame of a list of T item frames.</summary>
public interface IListFrameOut<out T> : IFrame
{
}

public interface IKeyboardFrame : IFrame
{
    IFrame FocusedFrame { get; set; }
    bool Editing { get; set; }
    event Action<ITextEditorFrame, EditorRequestType> ActionRequested;
}

/// <summary>The arguments handed to a view model, by name.</summary>
public interface IPageVMBundle : IDictionary<string, object>
{
    void SetCompletion(Action<ExtendedPageVM, IPageVMBundle> completion);
}

internal sealed class PageVMBundle : Dictionary<string, object>, IPageVMBundle
{
    public Action<ExtendedPageVM, IPageVMBundle> Completion { get; private set; }

    public void SetCompletion(Action<ExtendedPageVM, IPageVMBundle> completion) => Completion = completion;
}
