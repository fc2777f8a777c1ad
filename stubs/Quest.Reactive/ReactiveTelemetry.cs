// Stands in for an outside telemetry client that no registry serves; transmits to a TextWriter in
// place of the telemetry server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Quest.Reactive
{
    /// <summary>
    /// Queues each event raised while the queue is activated and the user has opted in as one line,
    /// and writes the queued lines to a TextWriter when the queue is deactivated with true.
    /// </summary>
    public sealed class ReactiveTelemetry : IReactiveTelemetry
    {
        private readonly object _lock = new object();
        private readonly List<string> _queue = new List<string>();
        private readonly TextWriter _writer;
        private QueueState _state = QueueState.NotActivated;
        private bool _optIn;

        public ReactiveTelemetry(TextWriter writer)
        {
            this._writer = writer;
        }

        public QueueState GetQueueState()
        {
            lock (this._lock)
            {
                return this._state;
            }
        }

        public void SetOptInState(bool optIn)
        {
            lock (this._lock)
            {
                this._optIn = optIn;
            }
        }

        public void ActivateTransmitQueue()
        {
            lock (this._lock)
            {
                this._state = QueueState.Activated;
            }
        }

        public void DeactivateTransmitQueue(bool transmitQueued)
        {
            lock (this._lock)
            {
                if (transmitQueued)
                {
                    foreach (var line in this._queue)
                    {
                        this._writer.WriteLine(line);
                    }
                    this._writer.Flush();
                }
                this._queue.Clear();
                this._state = QueueState.Deactivated;
            }
        }

        public Guid AppStartEvent(Guid subProductId, DateTime time, string version, string tier, Dictionary<string, string> additionalData)
        {
            var token = Guid.NewGuid();
            this.Queue("AppStart", subProductId, time, null, null, version, tier, token, null, additionalData);
            return token;
        }

        public void SystemProfileEvent(Guid subProductId, DateTime time, string version, string tier, Dictionary<string, string> additionalData)
        {
            this.Queue("SystemProfile", subProductId, time, null, null, version, tier, null, null, additionalData);
        }

        public void AppStopEvent(Guid subProductId, Guid appStartToken, DateTime time, string version, string tier, Dictionary<string, string> additionalData)
        {
            this.Queue("AppStop", subProductId, time, null, null, version, tier, appStartToken, null, additionalData);
        }

        public Guid FeatureEnterEvent(Guid subProductId, DateTime time, string category, string name, string version, string tier, Dictionary<string, string> additionalData)
        {
            var token = Guid.NewGuid();
            this.Queue("FeatureEnter", subProductId, time, category, name, version, tier, token, null, additionalData);
            return token;
        }

        public void FeatureExitEvent(Guid subProductId, Guid featureToken, DateTime time, string category, string name, string version, string tier, Dictionary<string, string> additionalData)
        {
            this.Queue("FeatureExit", subProductId, time, category, name, version, tier, featureToken, null, additionalData);
        }

        public void FeatureClickStreamEvent(Guid subProductId, DateTime time, string category, string name, string version, string tier, Dictionary<string, string> additionalData)
        {
            this.Queue("FeatureClickStream", subProductId, time, category, name, version, tier, null, null, additionalData);
        }

        public void DotNetExceptionEvent(Guid subProductId, DateTime time, Exception exception, string version, string tier, Dictionary<string, string> additionalData)
        {
            this.Queue("DotNetException", subProductId, time, null, null, version, tier, null, exception, additionalData);
        }

        private void Queue(string kind, Guid subProductId, DateTime time, string category, string name, string version, string tier, Guid? token, Exception exception, Dictionary<string, string> additionalData)
        {
            var line = new StringBuilder($"{kind} subProductId={subProductId} time={time:O}");
            if (category != null)
            {
                line.Append($" category={category} name={name}");
            }
            line.Append($" version={version} tier={tier}");
            if (token != null)
            {
                line.Append($" token={token}");
            }
            if (exception != null)
            {
                line.Append($" exception={exception.GetType()}: {exception.Message}");
            }
            foreach (var pair in additionalData)
            {
                line.Append($" {pair.Key}={pair.Value}");
            }

            lock (this._lock)
            {
                if (this._state == QueueState.Activated && this._optIn)
                {
                    this._queue.Add(line.ToString());
                }
            }
        }
    }
}
