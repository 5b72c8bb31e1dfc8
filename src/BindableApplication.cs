/*
 * Builds the application's view model, runs the bootstrapper over the subclass's modules, then
 * binds the application to its model. Sleep and resume switch the model between hibernated and
 * normal frame states.
 */
using System.Collections;
using SolmeTix.Extended.Core;

namespace SolmeTix.Extended.MAUI;

public abstract class BindableApplication : Application, IApplicationView
{
    public ApplicationVM Model { get; private set; }
    public IDictionary LaunchOptions { get; }

    public BindableApplication(IDictionary launchOptions = null)
    {
        // A missing options dictionary becomes an empty one, so LaunchOptions is never null.
        LaunchOptions = launchOptions ?? new Dictionary<string, string>();

        Model = ProvideApplicationVM();

        Bootstrapper.Run(CreateModules().ToArray());

        FrameBinder.Bind(this, Model);
    }
    /// <summary>
    /// Called from the base constructor, so overrides run before any subclass constructor body.
    /// </summary>
    protected virtual ApplicationVM ProvideApplicationVM()
    {
        return new ApplicationVM();
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnSleep()
    {
        Model.SetState(FrameState.Hibernated);
    }

    protected override void OnResume()
    {
        Model.SetState(FrameState.Normal);
    }

    public virtual IKeyboardFrame InitializeKeyboard()
    {
        return new Frames.MauiDefaultKeyboardFrame();
    }

    protected abstract IEnumerable<Module> CreateModules();
}
