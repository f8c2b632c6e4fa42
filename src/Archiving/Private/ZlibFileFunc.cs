/*
 * Callback table passed by reference to the native unzip open. Its field order must match the
 * native function-pointer structure, and StreamFunctions fills every delegate and leaves Opaque at
 * zero.
 */
using System;

namespace Siemens.Automation.Archiving.Private
{
    internal struct ZlibFileFunc
    {
        public StreamFunctions.OpenFileFunc OpenFile;
        public StreamFunctions.ReadFileFunc ReadFile;
        public StreamFunctions.WriteFileFunc WriteFile;
        public StreamFunctions.TellFileFunc TellFile;
        public StreamFunctions.SeekFileFunc SeekFile;
        public StreamFunctions.CloseFileFunc CloseFile;
        public StreamFunctions.TesterrorFileFunc ErrorFile;
        public IntPtr Opaque;
    }
}
