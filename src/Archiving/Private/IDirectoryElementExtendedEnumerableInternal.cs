using System;

namespace Siemens.Automation.Archiving.Private
{
    /// <summary>
    /// Internal interface for directory collections which shall allow adding elements as well.
    /// </summary>
    /// <typeparam name="T">The type of the directory element.</typeparam>
    internal interface IDirectoryElementExtendedEnumerableInternal<T> : IDirectoryElementExtendedEnumerable<T> where T : IDirectoryElement
    {
        /// <summary>
        /// Adds a directory element instance to the collection.
        /// </summary>
        /// <param name="directoryElement">The directory element instance to add. Must not be null.</param>
        void Add(T directoryElement);

        /// <summary>
        /// Gets a value indicating whether the collection contains no elements.
        /// </summary>
        Boolean IsEmpty { get; }
    }
}
