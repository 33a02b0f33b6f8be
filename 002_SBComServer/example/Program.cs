using System;
using System.Linq;
using System.Reflection;

namespace SBComServer.Example
{
    /// <summary>
    /// Does the part of the host program that creates the COM object: it holds one SBComServer and,
    /// for each line of standard input, calls the IComSucksInterface method the line names with its
    /// '|'-separated arguments (for example "AddSubject|0|Jane Doe|1980-02-03"), then prints what the
    /// call returns. Optional parameters may be left off.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            IComSucksInterface server = new SBComServer();
            string line;
            while ((line = Console.ReadLine()) != null) {
                string[] parts = line.Split('|');
                try {
                    MethodInfo method = typeof(IComSucksInterface).GetMethod(parts[0]) ?? throw new MissingMethodException(parts[0]);
                    object[] arguments = method.GetParameters()
                        .Select(p => p.Position + 1 < parts.Length ? Convert.ChangeType(parts[p.Position + 1], p.ParameterType) : p.DefaultValue)
                        .ToArray();
                    Console.WriteLine(method.Invoke(server, arguments) ?? "done");
                }
                catch (Exception e) {
                    Console.WriteLine("Error: " + (e.InnerException ?? e).Message);
                }
            }
        }
    }
}
