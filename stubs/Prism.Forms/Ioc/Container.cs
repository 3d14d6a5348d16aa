// Stand-in for Prism.Ioc (Prism.Core/Prism.Forms) and the DryIoc container extension (Prism.DryIoc.Forms):
// registrations by type and name, singletons, instances, constructor injection (greediest resolvable constructor),
// unregistered concrete types, open generics, and per-resolution overrides (the page-bound navigation service).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prism.Mvvm;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        void RegisterInstance(Type type, object instance);
        void RegisterSingleton(Type from, Type to);
        void Register(Type from, Type to);
        void Register(Type from, Type to, string name);
        bool IsRegistered(Type type);
        bool IsRegistered(Type type, string name);
    }

    public interface IContainerProvider
    {
        object Resolve(Type type);
        object Resolve(Type type, string name);
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }

    public interface IContainerExtension : IContainerRegistry, IContainerProvider
    {
        void FinalizeExtension();
    }

    public class ContainerResolutionException : Exception
    {
        public ContainerResolutionException(Type type, string message, Exception inner = null)
            : base($"Cannot resolve {type.FullName}: {message}", inner) { ServiceType = type; }

        public Type ServiceType { get; }
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
        public static T Resolve<T>(this IContainerProvider provider, string name) => (T)provider.Resolve(typeof(T), name);
        public static T Resolve<T>(this IContainerProvider provider, params (Type Type, object Instance)[] parameters) => (T)provider.Resolve(typeof(T), parameters);
    }

    public static class IContainerRegistryExtensions
    {
        public static void RegisterInstance<TInterface>(this IContainerRegistry registry, TInterface instance) => registry.RegisterInstance(typeof(TInterface), instance);
        public static void RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));
        public static void RegisterSingleton<T>(this IContainerRegistry registry) => registry.RegisterSingleton(typeof(T), typeof(T));
        public static void RegisterSingleton(this IContainerRegistry registry, Type type) => registry.RegisterSingleton(type, type);
        public static void Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.Register(typeof(TFrom), typeof(TTo));
        public static void Register<TFrom, TTo>(this IContainerRegistry registry, string name) where TTo : TFrom => registry.Register(typeof(TFrom), typeof(TTo), name);
        public static void Register<T>(this IContainerRegistry registry) => registry.Register(typeof(T), typeof(T));
        public static void Register(this IContainerRegistry registry, Type type) => registry.Register(type, type);
        public static bool IsRegistered<T>(this IContainerRegistry registry) => registry.IsRegistered(typeof(T));

        /// <summary>Registers a page under a navigation key (its class name by default).</summary>
        public static void RegisterForNavigation(this IContainerRegistry registry, Type viewType, string name)
        {
            registry.Register(typeof(object), viewType, string.IsNullOrEmpty(name) ? viewType.Name : name);
        }

        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null)
            => registry.RegisterForNavigation(typeof(TView), name);

        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null)
        {
            ViewModelLocationProvider.Register(typeof(TView).ToString(), typeof(TViewModel));
            registry.RegisterForNavigation(typeof(TView), name);
        }
    }
}

namespace Prism.DryIoc
{
    using Prism.Ioc;

    public class DryIocContainerExtension : IContainerExtension
    {
        private sealed class Registration
        {
            public Type To;
            public bool Singleton;
            public object Instance;
            public bool Created;
        }

        private readonly Dictionary<(Type, string), Registration> _registrations = new Dictionary<(Type, string), Registration>();
        private readonly object _sync = new object();
        [ThreadStatic] private static List<Type> _building;

        public DryIocContainerExtension()
        {
            RegisterInstance(typeof(IContainerProvider), this);
            RegisterInstance(typeof(IContainerRegistry), this);
            RegisterInstance(typeof(IContainerExtension), this);
        }

        public void FinalizeExtension() { }

        public void RegisterInstance(Type type, object instance) => Add(type, null, new Registration { To = instance?.GetType() ?? type, Singleton = true, Instance = instance, Created = true });
        public void RegisterSingleton(Type from, Type to) => Add(from, null, new Registration { To = to, Singleton = true });
        public void Register(Type from, Type to) => Add(from, null, new Registration { To = to });
        public void Register(Type from, Type to, string name) => Add(from, name, new Registration { To = to });
        public bool IsRegistered(Type type) => IsRegistered(type, null);

        public bool IsRegistered(Type type, string name)
        {
            lock (_sync) return _registrations.ContainsKey((type, name));
        }

        private void Add(Type from, string name, Registration registration)
        {
            lock (_sync) _registrations[(from, name)] = registration;
        }

        public object Resolve(Type type) => Resolve(type, null, Array.Empty<(Type, object)>());
        public object Resolve(Type type, string name) => Resolve(type, name, Array.Empty<(Type, object)>());
        public object Resolve(Type type, params (Type Type, object Instance)[] parameters) => Resolve(type, null, parameters);

        private object Resolve(Type type, string name, (Type Type, object Instance)[] overrides)
        {
            foreach (var o in overrides)
                if (type.IsAssignableFrom(o.Type)) return o.Instance;

            var registration = Find(type, name);
            if (registration == null)
            {
                if (name != null) throw new ContainerResolutionException(type, $"nothing is registered under the name '{name}'.");
                if (!IsConcrete(type)) throw new ContainerResolutionException(type, "it is not registered and is not a concrete class.");
                return Create(type, overrides);
            }
            var to = registration.To.IsGenericTypeDefinition ? registration.To.MakeGenericType(type.GetGenericArguments()) : registration.To;
            if (!registration.Singleton) return Create(to, overrides);
            lock (_sync)
            {
                if (!registration.Created)
                {
                    registration.Instance = Create(to, Array.Empty<(Type, object)>());
                    registration.Created = true;
                }
                return registration.Instance;
            }
        }

        private Registration Find(Type type, string name)
        {
            lock (_sync)
            {
                if (_registrations.TryGetValue((type, name), out var r)) return r;
                if (type.IsGenericType && _registrations.TryGetValue((type.GetGenericTypeDefinition(), name), out r))
                {
                    if (!r.Singleton) return r;
                    // An open generic singleton gets one instance per closed type.
                    var closed = new Registration { To = r.To.MakeGenericType(type.GetGenericArguments()), Singleton = true };
                    _registrations[(type, name)] = closed;
                    return closed;
                }
                return null;
            }
        }

        private static bool IsConcrete(Type type)
            => type.IsClass && !type.IsAbstract && !type.IsGenericTypeDefinition && type != typeof(string)
               && !typeof(Delegate).IsAssignableFrom(type) && !type.IsArray;

        private bool CanSupply(ParameterInfo p, (Type Type, object Instance)[] overrides)
        {
            var t = p.ParameterType;
            // Unlike DryIoc under Prism's rules, which builds any unregistered concrete class it
            // can construct, a parameter typed as a Page is supplied here only when registered or
            // overridden.
            if (overrides.Any(o => t.IsAssignableFrom(o.Type)) || Find(t, null) != null) return true;
            // Pages are never built as another type's dependency unless registered.
            return IsConcrete(t) && !typeof(Xamarin.Forms.Page).IsAssignableFrom(t);
        }

        private object Create(Type type, (Type Type, object Instance)[] overrides)
        {
            var building = _building ??= new List<Type>();
            if (building.Contains(type))
                throw new ContainerResolutionException(type, "circular dependency: " + string.Join(" -> ", building.Select(b => b.Name)) + " -> " + type.Name);
            building.Add(type);
            try
            {
                var ctors = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).ToList();
                if (ctors.Count == 0) throw new ContainerResolutionException(type, "it has no public constructor.");
                ContainerResolutionException last = null;
                foreach (var ctor in ctors)
                {
                    var ps = ctor.GetParameters();
                    if (!ps.All(p => CanSupply(p, overrides) || p.HasDefaultValue)) continue;
                    object[] args;
                    try
                    {
                        args = ps.Select(p => CanSupply(p, overrides) ? Resolve(p.ParameterType, null, overrides) : p.DefaultValue).ToArray();
                    }
                    catch (ContainerResolutionException ex)
                    {
                        last = ex;
                        continue;
                    }
                    try
                    {
                        return ctor.Invoke(args);
                    }
                    catch (TargetInvocationException ex) when (ex.InnerException != null)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    }
                }
                throw new ContainerResolutionException(type, "no constructor has arguments the container can supply.", last);
            }
            finally
            {
                building.RemoveAt(building.Count - 1);
            }
        }
    }
}
