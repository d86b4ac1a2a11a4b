/*
 * Console trace listener that puts the category between two resource strings before each message;
 * every overload funnels into Write(message, category), and WriteLine appends another resource
 * string.
 */
using System;


internal sealed class ConsoleTraceListener : System.Diagnostics.TraceListener {
    public override void Write(string message) {
        Write(message, string.Empty);
    }
    public override void Write(string message, string category) {
        System.Console.Write(ResourceLookup.GetString(-1282655085) + category + ResourceLookup.GetString(-1282655080) + message);
    }
    public override void WriteLine(string message) {
        Write(message + ResourceLookup.GetString(-1282657439));
    }
    public override void WriteLine(string message, string category) {
        Write(message + ResourceLookup.GetString(-1282657439), category);
    }
}
