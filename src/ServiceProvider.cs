using System;
using System.Collections.Generic;

//Hands the companion app's services (players, UI, curtains ...) to whoever asks for them by type.
public class ServiceProvider
{
	private static ServiceProvider instance;

	public static ServiceProvider Instance
	{
		get
		{
			if (instance == null)
				instance = new ServiceProvider();

			return instance;
		}
	}

	private Dictionary<Type, object> services = new Dictionary<Type, object>();

	public void RegisterService<T>(T service)
	{
		services[typeof(T)] = service;
	}

	public T GetService<T>()
	{
		object service;
		if (services.TryGetValue(typeof(T), out service))
			return (T)service;

		return default(T);
	}

	//Forgets every service, when the scene that holds them goes.
	public static void Reset()
	{
		instance = null;
	}
}
