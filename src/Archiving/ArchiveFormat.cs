namespace Siemens.Automation.Archiving
{
    /// <summary>
    /// Enumeration of different archive formats.
    /// </summary>
    public enum ArchiveFormat
    {
        /// <summary>
        /// Zip archive format.
        /// </summary>
        Zip
    }
}
