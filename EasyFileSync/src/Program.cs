using System;
using System.Configuration;
using System.Threading;
using System.Windows.Forms;
using gscheck;

namespace EasyFileSync
{
    static class Program
    {
        /// <summary>
        /// Starts the licensed main window for an activated copy, else the trial one, whose
        /// registration dialog asks for a key or lets the user go on while trial days remain. The
        /// licence or the trial is checked again with the web service in the background.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (ConfigurationManager.AppSettings["web_service_uri"] != null)
            {
                RaldeNo.RalbeMex.web_service_uri = ConfigurationManager.AppSettings["web_service_uri"];
            }

            int trial_days_left = GsCheckLicense.CheckTrialDays();
            CLicenseThread license_thread = new CLicenseThread(GsCheckLicense.ReadSaleId());
            Thread check = new Thread(trial_days_left < 0 ? new ThreadStart(license_thread.CheckLicenseOnline) : new ThreadStart(license_thread.GetUsagePeriodOnline));
            check.IsBackground = true;
            check.Start();

            if (trial_days_left < 0)
            {
                Application.Run(new FrmEasyFileSync());
            }
            else
            {
                Application.Run(new FrmEasyFileSync(trial_days_left));
            }
        }
    }
}
