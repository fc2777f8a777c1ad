/*
 * Lists the features whose usage is reported, and tags each with the category that is sent along
 * with its telemetry events.
 */
namespace CertifiedVersionEngine.Client.UsageData
{
    public enum Feature
    {
        [FeatureCategory(FeatureCategory.Scan)]
        DidDownloadProductPolicy,
        [FeatureCategory(FeatureCategory.Scan)]
        DidScanOs,
        [FeatureCategory(FeatureCategory.Certify)]
        DidCheckOsCompliance,
        [FeatureCategory(FeatureCategory.Certify)]
        DidCheckDatabaseServerCompliance,
        [FeatureCategory(FeatureCategory.General)]
        Test
    }

    /// <summary>
    /// General is also what GetCategory returns when a member carries no category attribute.
    /// </summary>
    public enum FeatureCategory
    {
        General,
        Scan,
        Certify
    }
}
