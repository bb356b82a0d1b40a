/*
 * Checks that VersionHelper fetches the latest version detail from the server on
 * StandInServerFixture.Port, caches that same object as RemoteVersionDetail, and sets
 * IsInternetConnection.
 */
using RenraVia.Logic;
using Xunit;

namespace RenraVia.Tests
{
    [Collection(StandInServerCollection.Name)]
    public class VersionTests
    {
        [Fact]
        public void LatestVersionDetailComesFromTheVersionServer()
        {
            VersionDetail detail = VersionHelper.GetLatestVersionDetail();

            Assert.Equal("1.2.0.0", detail.Version);
            Assert.Equal("https://localhost:" + StandInServerFixture.Port + "/RenraViaSetup.msi", detail.DownloadUrl);
            // Same checks reference identity, not equal values.
            Assert.Same(detail, VersionHelper.RemoteVersionDetail);
            Assert.True(VersionHelper.IsInternetConnection);
        }
    }
}
