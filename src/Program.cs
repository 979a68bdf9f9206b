/*
 * Builds a text file of names taken from MovedFrom attributes. The first argument is the output
 * path; each later argument is an input path, or "@file" naming a file with one input path per
 * line. Inputs ending in "dll" are read with Mono.Cecil, and for each top-level type in the main
 * module whose MovedFrom attribute passes ShouldUpdate, the type name and each dot-separated part
 * of the old namespace are written. Any other input is copied into the output as it is. Repeated
 * names are dropped only within one assembly, not across inputs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using APIUpdater.Framework;
using APIUpdater.Framework.Log;
using APIUpdater.Framework.Util;
using Mono.Cecil;

namespace ApiUpdater.MovedFromOptimizer
{
    class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                // Any exception is printed and gives exit code 1, while a short argument list
                // gives -1.
                return RealMain(args);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return 1;
            }
        }

        public static int RealMain(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine($"Invalid command line arguments. Expected  `path of output file` and `paths of assemblies to process` and. Got {args.Length} args.");
                return -1;
            }

            var logger = Utils.ConsoleListenerWithLogLevelFromEnvironmentVarFor("MovedFromOptimizer");

            using (var outputFile = File.CreateText(args[0]))
            {
                // All "@" lists are expanded before processing starts, keeping the order of the
                // arguments.
                var toProcess = args.Skip(1).SelectMany(Resolve).ToArray();

                for (int i = 0; i < toProcess.Length; i++)
                {
                    var assemblyPath = toProcess[i];
                    // Anything not ending in "dll" takes the text-copy path, whatever its
                    // extension.
                    if (assemblyPath.EndsWith("dll"))
                        CollectMovedFromTypeNamesFromAssembly(assemblyPath, outputFile, logger);
                    else
                        CollectMovedFromTypeNamesFromPreviouslyWrittenOutputFile(assemblyPath, outputFile);
                }
            }

            return 0;
        }

        private static IEnumerable<string> Resolve(string arg)
        {
            if (arg.StartsWith("@"))
            {
                // Each line is yielded as a path, blank lines included.
                foreach (var path in File.ReadAllLines(arg.Substring(1)))
                {
                    yield return path;
                }
            }
            else
            {
                yield return arg;
            }
        }

        private static void CollectMovedFromTypeNamesFromPreviouslyWrittenOutputFile(string arg, StreamWriter outputFile)
        {
            outputFile.Write(File.ReadAllText(arg));
        }

        private static void CollectMovedFromTypeNamesFromAssembly(string assemblyPath, StreamWriter outputFile, IAPIUpdaterListener logger)
        {
            logger.Log(LogLevel.Verbose, "Processing " + assemblyPath);
            Stopwatch sw = Stopwatch.StartNew();
            // Deferred mode reads metadata only as it is accessed.
            using (var assembly = AssemblyDefinition.ReadAssembly(assemblyPath, new ReaderParameters(ReadingMode.Deferred)))
            {
                var typeCount = 0;

                // The set is created per assembly, so the same name can appear again from a later
                // input.
                var collectedNames = new HashSet<string>();
                foreach (var type in assembly.MainModule.Types)
                {
                    // The match is a substring test on the constructor name; more than one
                    // matching attribute makes SingleOrDefault throw.
                    var movedFromAttr = type.CustomAttributes.SingleOrDefault(ca => ca.Constructor.FullName.Contains("UnityEngine.Scripting.APIUpdating.MovedFromAttribute"));
                    if (movedFromAttr != null && ShouldUpdate(movedFromAttr, type, out var oldNamespace, out var oldTypeName))
                    {
                        if (collectedNames.Add(oldTypeName))
                            outputFile.WriteLine(oldTypeName);
                        // A namespace "A.B.C" writes the parts "A", "B" and "C" as separate lines,
                        // sharing the duplicate check with type names; a null namespace writes none.
                        foreach (var part in oldNamespace?.Split('.') ?? Array.Empty<string>())
                        {
                            if (collectedNames.Add(part))
                                outputFile.WriteLine(part);
                        }
                        // This counts types, not lines written.
                        typeCount++;
                    }
                }

                sw.Stop();
                logger.Log(LogLevel.Verbose, $"Found {typeCount} types in {sw.ElapsedMilliseconds}ms.");
            }
        }

        static bool ShouldUpdate(CustomAttribute movedFromAttr, TypeDefinition movedType, out string sourceNamespace, out string sourceTypeName)
        {
            // The name comes from the type itself; the attribute supplies only the namespace and
            // the flag.
            sourceTypeName = movedType.AsUnqualifiedCSharpTypeReferenceName();

            // With one constructor argument, that argument is the namespace and the type always
            // counts; otherwise argument 0 is the flag and argument 1 the namespace, so (true,
            // "A.B") gives "A.B" and true.
            if (movedFromAttr.Constructor.Parameters.Count == 1)
            {
                sourceNamespace = (string)movedFromAttr.ConstructorArguments[0].Value;
                return true;
            }

            sourceNamespace = (string)movedFromAttr.ConstructorArguments[1].Value;
            return (bool)movedFromAttr.ConstructorArguments[0].Value;
        }
    }

}
