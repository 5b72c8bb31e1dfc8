/*
 * Registers this library's MAUI services into a composition batch. It adds controllers for focus
 * changes, page-to-view-model binding, and template injection into collection, stack and carousel
 * views. It also registers the global navigation, application and toast services, plus page
 * extensions for navigation and simple interactions.
 */
using SolmeTix.Extended.Core;
using SolmeTix.Extended.MAUI.Controllers;
using SolmeTix.Extended.MAUI.Extentions.Interactions;
using SolmeTix.Extended.MAUI.Extentions.Navigation;
using SolmeTix.Extended.MAUI.ExtensionBinding;
using SolmeTix.Extended.MAUI.Services;

namespace SolmeTix.Extended.MAUI;

public class SolmeTixExtendedMAUIModule : Module
{
    public override void RegisterServices(ICompositionBatch batch)
    {
        batch.RegisterController(() => new Controllers.ElementFocusChangedController());
        batch.RegisterController(() => new Controllers.ExtendedPageVMWithPageBinder());

        batch.RegisterController(() => new ExtendedCollectionViewTemplateInjectingController());
        batch.RegisterController(() => new ExtendedStackLayoutTemplateInjectingController());
        batch.RegisterController(() => new ExtendedCarouselViewTemplateInjectingController());

        // Each service is registered through a factory lambda, so when instances are created is
        // left to the batch.
        batch.Register<IGlobalNavigationManager>(() => new GlobalNavigationManager());
        batch.Register<IApplicationManager>(() => new MauiApplicationManager());
        batch.Register<IToastService>(() => new MauiToastService());

        batch.RegisterPageExtension<INavigationManager, PageNavigationManagerExtention>();
        batch.RegisterPageExtension<ISimpleInteractions, SimpleInteractionsExtention>();
    }
}
