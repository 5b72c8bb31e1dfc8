/*
 * Runs the given modules with a PlatformModule placed first.
 */
namespace SolmeTix;

public static class Bootstrapper
{
    public static void Run(params Module[] modules)
    {
        new BootstrapperRunner().Run(modules.Prepend(new PlatformModule()).ToArray());
    }
}
