namespace Privevex.Noah.Modules.Internal
{
	/// <summary>
	/// The host that ServiceLocator creates once. Once created it is up, so it resolves to itself.
	/// </summary>
	internal class ServiceHost
	{
		internal object Resolve()
		{
			return this;
		}
	}

	/// <summary>
	/// The context that ServiceLocator hands out; none of its members is used.
	/// </summary>
	internal class ServiceContext
	{
	}

	/// <summary>
	/// Creates the one instance of T.
	/// </summary>
	internal static class SingletonFactory<T> where T : new()
	{
		private static readonly T instance = new T();

		internal static T Create()
		{
			return instance;
		}
	}
}
