using System;
using System.Linq;
using APIUpdater.Framework.Log;

namespace APIUpdater.Framework.Util
{
    public static class Utils
    {
        // The level is a LogLevel name in "<name>_LOG_LEVEL", case ignored; anything else gives Info.
        public static IAPIUpdaterListener ConsoleListenerWithLogLevelFromEnvironmentVarFor(string name)
        {
            var value = Environment.GetEnvironmentVariable(name + "_LOG_LEVEL");
            var level = Enum.GetValues<LogLevel>().FirstOrDefault(l => l.ToString().Equals(value, StringComparison.OrdinalIgnoreCase));
            return new ConsoleListener(level);
        }
    }
}
