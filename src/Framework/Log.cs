/*
 * Routes log messages to the console through a listener that drops any message above its own
 * configured level.
 */
using System;

namespace APIUpdater.Framework.Log
{
    public enum LogLevel
    {
        Info,
        Verbose
    }

    public interface IAPIUpdaterListener
    {
        void Log(LogLevel level, string message);
    }

    public class ConsoleListener : IAPIUpdaterListener
    {
        public ConsoleListener(LogLevel level)
        {
            Level = level;
        }

        public LogLevel Level { get; }

        public void Log(LogLevel level, string message)
        {
            // Info is 0 and Verbose is 1, so an Info listener drops Verbose messages.
            if (level <= Level)
                Console.WriteLine(message);
        }
    }
}
