namespace Siemens.Automation.Archiving.Private
{
    /// <summary>
    /// Interface which is used for all directory entries which are able to deliver the complete internal (relative) path of them.
    /// </summary>
    internal interface IPathProviderInternal : IDirectoryElement
    {
        /// <summary>
        /// Gets the complete internal archive path of this directory element.
        /// </summary>
        /// <returns>The complete internal archive path of this directory element.</returns>
        /// <remarks>
        /// The elements are slash ('/') seperated.
        /// It always has a trailing slash and never a leading slash.
        /// An empty path means the root directory.
        /// </remarks>
        string GetInternalPath();
    }
}
