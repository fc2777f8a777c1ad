/*
 * Checks the Feature lookups on DidScanOs: its category is Scan, its category string is "Scan" and
 * its name is "DidScanOs". A value of an unrelated enum, DayOfWeek.Monday, is expected to give
 * General.
 */
using CertifiedVersionEngine.Client.UsageData;
using System;
using Xunit;

namespace CertifiedVersionEngine.Client.UsageData.Tests
{
    public class FeatureExtensionsTests
    {
        [Fact]
        public void LooksUpCategoryAndName()
        {
            Assert.Equal(FeatureCategory.Scan, Feature.DidScanOs.GetCategory());
            Assert.Equal("Scan", Feature.DidScanOs.GetCategoryString());
            Assert.Equal("DidScanOs", Feature.DidScanOs.GetName());
            Assert.Equal(FeatureCategory.General, DayOfWeek.Monday.GetCategory());
        }
    }
}
