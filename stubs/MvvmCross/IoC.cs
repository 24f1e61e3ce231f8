// Stand-in for MvvmCross (not served here): MvvmCross.IoC, a small thread-safe container and the
// CreatableTypes().EndingWith(..).AsInterfaces().RegisterAsLazySingleton() registration chain.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using MvvmCross.Exceptions;

namespace MvvmCross.IoC
{
    /// <summary>
    /// Declares only the ten members below; MvvmCross's IMvxIoCProvider has more, such as
    /// TryResolve, so calls to those have nothing to bind to in this stub.
    /// </summary>
    public interface IMvxIoCProvider
    {
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        bool CanResolve<T>();
        bool CanResolve(Type type);
        void RegisterSingleton<T>(T instance) where T : class;
        void RegisterSingleton<T>(Func<T> factory) where T : class;
        void RegisterSingleton(Type type, Func<object> factory);
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);
    }

    public class MvxIoCContainer : IMvxIoCProvider
    {
        private readonly object gate = new object();
        private readonly Dictionary<Type, Func<object>> resolvers = new Dictionary<Type, Func<object>>();

        public T Resolve<T>() where T : class
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            Func<object> resolver;
            lock (gate)
            {
                resolvers.TryGetValue(type, out resolver);
            }
            if (resolver == null)
            {
                throw new MvxException("Failed to resolve type " + type.FullName + ": nothing is registered for it");
            }
            return resolver();
        }

        public bool CanResolve<T>()
        {
            return CanResolve(typeof(T));
        }

        public bool CanResolve(Type type)
        {
            lock (gate)
            {
                return type != null && resolvers.ContainsKey(type);
            }
        }

        public void RegisterSingleton<T>(T instance) where T : class
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }
            Register(typeof(T), () => instance);
        }

        public void RegisterSingleton<T>(Func<T> factory) where T : class
        {
            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }
            RegisterSingleton(typeof(T), () => factory());
        }

        // Lazy: the factory runs once, on the first Resolve, whatever the thread; a failed build is not
        // kept, so a later Resolve tries again.
        public void RegisterSingleton(Type type, Func<object> factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }
            var singleton = new MvxLazySingleton(type, factory);
            Register(type, singleton.Get);
        }

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
        {
            Register(typeof(TFrom), () => IoCConstruct(typeof(TTo)));
        }

        public T IoCConstruct<T>() where T : class
        {
            return (T)IoCConstruct(typeof(T));
        }

        // A new instance through the public constructor, parameters resolved from the container. With more
        // than one public constructor the longest one whose parameters can all be resolved is used.
        public object IoCConstruct(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length)
                .ToList();
            if (type.IsAbstract || type.IsInterface || constructors.Count == 0)
            {
                throw new MvxException("Failed to construct " + type.FullName + ": no public constructor on a concrete type");
            }
            var constructor = constructors.Count == 1
                ? constructors[0]
                : constructors.FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType) || p.HasDefaultValue))
                  ?? constructors[0];

            var parameters = constructor.GetParameters();
            var arguments = new object[parameters.Length];
            for (var i = 0; i < parameters.Length; i++)
            {
                var parameter = parameters[i];
                if (!CanResolve(parameter.ParameterType) && parameter.HasDefaultValue)
                {
                    arguments[i] = parameter.DefaultValue;
                    continue;
                }
                try
                {
                    arguments[i] = Resolve(parameter.ParameterType);
                }
                catch (MvxException e)
                {
                    throw new MvxException("Failed to construct " + type.FullName + ": parameter " + parameter.Name +
                        " (" + parameter.ParameterType.FullName + ") cannot be resolved. " + e.Message);
                }
            }
            try
            {
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private void Register(Type type, Func<object> resolver)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            lock (gate)
            {
                resolvers[type] = resolver;
            }
        }
    }

    // Built once on first Get (thread-safe); a failed build is not kept; a same-thread cycle throws.
    internal sealed class MvxLazySingleton
    {
        private readonly Type type;
        private readonly object gate = new object();
        private Func<object> factory;
        private volatile bool created;
        private object instance;
        private int buildingThread;

        public MvxLazySingleton(Type type, Func<object> factory)
        {
            this.type = type;
            this.factory = factory;
        }

        public object Get()
        {
            if (created)
            {
                return instance;
            }
            lock (gate)
            {
                if (created)
                {
                    return instance;
                }
                if (buildingThread == Thread.CurrentThread.ManagedThreadId)
                {
                    throw new MvxException("Failed to resolve " + type.FullName + ": its construction needs itself (a cycle)");
                }
                buildingThread = Thread.CurrentThread.ManagedThreadId;
                try
                {
                    instance = factory();
                    created = true;
                    factory = null;
                    return instance;
                }
                finally
                {
                    buildingThread = 0;
                }
            }
        }
    }

    // One implementation type and the service types (its interfaces) it is registered under.
    public class ServiceTypeAndImplementationTypePair
    {
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }

        public List<Type> ServiceTypes { get; private set; }
        public Type ImplementationType { get; private set; }
    }

    public static class MvxTypeExtensions
    {
        // Concrete classes of the assembly that have a public constructor.
        internal static IEnumerable<Type> CreatableTypes(this Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            return types
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters)
                .Where(t => t.GetConstructors(BindingFlags.Public | BindingFlags.Instance).Length > 0)
                .ToList();
        }

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
        {
            return types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));
        }

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
        {
            return types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));
        }

        // Per implementation type one instance, built on the first Resolve of any of its interfaces and shared
        // by all of them.
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            var ioc = Mvx.IoCProvider;
            foreach (var pair in pairs.ToList())
            {
                if (pair.ServiceTypes.Count == 0)
                {
                    continue;
                }
                var implementationType = pair.ImplementationType;
                var singleton = new MvxLazySingleton(implementationType, () => ioc.IoCConstruct(implementationType));
                foreach (var serviceType in pair.ServiceTypes)
                {
                    ioc.RegisterSingleton(serviceType, singleton.Get);
                }
            }
        }
    }
}
