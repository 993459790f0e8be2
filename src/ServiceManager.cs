using System;
using System.Collections.Generic;

/// <summary>
/// Holds one service per type, so scripts find each other without scene references.
/// </summary>
public class ServiceManager
{
	private static ServiceManager sInstance;

	private readonly Dictionary<Type, IServiceProvider> mProviders = new Dictionary<Type, IServiceProvider>();

	public static ServiceManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new ServiceManager();
			}
			return sInstance;
		}
	}

	/// <summary>
	/// A later service of the same type replaces the earlier one.
	/// </summary>
	public void Add(IServiceProvider provider)
	{
		mProviders[provider.GetType()] = provider;
	}

	/// <summary>
	/// Removes the service only if it is still the one registered for its type.
	/// </summary>
	public void Remove(IServiceProvider provider)
	{
		IServiceProvider current;
		if (mProviders.TryGetValue(provider.GetType(), out current) && current == provider)
		{
			mProviders.Remove(provider.GetType());
		}
	}

	/// <summary>
	/// Returns null when no service of that type is registered.
	/// </summary>
	public T Get<T>() where T : IServiceProvider
	{
		T provider;
		TryGet(out provider);
		return provider;
	}

	public bool TryGet<T>(out T provider) where T : IServiceProvider
	{
		IServiceProvider found;
		bool exists = mProviders.TryGetValue(typeof(T), out found);
		provider = exists ? (T)found : default(T);
		return exists;
	}
}
