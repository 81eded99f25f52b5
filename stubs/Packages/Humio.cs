// Stand-in for the Serilog.Sinks.Humio package, which no registry here serves. The Humio server can't
// be had, so the sink prints each event with its tags.
using System;
using System.Collections.Generic;
using System.Linq;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog.Sinks.Humio
{
    /// <summary>
    /// Where and how events are ingested.
    /// </summary>
    public class HumioSinkConfiguration
    {
        public string IngestToken { get; set; }

        public IEnumerable<KeyValuePair<string, string>> Tags { get; set; }
    }

    /// <summary>
    /// Adds the Humio sink to a logger configuration.
    /// </summary>
    public static class HumioSinkExtensions
    {
        public static LoggerConfiguration HumioSink(this LoggerSinkConfiguration sinkConfiguration, HumioSinkConfiguration configuration)
        {
            return sinkConfiguration.Sink(new HumioSink(configuration));
        }
    }

    /// <summary>
    /// Prints each event with the configured tags instead of sending it.
    /// </summary>
    class HumioSink : ILogEventSink
    {
        readonly string _tags;

        public HumioSink(HumioSinkConfiguration configuration)
        {
            _tags = string.Join(",", (configuration.Tags ?? Enumerable.Empty<KeyValuePair<string, string>>()).Select(tag => $"{tag.Key}={tag.Value}"));
        }

        public void Emit(LogEvent logEvent)
        {
            Console.WriteLine($"humio [{_tags}] {logEvent.Level}: {logEvent.RenderMessage()}");
        }
    }
}
