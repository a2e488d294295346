/*
 * Builds an object through its public parameterless constructor, then copies each public
 * property's DefaultValueAttribute value onto it. Properties without the attribute keep whatever
 * the constructor left.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Zenmevel.Core.Settings
{
    internal class DefaultValueFactory
    {
        public static T CreateWithDefaults<T>()
        {
            return (T)CreateWithDefaults(typeof(T));
        }

        public static object CreateWithDefaults(Type type)
        {
            // Activator.CreateInstance throws if the type has no public parameterless constructor.
            var instance = Activator.CreateInstance(type);
            foreach (var property in type.GetProperties())
            {
                var defaultValue = property.GetCustomAttribute<DefaultValueAttribute>();
                if (defaultValue != null)
                {
                    property.SetValue(instance, defaultValue.Value);
                }
            }

            return instance;
        }
    }
}
