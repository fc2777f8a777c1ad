/*
 * Attribute that tags enum fields with a category, which the extension methods read back through
 * reflection.
 */
using System;

namespace CertifiedVersionEngine.Client.UsageData
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FeatureCategoryAttribute : Attribute
    {
        public FeatureCategory Category { get; set; }

        public FeatureCategoryAttribute(FeatureCategory category)
        {
            Category = category;
        }
    }
}
