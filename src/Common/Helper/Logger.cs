using System;
using System.Diagnostics;

namespace Common.Helper
{
    /// <summary>
    /// Writes one line a call through System.Diagnostics.Trace, so the program using the library
    /// chooses where the log goes with its trace listeners.
    /// </summary>
    public static class Logger
    {
        public static void DebugInfo(string message, int eventId)
        {
            Trace.WriteLine($"DEBUG {eventId}: {message}");
        }

        public static void Error(Exception ex, int eventId, string source)
        {
            Trace.WriteLine($"ERROR {eventId} {source}: {ex}");
        }
    }
}
