/*
 * Tests ReactiveService against a ReactiveTelemetry that writes into a StringWriter, then reads
 * the output back as one line per event. The telemetry writes its queue only when the queue is
 * deactivated with true, so each test reads the writer only after Close. Start builds the service
 * with fixed ids, tier Pro and version 2.3.4, and Line picks out the single line of one event
 * kind.
 */
using CertifiedVersionEngine.Client.UsageData;
using Quest.Reactive;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace CertifiedVersionEngine.Client.UsageData.Tests
{
    public class ReactiveServiceTests
    {
        private static readonly Guid ProductId = new Guid("11111111-1111-1111-1111-111111111111");
        private static readonly Guid SubProductId = new Guid("22222222-2222-2222-2222-222222222222");
        private static readonly Version Version = new Version(2, 3, 4);
        private static readonly ILogger Logger = new LoggerConfiguration().CreateLogger();

        /// <summary>
        /// xUnit makes a new instance of the class for each test, so every test starts with an
        /// empty writer and a telemetry whose queue is NotActivated.
        /// </summary>
        private readonly StringWriter _writer = new StringWriter();
        private readonly ReactiveTelemetry _telemetry;

        public ReactiveServiceTests()
        {
            this._telemetry = new ReactiveTelemetry(this._writer);
        }

        private ReactiveService Start(bool reportingEnabled = true)
        {
            return new ReactiveService(ProductId, SubProductId, "Pro", Version, this._telemetry, Logger, reportingEnabled);
        }

        private string Line(string kind)
        {
            // Single throws unless exactly one line starts with the kind followed by a space, so
            // each lookup also asserts that the event was sent once. The space stops a kind from
            // matching a longer kind that begins with the same letters. The empty piece after the
            // last newline matches nothing.
            return this._writer.ToString().Split(Environment.NewLine).Single(line => line.StartsWith(kind + " "));
        }

        [Fact]
        public void SessionSendsStartAndStopWithTheSameToken()
        {
            this.Start().Close();

            var start = this.Line("AppStart");
            var stop = this.Line("AppStop");
            // The test looks for the token=<guid> field from AppStart in the AppStop line, with a
            // leading space, so the stop line must carry the same guid as its own token field.
            var token = start.Split(' ').Single(field => field.StartsWith("token="));
            Assert.Contains(" " + token, stop);
            foreach (var line in new[] { start, stop })
            {
                Assert.Contains($"subProductId={SubProductId}", line);
                Assert.Contains("version=2.3.4 tier=Pro", line);
            }
        }

        [Fact]
        public void FeatureExitPairsWithEnter()
        {
            var service = this.Start();
            var token = service.FeatureEnterEvent(Feature.DidScanOs);
            // The stub enumerates additionalData without a null check, so this test passes only if
            // the service hands the telemetry a dictionary rather than null.
            service.FeatureExitEvent(token, Feature.DidScanOs, null);
            service.Close();

            Assert.Contains($"category=Scan name=DidScanOs version=2.3.4 tier=Pro token={token}", this.Line("FeatureEnter"));
            Assert.Contains($"category=Scan name=DidScanOs version=2.3.4 tier=Pro token={token}", this.Line("FeatureExit"));
        }

        [Fact]
        public void ClickStreamSendsCategoryAndData()
        {
            var service = this.Start();
            service.FeatureClickStreamEvent(Feature.DidCheckOsCompliance, new Dictionary<string, string> { ["Page"] = "Summary" });
            service.Close();

            var line = this.Line("FeatureClickStream");
            Assert.Contains("category=Certify name=DidCheckOsCompliance", line);
            Assert.Contains(" Page=Summary", line);
        }

        [Fact]
        public void ExceptionCarriesItsTypeBesideTheCallersData()
        {
            var service = this.Start();
            service.DotNetExceptionEvent(new InvalidOperationException("broken"), new Dictionary<string, string> { ["Step"] = "Scan" });
            service.Close();

            var line = this.Line("DotNetException");
            Assert.Contains(" Step=Scan", line);
            Assert.Contains(" ExceptionDescription=System.InvalidOperationException", line);
        }

        [Fact]
        public void DeactivatedQueueGetsNoStartAndNoStop()
        {
            // After this Close the shared telemetry's queue is Deactivated, and the telemetry
            // queues events only while the queue is Activated. The test expects the second service
            // not to reactivate the queue, so nothing more is written.
            this.Start().Close();
            var first = this._writer.ToString();

            var second = this.Start();
            second.FeatureClickStreamEvent(Feature.Test);
            second.Close();

            Assert.Equal(first, this._writer.ToString());
        }

        [Fact]
        public void DisabledReportingTransmitsNothing()
        {
            // The stub queues nothing unless the user has opted in, and writes nothing unless the
            // queue is deactivated with true. The test expects false to leave the writer empty.
            var service = this.Start(false);
            service.FeatureClickStreamEvent(Feature.Test);
            service.Close();

            Assert.Equal(string.Empty, this._writer.ToString());
        }

        [Fact]
        public void ConstructorRejectsMissingArguments()
        {
            // An empty Guid and an empty tier are expected to count as missing, giving
            // ArgumentNullException just as the null version, telemetry and logger do.
            Assert.Throws<ArgumentNullException>(() => new ReactiveService(Guid.Empty, SubProductId, "Pro", Version, this._telemetry, Logger, true));
            Assert.Throws<ArgumentNullException>(() => new ReactiveService(ProductId, Guid.Empty, "Pro", Version, this._telemetry, Logger, true));
            Assert.Throws<ArgumentNullException>(() => new ReactiveService(ProductId, SubProductId, "", Version, this._telemetry, Logger, true));
            Assert.Throws<ArgumentNullException>(() => new ReactiveService(ProductId, SubProductId, "Pro", null, this._telemetry, Logger, true));
            Assert.Throws<ArgumentNullException>(() => new ReactiveService(ProductId, SubProductId, "Pro", Version, null, Logger, true));
            Assert.Throws<ArgumentNullException>(() => new ReactiveService(ProductId, SubProductId, "Pro", Version, this._telemetry, null, true));
        }
    }
}
