/*
 * Tests GsUpdate's update path against the web service fixture, with a release named 10100 placed
 * in the releases folder. One test calls checkUpdateAndDownload directly and inspects the
 * downloaded zip and the config file it writes. The other opens the main window and waits for the
 * downloaded-update message and the ads label text.
 */
using System.IO;
using System.Windows.Forms;
using EasyFileSync;
using RaldeNo;
using Xunit;

namespace SmartFileNDbSync.Tests
{
    [Collection("web service")]
    public class UpdateTests : System.IDisposable
    {
        private readonly WebServiceFixture service;
        /// <summary>
        /// File names are appended to UpdatePath by plain concatenation, so it ends with a
        /// separator.
        /// </summary>
        private readonly string updates = FormHarness.NewFolder() + "\\";
        private readonly string release;

        public UpdateTests(WebServiceFixture fixture)
        {
            service = fixture;
            RalbeMex.web_service_uri = fixture.BaseUri;
            GsUpdate.UpdatePath = updates;
            release = Path.Combine(fixture.ReleasesFolder, "10100.zip");
            File.WriteAllText(release, "the new release");
        }

        public void Dispose()
        {
            File.Delete(release);
            Directory.Delete(updates, true);
        }

        [Fact]
        public void CheckUpdateAndDownload_DownloadsTheNewerRelease_AndWritesItsIni()
        {
            // The answer is "suc:" plus the version found. The config file holds the zip name and
            // the version on separate lines.
            Assert.Equal("suc:10100", GsUpdate.checkUpdateAndDownload(GsUpdate.SoftwareId));

            Assert.Equal("the new release", File.ReadAllText(updates + "10100.zip"));
            Assert.Equal("10100.zip\n10100", File.ReadAllText(updates + GsUpdate.UpdateConfigFileName));
        }

        [Fact]
        public void MainWindow_AtStart_TellsOfTheDownloadedUpdate_AndShowsTheAds()
        {
            using (FormHarness harness = new FormHarness())
            using (FrmEasyFileSync form = new FrmEasyFileSync())
            {
                form.Show();
                ToolStripStatusLabel ads = FormHarness.Get<ToolStripStatusLabel>(form, "adsLbl");

                // Both waits allow 20 seconds, because the window shows this message and the ads
                // only some time after Show.
                Assert.True(FormHarness.WaitFor(() => harness.AllMessages().Contains("Version 10100 of SmartFileNDbSync has been downloaded to " + updates), 20000));
                Assert.True(FormHarness.WaitFor(() => ads.Text.StartsWith("Try the backup scheduler"), 20000));
            }
        }
    }
}
