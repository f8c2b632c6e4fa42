/*
 * Validates command-line arguments of the form -name=value and keeps only the file they name. The
 * accepted names are -caller and -file; the -caller value must be setup or tiap and is then
 * dropped. The file must exist and must not be read-only.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Siemens.Automation.CompatibilityCheck
    {
    /// <summary>
    /// Class for checking and exposing the command line arguments.
    /// </summary>
    sealed class Arguments
        {
        readonly FileInfo m_FileInfo;

        /// <exception cref="ArgumentException">Invalid argument</exception>
        internal Arguments(IEnumerable<string> args)
            {
            FileInfo fileInfo = null;
            foreach (string arg in args)
                {
                if (string.IsNullOrEmpty (arg))
                    throw new ArgumentException ("Empty argument is not allowed", "args");

				// Splitting on every '=' rejects values that contain one: "-file=a=b.xml" gives
				// three parts.
				string[] parts = arg.Split ('=');
                if (parts.Length != 2)
                    throw new ArgumentException ("Each argument should have syntax: -name=value", "args");

                string argument = parts[0];

                // Names are matched case-sensitively, so "-File" is rejected; the caller value is
                // lowered first, so "Setup" passes.
                switch (argument)
                    {
                    case "-caller":
                        argument = parts[1].ToLowerInvariant();
                        if (argument != "setup" && argument != "tiap")
                            throw new ArgumentException ("Unsupported caller type", "args");
                        break;

                    case "-file":
                        // A later -file replaces an earlier one.
                        fileInfo = new FileInfo (parts[1]);
                        break;

                    default:
                        throw new ArgumentException ("Unsupported argument", "args");
                    }
                }

            if (fileInfo == null)
                throw new ArgumentException("Missing argument '-file'", "args");
                            
            if (!fileInfo.Exists)
                throw new ArgumentException("Argument '-file' contains a not existing filename", "args");

            // Read-only is refused because SetupInfo.AppendSave later writes the result back into
            // this file.
            if (fileInfo.IsReadOnly)
                throw new ArgumentException ("Argument '-file' references a read only file", "args");

            m_FileInfo = fileInfo;
            }

        internal FileInfo FileInfo {
            get {
                return m_FileInfo;
                }
            }
		}
	}
