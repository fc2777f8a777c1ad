// Stands in for an outside telemetry client that no registry serves; transmits to a TextWriter in
// place of the telemetry server.
using System;
using System.Collections.Generic;

namespace Quest.Reactive
{
    /// <summary>
    /// The telemetry client's calls, in the forms ReactiveService makes them.
    /// </summary>
    public interface IReactiveTelemetry
    {
        QueueState GetQueueState();
        void SetOptInState(bool optIn);
        void ActivateTransmitQueue();
        /// <summary>
        /// With true, what is still queued is sent before the queue stops; with false it is dropped.
        /// </summary>
        void DeactivateTransmitQueue(bool transmitQueued);
        Guid AppStartEvent(Guid subProductId, DateTime time, string version, string tier, Dictionary<string, string> additionalData);
        void SystemProfileEvent(Guid subProductId, DateTime time, string version, string tier, Dictionary<string, string> additionalData);
        void AppStopEvent(Guid subProductId, Guid appStartToken, DateTime time, string version, string tier, Dictionary<string, string> additionalData);
        Guid FeatureEnterEvent(Guid subProductId, DateTime time, string category, string name, string version, string tier, Dictionary<string, string> additionalData);
        void FeatureExitEvent(Guid subProductId, Guid featureToken, DateTime time, string category, string name, string version, string tier, Dictionary<string, string> additionalData);
        void FeatureClickStreamEvent(Guid subProductId, DateTime time, string category, string name, string version, string tier, Dictionary<string, string> additionalData);
        void DotNetExceptionEvent(Guid subProductId, DateTime time, Exception exception, string version, string tier, Dictionary<string, string> additionalData);
    }
}
