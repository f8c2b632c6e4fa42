using System;
using Siemens.Automation.CompatibilityCheck;

namespace StatementExample
{
    /// <summary>
    /// Asks whether the installed products are compatible, as a calling program does, and prints
    /// the answer.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            var statement = new CompatibilityStatement();
            Console.WriteLine(statement.Reaction);
            Console.WriteLine(statement.DisplayMessageCaption);
            Console.WriteLine(statement.DisplayMessage);
        }
    }
}
