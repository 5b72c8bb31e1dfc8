namespace SolmeTix;

/// <summary>
/// This platform's module, which Bootstrapper runs ahead of the app's own modules.
/// </summary>
public class PlatformModule : Extended.MAUI.SolmeTixExtendedMAUIModule
{
}
