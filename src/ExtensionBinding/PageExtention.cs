/*
 * Base page extension that remembers the page given to OnExtended and forgets it in CleanUp, so
 * Page is null before extension and after clean-up.
 */
using System.Diagnostics.CodeAnalysis;
using SolmeTix.Extended.Core;


namespace SolmeTix.Extended.MAUI.ExtensionBinding
{

    public abstract class PageExtention : IPageExtention
    {
        protected Page Page { get; private set; }
    
        public virtual void OnExtended(Page view, ExtendedPageVM viewModel)
        {
            Page = view;
        }

        public virtual void CleanUp()
        {
           Page = null;
        }
    }
}
