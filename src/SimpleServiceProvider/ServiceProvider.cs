using System;
using System.Collections.Generic;
using System.Linq;

namespace SimpleServiceProvider;

/// <summary>
/// A small container: each service type maps to one factory, and the instance it makes is kept, so
/// every Get of a type returns the same object. A later Add for a type replaces the earlier one.
/// </summary>
internal class ServiceProvider
{
    private readonly Dictionary<Type, Func<ServiceProvider, object>> factories = new();
    private readonly Dictionary<Type, object> instances = new();

    public void Add<TService, TImplementation>() where TImplementation : TService
    {
        Add(typeof(TService), provider => provider.Create(typeof(TImplementation)));
    }

    public void Add<TService>(Func<ServiceProvider, TService> factory)
    {
        Add(typeof(TService), provider => factory(provider)!);
    }

    public void Add<TService>(object instance)
    {
        Add(typeof(TService), _ => instance);
    }

    /// <summary>
    /// Throws InvalidOperationException when nothing is registered for T.
    /// </summary>
    public T Get<T>()
    {
        return (T)Get(typeof(T));
    }

    private void Add(Type serviceType, Func<ServiceProvider, object> factory)
    {
        factories[serviceType] = factory;
        instances.Remove(serviceType);
    }

    private object Get(Type serviceType)
    {
        if (instances.TryGetValue(serviceType, out var instance))
        {
            return instance;
        }

        if (!factories.TryGetValue(serviceType, out var factory))
        {
            throw new InvalidOperationException($"No service is registered for {serviceType.Name}.");
        }

        instance = factory(this);
        instances[serviceType] = instance;
        return instance;
    }

    /// <summary>
    /// Uses the public constructor with the most parameters; each parameter is resolved from this
    /// provider.
    /// </summary>
    private object Create(Type implementationType)
    {
        var constructor = implementationType.GetConstructors()
            .OrderByDescending(candidate => candidate.GetParameters().Length)
            .First();
        var arguments = constructor.GetParameters().Select(parameter => Get(parameter.ParameterType)).ToArray();
        return constructor.Invoke(arguments);
    }
}
