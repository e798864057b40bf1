// Stand-in for the document shell's ReflectionStudio.Core event and trace services: only the members
// this module calls. Tracer writes to standard error, EventDispatcher raises StatusChanged.
using System;

namespace ReflectionStudio.Core.Events
{
    public enum StatusEventType { Debug, Cerate, Error }

    public class StatusEventArgs : EventArgs
    {
        public StatusEventArgs(string message, StatusEventType type) { Message = message; Type = type; }
        public string Message { get; }
        public StatusEventType Type { get; }
    }

    public class EventDispatcher
    {
        public static EventDispatcher Instance { get; } = new EventDispatcher();

        public event EventHandler<StatusEventArgs> StatusChanged;

        public void RaiseStatus(string message, StatusEventType type)
        {
            Tracer.Verbose(type.ToString(), message);
            StatusChanged?.Invoke(this, new StatusEventArgs(message, type));
        }
    }

    public static class Tracer
    {
        public static void Error(string where, Exception ex) => Console.Error.WriteLine("[Error] " + ex.Message + Environment.NewLine + where);

        public static void Speak(string message) => Console.Error.WriteLine("[Info] " + message);

        public static void Verbose(string where, string message) => Console.Error.WriteLine("[Verbose] " + where + " " + message);
    }
}
