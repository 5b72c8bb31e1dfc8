/*
 * Flyout page that keeps an ExtendedPageVM in BindingContext. It has the same lifecycle as the
 * content page: if no context is present when it is parented, it builds one from
 * ProvidedViewModelType and Bundle, and every context change unbinds and rebinds it via
 * FrameBinder. Appearing, disappearing and back presses go to the view model.
 */
using SolmeTix.Extended.Core;
using SolmeTix.Trimming;

namespace SolmeTix.Extended.MAUI;

[PageView, KeepForReflection]
public class BindableFlyoutPage : FlyoutPage, IBindablePage
{
    public bool ShouldBindOnContextChanged { get; set; }

    public BindableFlyoutPage()
    {
        // Only an IgnoreBindingInjectAttribute declared directly on the runtime type disables
        // rebinding on context change.
        ShouldBindOnContextChanged = !GetType().IsDefined(typeof(IgnoreBindingInjectAttribute), false);
    }

    public ExtendedPageVM ViewModel
    {
        get => this.GetViewModel();
        set => BindingContext = value;
    }

    protected override void OnBindingContextChanged()
    {
        if (!ShouldBindOnContextChanged)
        {
            base.OnBindingContextChanged();
            return;
        }

        FrameBinder.Unbind(this);
        base.OnBindingContextChanged();

        if (BindingContext != null)
            BindVM((ExtendedPageVM)BindingContext);
    }

    protected virtual void BindVM(ExtendedPageVM viewModel)
    {
        FrameBinder.Bind(this, viewModel);
    }

    public Type ProvidedViewModelType { get; set; }
    public IPageVMBundle Bundle { get; set; }
    public bool IsWeakPage { get; set; }

    protected override void OnParentSet()
    {
        base.OnParentSet();

        // A context that was set before parenting is kept, so no view model is created.
        if (BindingContext == null)
        {
            var vm = CreateViewModel();
            if (Bundle != null)
                vm?.PassArguments(Bundle);
            ViewModel = vm;
        }
    }

    protected virtual ExtendedPageVM CreateViewModel()
    {
        if (ProvidedViewModelType == null)
        {
            throw new Exception(
                $"You should set {nameof(ProvidedViewModelType)} for your {nameof(BindableContentPage)}");
        }

        var type = ReflectionTypes.Get(ProvidedViewModelType);
        return (ExtendedPageVM)Activator.CreateInstance(type);
    }

    protected override bool OnBackButtonPressed()
    {
        return ViewModel?.HandleBackPressed() ?? base.OnBackButtonPressed();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // The view model resumes after the base appearing logic and pauses before the base
        // disappearing logic.
        ViewModel?.OnResume();
    }

    protected override void OnDisappearing()
    {
        ViewModel?.OnPause();
        base.OnDisappearing();
    }
}
