/*
 * Builds a debug console logger and a ReactiveService that writes its telemetry to standard
 * output. Each argument after the first is then reported: one that parses as a Feature becomes an
 * enter, a click-stream and an exit, and one that fails to parse becomes an exception event. Close
 * runs once, after the loop.
 */
using CertifiedVersionEngine.Client.UsageData;
using Quest.Reactive;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Example
{
    /// <summary>
    /// Reports a session with the features named on the command line: the tier first, then one
    /// Feature name an argument.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            // With using var the logger is disposed at the end of Main, so it is still alive when
            // Close runs.
            using var logger = new LoggerConfiguration().MinimumLevel.Debug().WriteTo.Console().CreateLogger();
            var service = new ReactiveService(
                new Guid("6f1c2a4e-3b7d-4e59-9a10-2c8d5e7f0b31"),
                new Guid("a2e94b0c-58d1-4f36-b7c2-91d0e4a6f85d"),
                args.FirstOrDefault(),
                new Version(1, 0, 0),
                new ReactiveTelemetry(Console.Out),
                logger,
                true);

            foreach (var argument in args.Skip(1))
            {
                try
                {
                    // A name that Feature does not define throws ArgumentException, which the
                    // catch below reports as an exception event in place of the three feature
                    // events.
                    var feature = Enum.Parse<Feature>(argument);
                    // The exit below passes this token back so that it pairs with this enter.
                    var token = service.FeatureEnterEvent(feature);
                    service.FeatureClickStreamEvent(feature, new Dictionary<string, string> { ["Argument"] = argument });
                    service.FeatureExitEvent(token, feature);
                }
                catch (ArgumentException exception)
                {
                    service.DotNetExceptionEvent(exception, new Dictionary<string, string> { ["Argument"] = argument });
                }
            }

            service.Close();
        }
    }
}
