/*
 * Extension methods that turn an enum value into the category and name labels that telemetry
 * events carry.
 */
using System;
using System.Reflection;

namespace CertifiedVersionEngine.Client.UsageData
{
    public static class FeatureExtensions
    {
        public static FeatureCategory GetCategory(this Enum value)
        {
            var type = value.GetType();
            // An undefined value has no name, so GetField receives null and throws.
            var name = Enum.GetName(type, value);

            // A field without FeatureCategoryAttribute falls back to General, so untagged members
            // are still reported.
            return type.GetField(name)
                .GetCustomAttribute<FeatureCategoryAttribute>()?.Category ?? FeatureCategory.General;
        }

        public static string GetCategoryString(this Enum value)
        {
            return value.GetCategory().ToString();
        }

        public static string GetName(this Enum value)
        {
            return value.ToString();
        }
    }
}
