/*
 * Tests GsCheckLicense's trial count and activation on this machine's real data file, in the "web
 * service" collection, whose fixture answers activation calls. The constructor points
 * web_service_uri at the fixture, keeps the file's bytes if the file exists, and deletes it, so
 * each test starts with no data file. Dispose deletes whatever the test left and writes the kept
 * bytes back.
 */
using System;
using System.IO;
using gscheck;
using Xunit;

namespace SmartFileNDbSync.Tests
{
    /// <summary>
    /// The trial check as Main runs it, on this machine's GSData.dll (kept aside and put back).
    /// </summary>
    [Collection("web service")]
    public class LicenceTests : IDisposable
    {
        private readonly string path = GsCheckLicense.DataFilePath;
        private readonly byte[] saved;

        public LicenceTests(WebServiceFixture fixture)
        {
            RaldeNo.RalbeMex.web_service_uri = fixture.BaseUri;
            saved = File.Exists(path) ? File.ReadAllBytes(path) : null;
            File.Delete(path);
        }

        public void Dispose()
        {
            File.Delete(path);
            if (saved != null)
            {
                File.WriteAllBytes(path, saved);
            }
        }

        /// <summary>
        /// Overwrites eight bytes at pos with the date's Ticks in the machine's byte order, the
        /// same order BitConverter.ToInt64 reads; FileMode.Open needs the file to exist, so
        /// CheckTrialDays must create it first.
        /// </summary>
        private void SetDate(long pos, DateTime date)
        {
            using (FileStream f = new FileStream(path, FileMode.Open, FileAccess.Write))
            {
                f.Seek(pos, SeekOrigin.Begin);
                f.Write(BitConverter.GetBytes(date.Ticks), 0, 8);
            }
        }

        [Fact]
        public void FirstStart_CreatesAnUnregisteredTrialOf30Days()
        {
            Assert.Equal(30, GsCheckLicense.CheckTrialDays());

            byte[] data = File.ReadAllBytes(path);
            Assert.Equal(73, data[GsCheckLicense.reg_pos]);
            // The Ticks stored at pos11 are read back as the trial's begin date, which should be
            // today.
            Assert.Equal(DateTime.Today, new DateTime(BitConverter.ToInt64(data, (int)GsCheckLicense.pos11)).Date);
            Assert.Equal("", GsCheckLicense.ReadSaleId());
        }

        [Fact]
        public void DaysLeft_CountFromTheTrialBegin_AndEndAfter30Days()
        {
            GsCheckLicense.CheckTrialDays();
            // A begin 10 days back leaves 30 - 10 = 20 days; 31 days back gives 0, not a negative
            // count.
            SetDate(GsCheckLicense.pos11, DateTime.Now.AddDays(-10));
            Assert.Equal(20, GsCheckLicense.CheckTrialDays());

            SetDate(GsCheckLicense.pos11, DateTime.Now.AddDays(-31));
            Assert.Equal(0, GsCheckLicense.CheckTrialDays());
        }

        [Fact]
        public void ClockTurnedBack_GainsNoDays()
        {
            GsCheckLicense.CheckTrialDays();
            SetDate(GsCheckLicense.pos11, DateTime.Now.AddDays(-10));
            // The date at pos22 is put 25 days ahead of now, which the check is expected to treat
            // as a clock turned back, giving 0 days.
            SetDate(GsCheckLicense.pos22, DateTime.Now.AddDays(25));

            Assert.Equal(0, GsCheckLicense.CheckTrialDays());
        }

        [Fact]
        public void RefusedActivation_LeavesTheCopyOnTrial()
        {
            // The fixture refuses this key, and the answer starts with Fail.
            string answer = GsCheckLicense.Activate("AAAA-BBBB-CCCC");

            Assert.StartsWith("Fail", answer);
            // After the refusal the trial still has its full 30 days and no sale id.
            Assert.Equal(30, GsCheckLicense.CheckTrialDays());
            Assert.Equal("", GsCheckLicense.ReadSaleId());
        }
    }
}
