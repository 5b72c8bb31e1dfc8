/*
 * Connects an application extension to the application: once the base controller extends the
 * BindableApplication view, the extension gets that view and its frame cast to ApplicationVM.
 */
using SolmeTix;
using SolmeTix.Extended.Core;
using Microsoft.Maui.Controls;

namespace SolmeTix.Extended.MAUI
{
	[RunsBeforeAll]
	public class ApplicationExtendController<T, B> : ExtendController<BindableApplication, T, B> where T : class where B : T, IApplicationExtention, new()
	{
        public ApplicationExtendController(bool isLazy = false) : base(isLazy) { }

        protected override void OnExtended()
		{
			// The cast yields null when the frame is not an ApplicationVM.
			Extention.OnExtended(View, Frame as ApplicationVM);
		}
	}
}
