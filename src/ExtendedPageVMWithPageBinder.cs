/*
 * Keeps a page's Title in step with the Text of its view model's Title object: binding happens
 * only when that object exists, changes to Text are followed, and the current value is copied once
 * right away.
 */
using SolmeTix;
using SolmeTix.Extended.Core;
using SolmeTix.Extended.MAUI;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace SolmeTix.Extended.MAUI
{
	public class ExtendedPageVMWithPageBinder : BindingController<Page, ExtendedPageVM>
	{
		protected override bool CanBind => Frame.Title != null;

		protected override void Bind()
		{
			SubscribeOnPropertyChanged(Frame.Title, nameof(Frame.Title.Text), UpdateTitle);
			UpdateTitle();
		}

		private void UpdateTitle() => View.Title = Frame.Title.Text;
	}
}
