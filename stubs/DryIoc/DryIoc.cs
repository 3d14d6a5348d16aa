// Stand-in for DryIoc: the container interface (named as a property type only) and the reflection helper DataService calls.
using System;
using System.Reflection;

namespace DryIoc
{
    public interface IContainer
    {
    }

    public static class ReflectionTools
    {
        /// <summary>The named property of the type, or null; with includeBase false only the type's own declared properties count.</summary>
        public static PropertyInfo Property(Type type, string name, bool includeBase = false)
        {
            var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
            if (!includeBase) flags |= BindingFlags.DeclaredOnly;
            return type.GetProperty(name, flags);
        }
    }
}
