// Stand-in for Spring.NET's ContextRegistry (Spring.Core is not served on NuGet): one root context.
namespace Spring.Context
{
    public interface IApplicationContext
    {
    }
}

namespace Spring.Context.Support
{
    public static class ContextRegistry
    {
        private class RootContext : IApplicationContext
        {
        }

        private static readonly IApplicationContext s_root = new RootContext();

        /// <summary>
        /// Unlike Spring.NET, builds nothing from configuration.
        /// </summary>
        public static IApplicationContext GetContext()
        {
            return s_root;
        }
    }
}
