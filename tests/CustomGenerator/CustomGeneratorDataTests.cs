/*
 * Checks that CustomGeneratorData.AuthenticationLimitsSet becomes true as soon as any one limit
 * property has a value, even zero, false or DateTime.MinValue, and false again once all of them
 * are null. Each theory case sets only one limit, so a limit left out of the property's check
 * fails its own case.
 */
using System;
using Infralution.Licensing.CustomGenerator;
using Xunit;

namespace Infralution.Tests.CustomGenerator
{
    public class CustomGeneratorDataTests
    {
        [Theory]
        [InlineData("MaxAuthentications")]
        [InlineData("MaxDeauthentications")]
        [InlineData("ExpiryDate")]
        [InlineData("ExpiryDays")]
        [InlineData("NumFloatingLicenses")]
        [InlineData("BlockTerminalServices")]
        [InlineData("DetectClonedComputers")]
        public void AuthenticationLimitsSetIsTrueForEachLimitEvenAtZeroOrFalse(string limit)
        {
            var data = new CustomGeneratorData("Product");
            // Sets only the named limit, to a value that would read as "no limit" if the property
            // tested values instead of nulls.
            switch (limit)
            {
                case "MaxAuthentications": data.MaxAuthentications = 0; break;
                case "MaxDeauthentications": data.MaxDeauthentications = 0; break;
                case "ExpiryDate": data.ExpiryDate = DateTime.MinValue; break;
                case "ExpiryDays": data.ExpiryDays = 0; break;
                case "NumFloatingLicenses": data.NumFloatingLicenses = 0; break;
                case "BlockTerminalServices": data.BlockTerminalServices = false; break;
                case "DetectClonedComputers": data.DetectClonedComputers = false; break;
            }
            Assert.True(data.AuthenticationLimitsSet);
            // All seven limits are cleared, so the final assertion covers the case where no limit
            // is set at all.
            data.MaxAuthentications = null;
            data.MaxDeauthentications = null;
            data.ExpiryDate = null;
            data.ExpiryDays = null;
            data.NumFloatingLicenses = null;
            data.BlockTerminalServices = null;
            data.DetectClonedComputers = null;
            Assert.False(data.AuthenticationLimitsSet);
        }
    }
}
