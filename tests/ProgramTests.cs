/*
 * Drives the optimizer's Main end to end with the engine stub as input. Run puts the output file
 * in a per-test temporary directory, redirects the console, and returns the exit code, the file's
 * text or null, and what was printed.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using ApiUpdater.MovedFromOptimizer;
using Xunit;

// One class: the tests share the console and the environment.
public class ProgramTests
{
    static readonly string Stub = typeof(EngineStub.Widget).Assembly.Location;
    /// <summary>
    /// Expected text for one stub assembly: Old appears once though two types name it, Kept is
    /// absent, and nothing follows Renamed.
    /// </summary>
    const string Names = "Widget\nOld\nWidgets\nPair<TFirst, TSecond>\nPairs\nRenamed\n";
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own directory.
    /// </summary>
    readonly string dir = Directory.CreateTempSubdirectory().FullName;

    (int, string, string) Run(params string[] args)
    {
        var console = new StringWriter();
        Console.SetOut(console);
        var output = Path.Combine(dir, "out.txt");
        var code = Program.Main([output, .. args]);
        // Null means that Main wrote no output file.
        return (code, File.Exists(output) ? File.ReadAllText(output) : null, console.ToString());
    }

    [Fact]
    public void WritesOldNamesOfMovedTypesOncePerAssembly()
    {
        var (code, output, _) = Run(Stub);
        Assert.Equal(0, code);
        Assert.Equal(Names, output);
    }

    [Fact]
    public void CopiesEarlierOutputFilesInArgumentOrder()
    {
        var earlier = Path.Combine(dir, "earlier.txt");
        File.WriteAllText(earlier, "Earlier\n");
        Assert.Equal("Earlier\n" + Names + "Earlier\n", Run(earlier, Stub, earlier).Item2);
    }

    [Fact]
    public void ExpandsListFileAndRepeatsNamesForEachAssembly()
    {
        var list = Path.Combine(dir, "list");
        File.WriteAllLines(list, [Stub, Stub]);
        Assert.Equal(Names + Names, Run("@" + list).Item2);
    }

    [Fact]
    public void ReturnsMinusOneForFewerThanTwoArguments() =>
        Assert.Equal(-1, Program.Main(["out.txt"]));

    [Fact]
    public void ReturnsOneWhenAnInputCannotBeRead() =>
        Assert.Equal(1, Run(Path.Combine(dir, "missing.dll")).Item1);

    [Fact]
    public void LogsAtTheLevelNamedInTheEnvironment()
    {
        // Verbose logs, while an unknown name or an unset variable falls back to Info, which
        // prints nothing.
        foreach (var (level, logs) in new[] { ("verbose", true), ("Loud", false), (null, false) })
        {
            // Setting it to null removes the variable.
            Environment.SetEnvironmentVariable("MovedFromOptimizer_LOG_LEVEL", level);
            var console = Run(Stub).Item3;
            if (logs)
                Assert.Matches($"^Processing {Regex.Escape(Stub)}\nFound 3 types in \\d+ms.\n$", console);
            else
                Assert.Empty(console);
        }
    }
}
