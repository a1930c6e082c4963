using System;

namespace Elrenex.Features.Server.Cmd
{
    /// <summary>
    /// Reads "-flag value" pairs from the program's command line.
    /// </summary>
    public static class CommandLineUtils
    {
        /// <summary>
        /// The value after the flag, or null when the flag is absent or last.
        /// </summary>
        public static string GetCommandArgument(string name)
        {
            var args = Environment.GetCommandLineArgs();
            for (var i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == name)
                    return args[i + 1];
            }

            return null;
        }
    }
}
