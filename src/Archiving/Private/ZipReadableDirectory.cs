/*
 * Supplies zip-specific children to the ReadableDirectory tree builder: subdirectories are
 * ZipReadableDirectory instances with this directory as parent, and files are ZipReadableFile
 * instances.
 */
using System;

namespace Siemens.Automation.Archiving.Private
{
    internal sealed class ZipReadableDirectory : ReadableDirectory
    {
        private ZipReadableDirectory(IPathProviderInternal parentDirectory, String name) : base(parentDirectory, name)
        {
        }

        public ZipReadableDirectory()
        {
        }

        protected override IFile CreateFile(IDirectory archive, String name, Int64 size, DateTime timestamp)
        {
            // The archive must be a ZipExtractor, or the cast throws InvalidCastException.
            return new ZipReadableFile((ZipExtractor)archive, this, name, size, timestamp);
        }

        protected override ReadableDirectory CreateDirectory(String name)
        {
            return new ZipReadableDirectory(this, name);
        }
    }
}
