/*
 * Exposes the Android resource designer class under this namespace.
 */
namespace SolmeTix.Extended.MAUI;

public class Resource : _Microsoft.Android.Resource.Designer.Resource
{
}
