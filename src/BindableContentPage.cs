/*
 * Content page that keeps an ExtendedPageVM in BindingContext. When attached to a parent with no
 * context, it creates the view model from ProvidedViewModelType, passes in the Bundle and assigns
 * it, which rebinds through FrameBinder. Appearing, disappearing and back presses are forwarded to
 * the view model.
 */
using SolmeTix.Extended.Core;
using SolmeTix.Trimming;

namespace SolmeTix.Extended.MAUI;

[PageView, KeepForReflection]
public class BindableContentPage : ContentPage, IBindablePage
{
    public bool ShouldBindOnContextChanged { get; set; }

    public BindableContentPage()
    {
        // Only an IgnoreBindingInjectAttribute declared on the concrete type itself turns
        // automatic rebinding off; inherited ones are not counted.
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

        // Unbinding comes first, so a null context leaves the page unbound, and a context that is
        // not an ExtendedPageVM throws on the cast.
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
        // The base handler runs only when there is no view model; otherwise the view model's
        // answer decides.
        return ViewModel?.HandleBackPressed() ?? base.OnBackButtonPressed();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        ViewModel?.OnResume();
    }

    protected override void OnDisappearing()
    {
        ViewModel?.OnPause();

        base.OnDisappearing();
    }
}
