using System;
using System.Collections.Generic;

namespace Siemens.Automation.Archiving
{
    /// <summary>
    /// Internal interface which is used as a mixin interface for specific Directory types.
    /// </summary>
    /// <typeparam name="T">Specific type of Directory.</typeparam>
    internal interface IDirectoryElementExtendedEnumerable<T> : IEnumerable<T>
        where T : IDirectoryElement
    {
        /// <summary>
        /// Provides an indexer for the collection.
        /// </summary>
        /// <param name="name">Name of the element that shall be get <see cref="IDirectoryElement.Name"/>.</param>
        /// <returns>The first element whose name would be <paramref name="name"/>.</returns>
        T this[String name] { get; }

        /// <summary>
        /// Checks whether an item with a given name exists within the collection.
        /// </summary>
        /// <param name="name">Name of the element that shall be located <see cref="IDirectoryElement.Name"/>.</param>
        /// <returns>Whether an element with the given name exists in the collection.</returns>
        Boolean Contains(String name);

        /// <summary>
        /// Tries to get the element with a given name from the collection.
        /// </summary>
        /// <param name="name">Name of the element that shall be located <see cref="IDirectoryElement.Name"/>.</param>
        /// <param name="archiveItem">Directory object that shall be determined.</param>
        /// <returns>Whether the object could be determined.</returns>
        Boolean TryGet(String name, out T archiveItem);

        /// <summary>
        /// Selects the elements whose names match a search pattern.
        /// </summary>
        /// <param name="pattern">The search pattern to use to match element names.</param>
        System.Collections.Generic.IEnumerable<T> Select(String pattern);
    }
}
