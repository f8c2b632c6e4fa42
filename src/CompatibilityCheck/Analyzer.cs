/*
 * Runs the check end to end: it parses the arguments, loads the setup file, compares the requested
 * changes with the installed products and writes the result back into the same file. Returns 0 on
 * success, -1 for bad arguments, -2 for XML errors while loading and -3 for any failure computing
 * the result.
 */
using System;
using System.Xml;
using System.Diagnostics.CodeAnalysis;
using Siemens.Automation.CompatibilityCheck.InfoBase;

namespace Siemens.Automation.CompatibilityCheck
    {
    /// <summary>
    /// Main entry point.
    /// </summary>
    public static class Analyzer
        {
        internal static int Main(string[] args)
			{
			Arguments arguments;
            try
                {
                arguments = new Arguments (args);
				}
			catch (Exception)
			    {
				return -1;
				}

			SetupInfo setupInfo;
			try
				{
				setupInfo = new SetupInfo (arguments.FileInfo);
				}
            catch (XmlException)
                {
				return -2;
				}

			CompatibilityResult compatibilityResult;
			try
				{
                compatibilityResult = new CompatibilityResult (new SetupIncompatibilities (setupInfo.CultureInfo), new InstalledProducts(), setupInfo.ProductsToBeAdded, setupInfo.ProductsToBeRemoved);
				}
			catch
				{
				return -3;
			    }

            setupInfo.AppendSave (compatibilityResult);

		    return 0;
            }
        }
    }
