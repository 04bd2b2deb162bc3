// Stand-in for Cimetrix CIMControlFramework: the service locator, one service instance per pair of types.
namespace Cimetrix.Library
{
    public static class ServiceLocator<TService, TImplementation>
        where TImplementation : TService, new()
    {
        public static TService Service { get; } = new TImplementation();
    }
}
