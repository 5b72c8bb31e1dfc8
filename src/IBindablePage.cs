/*
 * Pages implement this to expose their view model, bundle, view-model type and binding flags.
 */
using SolmeTix.Extended.Core;
using Microsoft.Maui.Controls;
using System;

namespace SolmeTix.Extended.MAUI;

public interface IBindablePage
{
    bool ShouldBindOnContextChanged { get; set; }

    ExtendedPageVM ViewModel { get; set; }


    internal IPageVMBundle Bundle { get; set; }
    Type ProvidedViewModelType { get; set; }
    bool IsWeakPage { get; internal set; }
}
