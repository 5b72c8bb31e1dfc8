/*
 * Exposes the current MAUI application as the core application view; the cast throws if the
 * application does not implement that interface.
 */
using Microsoft.Maui.Controls;

namespace SolmeTix.Extended.MAUI.Services
{
	public class MauiApplicationManager : SolmeTix.Extended.Core.IApplicationManager
	{
		public SolmeTix.Extended.Core.IApplicationView Application => (SolmeTix.Extended.Core.IApplicationView)Microsoft.Maui.Controls.Application.Current;
	}
}
