// Stand-in for the Yandex AppMetrica analytics SDK. Nothing is sent anywhere: reported events
// are only recorded, in order, in ReportedEvents.
using System.Collections.Generic;

public class AppMetrica
{
    private static readonly AppMetrica instance = new AppMetrica();

    /// <summary>The SDK entry point.</summary>
    public static AppMetrica Instance
    {
        get { return instance; }
    }

    /// <summary>One reported event: its name and a copy of its parameters.</summary>
    public sealed class ReportedEvent
    {
        public ReportedEvent(string name, Dictionary<string, object> parameters)
        {
            Name = name;
            Parameters = parameters;
        }

        public string Name { get; private set; }
        public Dictionary<string, object> Parameters { get; private set; }
    }

    private readonly List<ReportedEvent> reportedEvents = new List<ReportedEvent>();

    /// <summary>Every event reported so far, oldest first.</summary>
    public IList<ReportedEvent> ReportedEvents
    {
        get { return reportedEvents.AsReadOnly(); }
    }

    /// <summary>Records an event with a copy of its parameters.</summary>
    public void ReportEvent(string message, Dictionary<string, object> parameters)
    {
        var copy = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
        lock (reportedEvents) reportedEvents.Add(new ReportedEvent(message, copy));
    }
}
