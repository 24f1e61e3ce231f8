// Stand-in for MvvmCross.Forms (not served here): value converters found by name. Every non-abstract
// IMvxValueConverter with a public parameterless constructor in a loaded assembly that references MvvmCross is
// registered under its type name less a "ValueConverter" or "Converter" suffix (PriceValueConverter -> "Price").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Converters;

namespace MvvmCross.Forms.Bindings
{
    internal static class MvxValueConverterRegistry
    {
        private static readonly object gate = new object();
        private static readonly Dictionary<string, IMvxValueConverter> converters = new Dictionary<string, IMvxValueConverter>();
        private static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();

        // Null when no converter of that name exists (assemblies loaded since the last look are scanned first).
        public static IMvxValueConverter Find(string name)
        {
            lock (gate)
            {
                // On a miss, assemblies loaded since the previous scan are searched, so a
                // converter can still be found on a later lookup. MvvmCross instead fills its
                // converter registry once, during setup.
                if (!converters.TryGetValue(name, out var converter))
                {
                    ScanNewAssemblies();
                    converters.TryGetValue(name, out converter);
                }
                return converter;
            }
        }

        private static void ScanNewAssemblies()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!scanned.Add(assembly) || assembly.IsDynamic || !ReferencesMvvmCross(assembly))
                {
                    continue;
                }
                foreach (var type in LoadableTypes(assembly))
                {
                    if (type.IsAbstract || type.IsGenericTypeDefinition || !typeof(IMvxValueConverter).IsAssignableFrom(type)
                        || type.GetConstructor(Type.EmptyTypes) == null)
                    {
                        continue;
                    }
                    var name = type.Name;
                    foreach (var suffix in new[] { "ValueConverter", "Converter" })
                    {
                        if (name.EndsWith(suffix, StringComparison.Ordinal) && name.Length > suffix.Length)
                        {
                            name = name.Substring(0, name.Length - suffix.Length);
                            break;
                        }
                    }
                    try
                    {
                        converters[name] = (IMvxValueConverter)Activator.CreateInstance(type);
                    }
                    catch (Exception e)
                    {
                        MvxFormsLog.Error("Creating value converter " + type.FullName, e);
                    }
                }
            }
        }

        private static bool ReferencesMvvmCross(Assembly assembly)
        {
            try
            {
                return assembly.GetReferencedAssemblies().Any(a => a.Name == "MvvmCross");
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
