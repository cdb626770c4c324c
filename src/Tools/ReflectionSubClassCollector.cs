using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Tools
{
    /// <summary>
    /// Reflection helper class.
    /// </summary>
    public static class ReflectionSubClassCollector
    {
        /// <summary>
        /// Get instances of all non-abstract subclasses of type T in the assembly that declares T,
        /// each created with the given constructor arguments.
        /// </summary>
        /// <returns>A list of instantiated subclasses of type T</returns>
        /// <typeparam name="T">The base class whose subclasses are instantiated</typeparam>
        /// <param name="constructorArgs">Constructor arguments to pass to the instantiation of each subclass</param>
        public static List<T> GetEnumerableOfType<T>(params object[] constructorArgs) where T : class
        {
            var objects = new List<T>();
            var types = Assembly.GetAssembly(typeof(T)).GetTypes();

            // Only types in the assembly that declares T are searched, so subclasses in other
            // assemblies are not found.
            foreach(var type in types.Where(myType => myType.IsClass && !myType.IsAbstract && myType.IsSubclassOf(typeof(T))))
            {
                // Each subclass must have a constructor matching constructorArgs, otherwise
                // Activator throws and no list is returned.
                objects.Add((T)Activator.CreateInstance(type, constructorArgs));
            }

            return objects;
        }
    }
}
