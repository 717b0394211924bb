using System;
using System.IO;
using System.Management;
using System.Text;
using System.Windows.Forms;
using EasyFileSync;
using IxneLorWcfService;

namespace gscheck
{
    /// <summary>
    /// The licence and trial state of this copy. It lives in
    /// &lt;CommonApplicationData&gt;\GreenSunIT\GSData.dll: the registration byte at reg_pos, the
    /// trial begin at pos11 and the last date the program ran at pos22 (DateTime ticks), and the
    /// encrypted sale id of an activated copy at sale_pos (length, then UTF-8 text).
    /// </summary>
    public class GsCheckLicense
    {
        public static Form mainForm;
        public static DateTime trial_first_datetime;

        public static long reg_pos = 13;
        public static long pos11 = 29;
        public static long pos22 = 53;
        private static long sale_pos = 71;
        private static int file_size = 200;

        /// <summary>
        /// 73 marks an unregistered copy (CLicenseThread.DeactivateSoftware writes it), 82 an
        /// activated one.
        /// </summary>
        private const byte unregistered = 73;
        private const byte registered = 82;
        public const int trial_days = 30;

        public static string encrypted_cpu_id = GSEncryption.Encrypt(GetCpuId());

        public static string DataFilePath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\GreenSunIT\GSData.dll";
            }
        }

        private static string GetCpuId()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select ProcessorId from Win32_Processor"))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        return mo["ProcessorId"].ToString();
                    }
                }
            }
            catch (Exception)
            {
                // No WMI (as under Mono): the machine name stands in for the processor id.
            }
            return Environment.MachineName;
        }

        public static string getEncryptedExternalIP()
        {
            return GSEncryption.Encrypt(GlobalFunctions.getExternalIP());
        }

        /// <summary>
        /// Reads the licence state, creating it unregistered with the trial beginning today on the
        /// first start. Returns -1 for an activated copy, else the trial days left (0 when the
        /// trial is over). The days are counted up to the later of today and the last date the
        /// program ran, so turning the clock back gains nothing.
        /// </summary>
        public static int CheckTrialDays()
        {
            string file_path = DataFilePath;
            if (!File.Exists(file_path))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file_path));
                byte[] filler = new byte[file_size];
                new Random().NextBytes(filler);
                File.WriteAllBytes(file_path, filler);
                using (FileStream file_stream = new FileStream(file_path, FileMode.Open, FileAccess.Write))
                {
                    file_stream.Seek(reg_pos, SeekOrigin.Begin);
                    file_stream.WriteByte(unregistered);
                    WriteTicks(file_stream, pos11, DateTime.Now.Ticks);
                    WriteTicks(file_stream, pos22, DateTime.Now.Ticks);
                }
            }

            using (FileStream file_stream = new FileStream(file_path, FileMode.Open, FileAccess.ReadWrite))
            {
                if (ReadSaleId(file_stream).Length > 0)
                {
                    return -1;
                }
                try
                {
                    trial_first_datetime = new DateTime(ReadTicks(file_stream, pos11));
                    DateTime last_date = new DateTime(ReadTicks(file_stream, pos22));
                    if (last_date < DateTime.Now)
                    {
                        last_date = DateTime.Now;
                        WriteTicks(file_stream, pos22, last_date.Ticks);
                    }
                    int day_count = trial_days - last_date.Subtract(trial_first_datetime).Days;
                    return day_count < 0 ? 0 : Math.Min(day_count, trial_days);
                }
                catch (ArgumentOutOfRangeException)
                {
                    // Dates that are no dates: the trial is over.
                    return 0;
                }
            }
        }

        /// <summary>
        /// The encrypted sale id of an activated copy, "" for any other.
        /// </summary>
        public static string ReadSaleId()
        {
            if (!File.Exists(DataFilePath))
            {
                return "";
            }
            using (FileStream file_stream = new FileStream(DataFilePath, FileMode.Open, FileAccess.Read))
            {
                return ReadSaleId(file_stream);
            }
        }

        /// <summary>
        /// Activates this copy with a licence key through the web service. Only an answer that
        /// begins with "Suc" (then ':' and the encrypted sale id) activates it; any other answer
        /// is returned as it came.
        /// </summary>
        public static string Activate(string license_key)
        {
            string info = RaldeNo.RalbeMex.ActivateLicenseOnline_New(
                GSEncryption.Encrypt(license_key),
                GsUpdate.SoftwareId,
                encrypted_cpu_id,
                getEncryptedExternalIP(),
                GSEncryption.Encrypt(Environment.MachineName));
            if (info.StartsWith("Suc:") && info.Length > 4)
            {
                byte[] sale_id = Encoding.UTF8.GetBytes(info.Substring(4));
                CheckTrialDays();
                using (FileStream file_stream = new FileStream(DataFilePath, FileMode.Open, FileAccess.Write))
                {
                    file_stream.Seek(sale_pos, SeekOrigin.Begin);
                    file_stream.Write(BitConverter.GetBytes(sale_id.Length), 0, 4);
                    file_stream.Write(sale_id, 0, sale_id.Length);
                    file_stream.Seek(reg_pos, SeekOrigin.Begin);
                    file_stream.WriteByte(registered);
                }
            }
            return info;
        }

        private static string ReadSaleId(FileStream file_stream)
        {
            byte[] length = new byte[4];
            file_stream.Seek(reg_pos, SeekOrigin.Begin);
            if (file_stream.ReadByte() != registered)
            {
                return "";
            }
            file_stream.Seek(sale_pos, SeekOrigin.Begin);
            if (file_stream.Read(length, 0, 4) < 4)
            {
                return "";
            }
            int n = BitConverter.ToInt32(length, 0);
            if (n <= 0 || n > file_stream.Length - sale_pos - 4)
            {
                return "";
            }
            byte[] sale_id = new byte[n];
            file_stream.Read(sale_id, 0, n);
            return Encoding.UTF8.GetString(sale_id);
        }

        private static long ReadTicks(FileStream file_stream, long pos)
        {
            byte[] bytes = new byte[8];
            file_stream.Seek(pos, SeekOrigin.Begin);
            file_stream.Read(bytes, 0, 8);
            return BitConverter.ToInt64(bytes, 0);
        }

        private static void WriteTicks(FileStream file_stream, long pos, long ticks)
        {
            file_stream.Seek(pos, SeekOrigin.Begin);
            file_stream.Write(BitConverter.GetBytes(ticks), 0, 8);
        }
    }
}
