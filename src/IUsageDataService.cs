/*
 * Contract for reporting feature usage and exceptions. FeatureEnterEvent returns a token that the
 * matching FeatureExitEvent call passes back, and Close ends reporting.
 */
using System;
using System.Collections.Generic;

namespace CertifiedVersionEngine.Client.UsageData
{
    public interface IUsageDataService
    {
        Guid FeatureEnterEvent(Feature feature, Dictionary<string, string> additionalData = null);
        void FeatureExitEvent(Guid aToken, Feature feature, Dictionary<string, string> additionalData = null);
        void FeatureClickStreamEvent(Feature feature, Dictionary<string, string> additionalData = null);
        void DotNetExceptionEvent(Exception exceptionInstance, Dictionary<string, string> additionalData = null);
        void Close();
    }
}
