/*
 * Registers this library's pieces in a composition batch: three controllers, three services keyed
 * by their interfaces, and two page extensions. Each registration supplies a factory lambda rather
 * than an instance, so no object is created during this call.
 */
using Microsoft.Maui.Controls.Xaml;
using SolmeTix;
using SolmeTix.Extended.MAUI.Controllers;
using SolmeTix.Extended.MAUI.ExtensionBinding;
using SolmeTix.Extended.MAUI.Helpers;
using SolmeTix.Extended.MAUI.Services;
using System.Reflection;
using SolmeTix.Extended.Core;

namespace SolmeTix.Extended.MAUI
{
    public class SolmeTixExtendedXamarinFormsModule : Module
    {
        public override void RegisterServices(ICompositionBatch batch)
        {
            batch.RegisterController(() => new Controllers.ElementFocusChangedController());
            batch.RegisterController(() => new Controllers.ExtendedPageVMWithPageBinder());
            batch.RegisterController(() => new Controllers.ExtendedTemplateInjectingController());

            batch.Register<IGlobalNavigationManager>(() => new GlobalNavigationManager());
            batch.Register<IApplicationManager>(() => new FormsApplicationManager());
            batch.Register<IToastService>(() => new FormsToastService());

            // Both page extensions use the default isLazy of false. Each pairs an interface with
            // the class that implements it, as the generic constraints require.
            batch.RegisterPageExtention<INavigationManager, Extentions.Navigation.PageNavigationManagerExtention>();
            batch.RegisterPageExtention<ISimpleInteractions, Extentions.Interactions.SimpleInteractionsExtention>();
        }
    }
}
