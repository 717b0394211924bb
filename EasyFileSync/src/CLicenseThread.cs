/*
 * Queries a remote license service for this machine, turns the reply into a count of trial days
 * left, and writes the trial start date and the check time into a local data file.
 * CheckLicenseOnline sends the encrypted sale id along with the software id, CPU id and external
 * IP. GetUsagePeriodOnline sends only the software and CPU ids. Both parse the same '^' and '|'
 * delimited reply, set start_time, latest_time and the shared GsCheckLicense.trial_first_datetime,
 * and then call DeactivateSoftware, which patches offsets that GsCheckLicense supplies. Exceptions
 * are caught and dropped, so callers read the flags to learn whether a check completed.
 */
using System;

using System.IO;
using gscheck;

namespace EasyFileSync
{
    public class CLicenseThread
    {
        /// <summary>
        /// Set only by GetUsagePeriodOnline, and only when its reply starts with "Suc".
        /// </summary>
        public bool did_check_trial_days;
        /// <summary>
        /// Becomes true only when CheckLicenseOnline finishes without an exception.
        /// </summary>
        public bool did_check = false;

        public DateTime start_time;
        public DateTime latest_time;

        /// <summary>
        /// Holds -1 after a "Suc" or malformed reply, and 0 or more after a parsed trial reply; it
        /// is 1 before any check.
        /// </summary>
        public int trial_days_left=1;

        public string encrypted_sale_id;

        public CLicenseThread(string _encrypted_sale_id)
        {
            encrypted_sale_id = _encrypted_sale_id;
        }

        public void CheckLicenseOnline()
        {
            try
            {
                string info=RaldeNo.RalbeMex.CheckLicenseOnline_New(
                    encrypted_sale_id,
                    GsUpdate.SoftwareId,
                    GsCheckLicense.encrypted_cpu_id,
                    GsCheckLicense.getEncryptedExternalIP()
                    );

                // Here a "Suc" prefix ends the check at -1 with no parsing, which is the opposite
                // of how GetUsagePeriodOnline treats the same prefix.
                if (info.Substring(0, 3) == "Suc")
                {
                    trial_days_left = -1;
                }
                else
                {
                    // The expected shape is prefix^year-month-day|year-month-day, giving the start
                    // and latest dates.
                    string[] first_split = info.Split('^');
                    if (first_split.Length == 2)
                    {
                        string[] days = first_split[1].Split('|');
                        if (days.Length == 2)
                        {

                            // A segment without exactly three parts falls back to now. A
                            // non-numeric part makes int.Parse throw, which skips the did_check
                            // assignment.
                            string[] b = (days[0]).Split('-');
                            if (b.Length == 3)
                                start_time = new DateTime(int.Parse(b[0]), int.Parse(b[1]), int.Parse(b[2]));
                            else
                                start_time = DateTime.Now;

                            b = (days[1]).Split('-');
                            if (b.Length == 3)
                                latest_time = new DateTime(int.Parse(b[0]), int.Parse(b[1]), int.Parse(b[2]));
                            else
                                latest_time = DateTime.Now;

                            GsCheckLicense.trial_first_datetime = start_time;
                          
                            // For example, a start 12 days ago gives 30 - 12 = 18, while 40 days
                            // ago gives -10, which is clamped to 0.
                            int day_count = 30 - ((TimeSpan)(DateTime.Now.Subtract(start_time))).Days;
                            if (day_count < 0)
                                trial_days_left = 0;
                            else
                                trial_days_left = day_count;

                            // This runs on every parsed trial reply, not only when no days remain,
                            // and it records the check time as the end date.
                            DeactivateSoftware(start_time, DateTime.Now);
                        }
                        else
                            trial_days_left = -1;
                    }
                    else
                        trial_days_left = -1;
                }
                did_check = true;
            }
            catch (System.Exception)
            {
            }
        }


        private void DeactivateSoftware(DateTime begin_date, DateTime end_date)
        {
            string gs_special_path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // If this file does not exist, nothing is written.
            string file_path = gs_special_path + @"\GreenSunIT\GSData.dll";

            if (File.Exists(file_path))
            {
                //保留原有的文件修改日期
                DateTime last_modi_date = File.GetLastWriteTime(file_path);

                // reg_pos, pos11 and pos22 are absolute offsets taken from GsCheckLicense.
                long current_pos = GsCheckLicense.reg_pos;

                FileStream file_stream = new System.IO.FileStream(file_path, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite);
                // The writer wraps the same stream, so each Seek on file_stream sets where the
                // next writer.Write lands.
                System.IO.BinaryWriter writer = new System.IO.BinaryWriter(file_stream);

                file_stream.Seek(current_pos, System.IO.SeekOrigin.Begin);
                file_stream.WriteByte(73);

                current_pos = GsCheckLicense.pos11;
                file_stream.Seek(current_pos, System.IO.SeekOrigin.Begin);

                //write new begin_date
                byte[] bytes = BitConverter.GetBytes(begin_date.Ticks);
                // BitConverter gives the 8 bytes of Ticks in the machine's byte order.
                writer.Write(bytes, 0, bytes.Length);

                current_pos = GsCheckLicense.pos22;
                file_stream.Seek(current_pos, System.IO.SeekOrigin.Begin);
                //write new end_date
                bytes = BitConverter.GetBytes(end_date.Ticks);
                writer.Write(bytes, 0, bytes.Length);

                file_stream.Flush();
                file_stream.Close();
                file_stream.Dispose();

                // This must follow Close, because closing the stream would otherwise set a new
                // write time.
                File.SetLastWriteTime(file_path, last_modi_date);
            }
        }

        public void GetUsagePeriodOnline()
        {
            try
            {
                // Unlike CheckLicenseOnline, no sale id or IP is sent.
                string info = RaldeNo.RalbeMex.GetUsagePeriodOnline(
                    GsUpdate.SoftwareId,
                    GsCheckLicense.encrypted_cpu_id
                    );

                if (info.Substring(0, 3) == "Suc")
                {
                    string[] first_split = info.Split('^');
                    if (first_split.Length == 2)
                    {
                        string[] days = first_split[1].Split('|');
                        if (days.Length == 2)
                        {

                            string[] b = (days[0]).Split('-');
                            if (b.Length == 3)
                                start_time = new DateTime(int.Parse(b[0]), int.Parse(b[1]), int.Parse(b[2]));
                            else
                                start_time = DateTime.Now;

                            b = (days[1]).Split('-');
                            if (b.Length == 3)
                                latest_time = new DateTime(int.Parse(b[0]), int.Parse(b[1]), int.Parse(b[2]));
                            else
                                latest_time = DateTime.Now;

                            GsCheckLicense.trial_first_datetime = start_time;

                            int day_count = 30 - ((TimeSpan)(DateTime.Now.Subtract(start_time))).Days;
                            if (day_count < 0)
                                trial_days_left = 0;
                            else
                                trial_days_left = day_count;

                            DeactivateSoftware(start_time, DateTime.Now);
                        }
                        else
                            trial_days_left = -1;
                    }
                    else
                        trial_days_left = -1;

                    // Set after any "Suc" reply, even when the parse left trial_days_left at -1.
                    did_check_trial_days = true;
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
