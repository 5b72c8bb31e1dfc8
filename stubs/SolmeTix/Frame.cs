// Stands in for the SolmeTix framework's frames (view models). Written from the calls in src/.
using System.ComponentModel;

namespace SolmeTix;

public interface IFrame : INotifyPropertyChanged
{
}

public interface ITextEditorFrame : IFrame
{
}

public enum EditorRequestType
{
}

public class Frame : IFrame
{
    private readonly Dictionary<Type, Lazy<object>> _extentions = new();

    public event PropertyChangedEventHandler PropertyChanged;

    protected void FirePropertyChanged(string propertyName) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    /// <summary>The extension attached to this frame as its T, or null when there is none.</summary>
    public T GetExtention<T>() where T : class
    {
        Lazy<object> extention;
        lock (_extentions)
        {
            if (!_extentions.TryGetValue(typeof(T), out extention))
                return null;
        }
        return (T)extention.Value;
    }

    internal void AttachExtention(Type type, Lazy<object> extention)
    {
        lock (_extentions)
            _extentions[type] = extention;
    }

    internal void DetachExtention(Type type, Lazy<object> extention)
    {
        lock (_extentions)
        {
            if (_extentions.TryGetValue(type, out var current) && current == extention)
                _extentions.Remove(type);
        }
    }
}

/// <summary>A frame holding one text, such as a page title.</summary>
public class TextFrame : Frame
{
    private string _text;

    public string Text
    {
        get => _text;
        set
        {
            if (_text == value)
                return;
            _text = value;
            FirePropertyChanged(nameof(Text));
        }
    }
}
