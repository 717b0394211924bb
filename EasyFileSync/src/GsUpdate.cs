/*
 * Checks for a newer build of the running program, downloads it into a per-user updates folder and
 * records the result, and appends timestamped lines to a log file. checkUpdateAndDownload turns
 * the assembly version into one number, passes it to RaldeNo.RalbeMex.CheckNewerVersions, then
 * calls DownloadFile with the first returned row's URL. It writes the saved file name and version
 * into UpdateConfigFileName inside UpdatePath. Results travel as strings that start with "suc:" or
 * "fail", and the paths and settings are lazily cached in static fields.
 */
using System;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Data;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.IO;

namespace EasyFileSync
{
    public  class GsUpdate
    {        
        #region For updating

        public static string SoftwareId = "967";
        public static string SoftwareName = "SmartFileNDbSync";
        public static string SoftwareAssemblyName = "SmartFileNDbSync.exe";
        /// <summary>
        /// Get updating path in the APPDATA folder.
        /// </summary>
        private static string _UpdatePath = "";
        /// <summary>
        /// Built on the first read and cached, so the folder is fixed for the process unless
        /// assigned; assigning "" makes the next read rebuild the default.
        /// </summary>
        public static string UpdatePath
        {
            get
            {
                if (_UpdatePath == "")
                {
                    _UpdatePath = GlobalFunctions.GetEnvironmentFolder(Environment.SpecialFolder.LocalApplicationData.ToString()) + @"\GreenSunIT\" + SoftwareName +@"\Updates\";
                }

                return _UpdatePath;            
            }
            set
            {
                _UpdatePath = value;
            }
        }
        public static string UpdateConfigFileName = "ixnelorit_update.ini";
        /// <summary>
        /// Holds an open stream only between OpenLogFile and CloseLogFile; WriteLog opens and
        /// closes it on every call.
        /// </summary>
        public static FileStream EasyFileSyncLog = null;
        /// <summary>
        /// The timestamp is followed straight by msg with no separator, and nothing is written when
        /// the log cannot be opened.
        /// </summary>
        public static void WriteLog(string msg)
        {
            if (OpenLogFile())
            {
                byte[] bt = System.Text.Encoding.UTF8.GetBytes(DateTime.Now.ToLocalTime().ToString() + msg + "\r\n");
                EasyFileSyncLog.Write(bt, 0, bt.Length);
                EasyFileSyncLog.Flush();
                CloseLogFile();
            }
        }
        /// <summary>
        /// Creates the log folder under the Personal folder if needed, opens the log for writing
        /// without truncating it, and moves to the end so new bytes append; any exception gives
        /// false and leaves the field unset or stale.
        /// </summary>
        public static bool OpenLogFile()
        {
            bool rt = false;
            try
            {
                if (
                    !(System.IO.Directory.Exists(GlobalFunctions.GetEnvironmentFolder(Environment.SpecialFolder.Personal.ToString()) + "\\" + SoftwareName)))
                {
                    System.IO.Directory.CreateDirectory(GlobalFunctions.GetEnvironmentFolder(Environment.SpecialFolder.Personal.ToString()) + "\\" + SoftwareName);
                }
                string fileName = GlobalFunctions.GetEnvironmentFolder(Environment.SpecialFolder.Personal.ToString())
                    + string.Format("\\" + SoftwareName + "\\" + SoftwareName + ".log");

                EasyFileSyncLog = new System.IO.FileStream(fileName,
                    System.IO.FileMode.OpenOrCreate,
                    System.IO.FileAccess.Write);

                EasyFileSyncLog.Seek(0, System.IO.SeekOrigin.End);

                rt = true;
            }
            catch (Exception)
            { }
            return rt;
        }
        /// <summary>
        /// Only valid after a successful OpenLogFile; with a null field this throws.
        /// </summary>
        public static void CloseLogFile()
        {
            EasyFileSyncLog.Close();
        }

        /// <summary>
        /// The parameter hides the static SoftwareId field, so the caller's value is the one sent.
        /// Returns "" when no newer version is listed, DownloadFile's "fail" text when the download
        /// fails, and "suc:" plus the new version on success.
        /// </summary>
        public static string checkUpdateAndDownload(string SoftwareId)
        {
            string rt = "";
            try
            {
                string nowVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                string[] numbers = nowVersion.Split('.');
                int[] multipliers = { 10000, 1000, 100, 1 };
                int ver = 0;
                for (int i = 0; (i < numbers.Length) && (i < 4); i++)
                {
                    ver = ver + multipliers[i] * (int.Parse(numbers[i]));
                }



                System.Data.DataTable dt = RaldeNo.RalbeMex.CheckNewerVersions(SoftwareId, ver.ToString());

                if (dt != null && dt.Rows.Count > 0)
                {
                    string FileName = "";
                    // Only the first row is used, and only its download_uri and newer_version
                    // columns.
                    string url = dt.Rows[0]["download_uri"].ToString();
                    FileName = dt.Rows[0]["newer_version"].ToString();

                    rt = GsUpdate.DownloadFile(url, UpdatePath);
                    // DownloadFile always returns a string beginning with "suc:" or "fail", so
                    // this prefix test decides the branch.
                    if (rt.Substring(0, 3) == "suc")
                    {
                        // Skips the four characters "suc:" to leave the downloaded file name.
                        string retFilename = rt.Substring(4);                        
                        // Overwrites the config file with two lines: the saved file name, then the
                        // version text from the row.
                        FileStream fs1 = new FileStream(UpdatePath + GsUpdate.UpdateConfigFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                        byte[] bt = System.Text.Encoding.UTF8.GetBytes(retFilename + "\n" + FileName);
                        fs1.Write(bt, 0, bt.Length);
                        fs1.Flush();
                        fs1.Close();
                        rt = "suc:" + FileName;                        
                    }
                }
                else
                {
                    rt = "";
                }
            }
            catch (Exception e)
            {
                rt = "fail:Check updates failed: " + e.Message;
            }

            return rt;

        }

        /// <summary>
        /// Requests the URL with GET and saves the body under updatingDirectory, named by the text
        /// after the last '/'; a URL ending in /pkg/setup.msi saves setup.msi. Returns "suc:" plus
        /// that name, or a "fail" message.
        /// </summary>
        public static string DownloadFile(string downloadUrl, string updatingDirectory)
        {
            string rt = "";
            HttpWebResponse webResponse = null;
            Stream webStream = null;
            FileStream fs = null;
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(downloadUrl);
                webRequest.Method = "GET";
                webResponse = (HttpWebResponse)webRequest.GetResponse();
                webStream = webResponse.GetResponseStream();
                // A URL whose only dot is its first character, or that has no dot, is rejected
                // without saving anything.
                if (downloadUrl.IndexOf(".") > 0)
                {
                    // Adds a trailing backslash so the directory and file name join correctly.
                    if (updatingDirectory[updatingDirectory.Length - 1] != '\\')
                    {
                        updatingDirectory = updatingDirectory + "\\";
                    }
                    string updatingFileName = "";
                    int idx = downloadUrl.LastIndexOf('/');
                    string TempfileName = downloadUrl.Substring(idx + 1);

                    updatingFileName = updatingDirectory + TempfileName;
                    if (!(Directory.Exists(updatingDirectory)))
                    {
                        Directory.CreateDirectory(updatingDirectory);
                    }

                    // FileMode.Create replaces any earlier file of the same name.
                    fs = new FileStream(updatingFileName, FileMode.Create, FileAccess.ReadWrite);
                    int block = 200048;
                    byte[] bt = new byte[block];
                    int n = 0;

                    do
                    {
                        // Copies in chunks until Read returns 0; that last pass writes zero bytes.
                        n = webStream.Read(bt, 0, block);
                        fs.Write(bt, 0, n);
                    }
                    while (n > 0);

                    fs.Seek(0, System.IO.SeekOrigin.Begin);                    
                    fs.Close();
                    webStream.Close();
                    webResponse.Close();

                    rt = "suc:" + TempfileName;                   
                }
                else
                {
                    rt = "fail: This is not downloadable file.";
                }
            }
            catch (Exception e)
            {
                rt = "fail:Download updating file failed: " + e.Message;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
                if (webStream != null)
                {
                    webStream.Close();
                }
                if (webResponse != null)
                {
                    webResponse.Close();
                }
            }

            return rt;
        }


        /// <summary>
        /// Store always or manual confirm update setting read from the app settings; 'na' when the setting is not configured.
        /// </summary>
        private static string _AlwaysUpdate = "";
        /// <summary>
        /// Read once and lowercased, so "True" becomes "true"; a missing key caches "na", and
        /// assigning "" forces a re-read.
        /// </summary>
        public static string AlwaysUpdate
        {
            get
            {
                if (_AlwaysUpdate == "")
                {
                    if (ConfigurationManager.AppSettings["AlwaysUpdate"] != null)
                    {
                        _AlwaysUpdate = ConfigurationManager.AppSettings["AlwaysUpdate"].ToString().ToLower();
                    }
                    else
                    {
                        _AlwaysUpdate = "na";
                    }
                }
                return _AlwaysUpdate;
            }
            set
            {
                _AlwaysUpdate = value;
            }
        }

        #endregion 
      

    }
}
