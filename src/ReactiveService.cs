/*
 * Forwards usage and exception events to a reactive telemetry engine, stamping each with the
 * sub-product ID, UTC time, product version and tier. The constructor checks its inputs and starts
 * telemetry at once. Unless the engine's queue is already deactivated, it sets the opt-in state,
 * activates the transmit queue, records an app-start token and sends a system profile in the
 * background. Feature events get their category and name labels from the extensions. Close sends
 * the app-stop event for the stored token and then deactivates the queue.
 */
using Quest.Reactive;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CertifiedVersionEngine.Client.UsageData
{
    public sealed class ReactiveService : IUsageDataService
    {
        private readonly string _productTier;
        /// <summary>
        /// The product ID is checked and logged but is not passed to any telemetry call.
        /// </summary>
        private readonly Guid _productId;
        private readonly Guid _subProductId;
        private readonly Version _productVersion;
        private readonly IReactiveTelemetry _telemetry;
        private readonly ILogger _logger;
        private readonly bool _reportingEnabled;
        /// <summary>
        /// Stays empty when the queue was found deactivated at construction, which tells Close to
        /// skip AppStopEvent.
        /// </summary>
        private Guid _appStartToken = Guid.Empty;

        public ReactiveService(Guid productId, Guid subProductId, string productTier, Version productVersion, IReactiveTelemetry telemetry, ILogger logger, bool reportingEnabled)
        {
            // Empty GUIDs and empty tier strings are rejected as if they were null.
            if (productId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(productId));
            }
            if (subProductId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(subProductId));
            }
            if (string.IsNullOrEmpty(productTier))
            {
                throw new ArgumentNullException(nameof(productTier));
            }

            this._productId = productId;
            this._subProductId = subProductId;
            this._productTier = productTier;
            this._productVersion = productVersion ?? throw new ArgumentNullException(nameof(productVersion));
            this._telemetry = telemetry ?? throw new ArgumentNullException(nameof(telemetry));
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this._reportingEnabled = reportingEnabled;

            this._logger.Debug($"Application version: {this._productVersion}");

            // Runs last, so every field it reads is already assigned.
            StartReactive();
        }

        private void StartReactive()
        {
            // Returns before taking an app-start token, which leaves the token empty and skips the
            // startup log lines.
            if (this._telemetry.GetQueueState() == QueueState.Deactivated)
            {
                return;
            }

            // The opt-in state is set before the queue is activated and before any event is
            // queued.
            this._telemetry.SetOptInState(this._reportingEnabled);
            this._telemetry.ActivateTransmitQueue();
            // start product telemetry
            this._appStartToken = this._telemetry.AppStartEvent(
                this._subProductId,
                DateTime.UtcNow,
                this._productVersion.ToString(),
                this._productTier,
                new Dictionary<string, string>());

            // This call is not awaited, so the constructor can return before the system profile is
            // sent, and an exception thrown inside is not seen by the caller.
            Task.Run(() =>
            {
                this._telemetry.SystemProfileEvent(
                    this._subProductId,
                    DateTime.UtcNow,
                    this._productVersion.ToString(),
                    this._productTier,
                    new Dictionary<string, string>());
            });

            this._logger.Debug("Reactive service started.");
            this._logger.Debug($"Reactive product ID: {this._productId}");
            this._logger.Debug($"Reactive sub-product ID: {this._subProductId}");
            this._logger.Debug("Reactive product tier: " + this._productTier);
        }

        private void StopReactive()
        {
            // Runs on every Close, even when StartReactive returned early.
            this._telemetry.DeactivateTransmitQueue(true);

            this._logger.Debug("Reactive service stopped.");
            this._logger.Debug($"Reactive product ID: {this._productId}");
            this._logger.Debug($"Reactive sub-product ID: {this._subProductId}");
            this._logger.Debug("Reactive product tier: " + this._productTier);
        }

        /// <summary>
        /// The returned token identifies this use of the feature and must be passed to
        /// FeatureExitEvent to pair the two events.
        /// </summary>
        public Guid FeatureEnterEvent(Feature feature, Dictionary<string, string> additionalData = null)
        {
            // A null argument is replaced with an empty dictionary, so the engine never receives
            // null extra data.
            if (additionalData == null)
            {
                additionalData = new Dictionary<string, string>();
            }

            // GetCategory formats to the same text that GetCategoryString sends. For example,
            // DidScanOs logs "Scan.DidScanOs".
            this._logger.Debug($"Feature Enter Event - {feature.GetCategory()}.{feature.GetName()}");
            return this._telemetry.FeatureEnterEvent(
                this._subProductId,
                DateTime.UtcNow,
                feature.GetCategoryString(),
                feature.GetName(),
                this._productVersion.ToString(),
                this._productTier,
                additionalData);
        }

        public void FeatureExitEvent(Guid aToken, Feature feature, Dictionary<string, string> additionalData = null)
        {
            if (additionalData == null)
            {
                additionalData = new Dictionary<string, string>();
            }
            // aToken links this exit to the enter event that produced it.
            this._telemetry.FeatureExitEvent(
                this._subProductId,
                aToken,
                DateTime.UtcNow,
                feature.GetCategoryString(),
                feature.GetName(),
                this._productVersion.ToString(),
                this._productTier,
                additionalData);
            // Unlike the enter and click-stream events, this one logs after the event is sent.
            this._logger.Debug($"Feature Exit Event - {feature.GetCategory()}.{feature.GetName()}");
        }

        public void FeatureClickStreamEvent(Feature feature, Dictionary<string, string> additionalData = null)
        {
            if (additionalData == null)
            {
                additionalData = new Dictionary<string, string>();
            }
            this._logger.Debug($"Feature ClickStream Event - {feature.GetCategory()}.{feature.GetName()}");
            this._telemetry.FeatureClickStreamEvent(
                this._subProductId,
                DateTime.UtcNow,
                feature.GetCategoryString(),
                feature.GetName(),
                this._productVersion.ToString(),
                this._productTier,
                additionalData);
        }

        public void DotNetExceptionEvent(Exception exceptionInstance, Dictionary<string, string> additionalData = null)
        {
            // Allow for additional captured data from the calling code
            if (additionalData == null)
            {
                additionalData = new Dictionary<string, string>();
            }
            // No matter what, the ExceptionDescription will be added. This will avoid sending a null object to the Telemetry Engine.
            additionalData["ExceptionDescription"] = exceptionInstance.GetType().ToString();

            // Send the event.
            this._telemetry.DotNetExceptionEvent(
                this._subProductId,
                DateTime.UtcNow,
                exceptionInstance,
                this._productVersion.ToString(),
                this._productTier,
                additionalData);
        }

        /// <summary>
        /// Call this once, when reporting ends. It pairs the app-start event with a stop event
        /// before the queue is shut down.
        /// </summary>
        public void Close()
        {
            // end process telemetry
            if (Guid.Empty != this._appStartToken)
            {
                this._telemetry.AppStopEvent(
                    this._subProductId,
                    this._appStartToken,
                    DateTime.UtcNow,
                    this._productVersion.ToString(),
                    this._productTier,
                    new Dictionary<string, string>());
            }

            this.StopReactive();
        }
    }
}
