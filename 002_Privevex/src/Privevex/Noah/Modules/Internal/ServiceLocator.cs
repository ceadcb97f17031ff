/*
 * Keeps one host, built once by the static constructor, and a settable context that GetContext
 * creates on demand only while the host resolves a non-null service.
 */
namespace Privevex.Noah.Modules.Internal
{
	internal static class ServiceLocator
	{
		private static readonly object host;

		private static object context;

		internal static ServiceHost GetHost()
		{
			return (ServiceHost)host;
		}

		internal static ServiceContext GetContext()
		{
			// When the host resolves null, the stored context is returned unchanged, so the result
			// may be null.
			if (ResolveService(host) == null)
			{
				return (ServiceContext)context;
			}
			if (context == null)
			{
				context = new ServiceContext();
			}
			return (ServiceContext)context;
		}

		internal static void SetContext(object value)
		{
			context = value;
		}

		static ServiceLocator()
		{
			host = SingletonFactory<ServiceHost>.Create();
		}

		internal static object ResolveService(object hostObject)
		{
			return ((ServiceHost)hostObject).Resolve();
		}
	}
}
