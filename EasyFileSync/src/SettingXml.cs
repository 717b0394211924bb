/*
 * Loads and saves two kinds of project settings (file-sync tasks and SQL-backup tasks) as XML by
 * reflection: each public property of a task object becomes a child element with the same name.
 * ReadSettings fills the passed settings object from its ProjectFileName, appending one task per
 * SyncTask element and raising a static highest-task-number counter, which it returns.
 * SaveSettings writes the same layout back: a SyncProject root with a ProjectName attribute and a
 * SyncTasks list. Int and string properties therefore read back into the same values. FtpState is
 * a separate holder for the request, file name, status text, error and completion event of one FTP
 * operation.
 */
using System;
using Microsoft.Win32;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Xml.Linq;
using System.Reflection;

namespace EasyFileSync
{
    /// <summary>
    /// Every member is static, so all callers share one set of settings objects and task-number
    /// counters.
    /// </summary>
    public class SettingXml
    {
        public static SyncSettings EasySyncSettings = null;
        public static bool EasySyncSettingsChanged = false;

        public static BackupSettingsSqlDb EasyDbSyncSettings = null;
        public static bool EasyDbSyncSettingsChanged = false;

        /// <summary>
        /// Highest TaskNo met by ReadSettings(SyncSettings), which only ever raises it; it carries
        /// over between calls.
        /// </summary>
        public static int MaxTaskNo = 0;
        /// <summary>
        /// Highest TaskNo met by ReadSettings(BackupSettingsSqlDb), kept the same way as MaxTaskNo.
        /// </summary>
        public static int MaxDbTaskNo = 0;
        public static List<string> DbNames = null;
        public static int SelectedDbTaskIndex = -1;

        public static int backupHour = 22;
        public static int backupDay = 1;
        public static int backupMonth = 1;

        /// <summary>
        /// Appends the file's backup tasks to aSyncSettings.backupSqlDbTasks without clearing it
        /// first, and returns the running maximum TaskNo. If the file does not exist, nothing is
        /// changed and the current MaxDbTaskNo is returned.
        /// </summary>
        public static int ReadSettings(ref BackupSettingsSqlDb aSyncSettings)
        {
            if (File.Exists(aSyncSettings.ProjectFileName))
            {
                try
                {
                    // Malformed XML throws here and reaches the catch below.
                    XDocument lDoc = XDocument.Load(aSyncSettings.ProjectFileName);
                    XElement lSyncProject = lDoc.Element("SyncProject");
                    if (lSyncProject != null)
                    {
                        // A root without a ProjectName attribute gives null here, so .Value throws
                        // and the load fails.
                        aSyncSettings.ProjectName = lSyncProject.Attribute("ProjectName").Value;

                        XElement lSyncTasks = lSyncProject.Element("SyncTasks");
                        if (lSyncTasks != null)
                        {
                            IEnumerable<XElement> lSyncTask = lSyncTasks.Elements("SyncTask");
                            if (lSyncTask != null)
                            {
                                foreach (var le in lSyncTask)
                                {
                                    BackupSqlDbTask lBackupSqlDbTask = new BackupSqlDbTask();
                                    Type type = lBackupSqlDbTask.GetType();
                                    PropertyInfo[] props = type.GetProperties();
                                    // Each public property is matched to the child element with
                                    // its name, so element order in the file does not matter. Int
                                    // properties are parsed; every other property receives the raw
                                    // text. For example, <TaskNo>7</TaskNo> sets TaskNo to 7, and
                                    // text such as "x" makes int.Parse throw.
                                    for (int i = 0; i < props.Length; i++)
                                    {
                                        if (le.Element(props[i].Name) != null)
                                        {
                                            var ss = le.Element(props[i].Name).Value;
                                            if (props[i].PropertyType == typeof(int))
                                                props[i].SetValue(lBackupSqlDbTask, int.Parse(ss), null);
                                            else
                                                props[i].SetValue(lBackupSqlDbTask, ss, null);
                                        }
                                        else
                                        {
                                            // A missing element gives 0 for int properties and ""
                                            // for the rest, so no property is left null after
                                            // loading.
                                            if (props[i].PropertyType == typeof(int))
                                                props[i].SetValue(lBackupSqlDbTask, 0, null);
                                            else
                                                props[i].SetValue(lBackupSqlDbTask, "", null);
                                        }
                                    }
                                    // Tasks are added as they are built, so if a later task fails
                                    // to parse, the earlier ones stay in the list.
                                    aSyncSettings.backupSqlDbTasks.Add(lBackupSqlDbTask);
                                    // With tasks numbered 3, 7 and 5, MaxDbTaskNo ends at 7,
                                    // unless an earlier read already left it higher.
                                    if (lBackupSqlDbTask.TaskNo > MaxDbTaskNo)
                                        MaxDbTaskNo = lBackupSqlDbTask.TaskNo;
                                }
                            }
                        }
                    }
                    for (int i = 0; i < EasyDbSyncSettings.backupSqlDbTasks.Count; i++)
                    {
                        EasyDbSyncSettings.backupSqlDbTasks[i].Backedup = 59;
                    }
                }
                catch (Exception e)
                {
                    // Any failure while reading is rethrown as one general exception, with the
                    // original kept as InnerException.
                    throw new Exception("Exception encountered while loading settings file. Please setting format", e);
                }
            }
            return MaxDbTaskNo;
        }
        /// <summary>
        /// Same reading scheme as the backup overload, filling aSyncSettings.SyncTasks and
        /// returning the running MaxTaskNo.
        /// </summary>
        public static int ReadSettings(ref SyncSettings aSyncSettings)
        {
            if (File.Exists(aSyncSettings.ProjectFileName))
            {
                try
                {
                    XDocument lDoc = XDocument.Load(aSyncSettings.ProjectFileName);
                    XElement lSyncProject = lDoc.Element("SyncProject");
                    if (lSyncProject != null)
                    {
                        aSyncSettings.ProjectName = lSyncProject.Attribute("ProjectName").Value;

                        XElement lSyncTasks = lSyncProject.Element("SyncTasks");
                        if (lSyncTasks != null)
                        {
                            IEnumerable<XElement> lSyncTask = lSyncTasks.Elements("SyncTask");
                            if (lSyncTask != null)
                            {
                                foreach (var le in lSyncTask)
                                {
                                    SyncTask lSyncTask1 = new SyncTask();
                                    Type type = lSyncTask1.GetType();
                                    PropertyInfo[] props = type.GetProperties();
                                    for (int i = 0; i < props.Length; i++)
                                    {
                                        if (le.Element(props[i].Name) != null)
                                        {
                                            var ss = le.Element(props[i].Name).Value;
                                            if (props[i].PropertyType == typeof(int))
                                                props[i].SetValue(lSyncTask1, int.Parse(ss), null);
                                            else
                                                props[i].SetValue(lSyncTask1, ss, null);
                                        }
                                        else
                                        {
                                            if (props[i].PropertyType == typeof(int))
                                                props[i].SetValue(lSyncTask1, 0, null);
                                            else
                                                props[i].SetValue(lSyncTask1, "", null);
                                        }
                                    }
                                    aSyncSettings.SyncTasks.Add(lSyncTask1);
                                    // A missing or zero Direction element becomes 1. The task is
                                    // already in the list, but it is the same object, so the
                                    // stored entry changes too.
                                    if (lSyncTask1.Direction == 0)
                                        lSyncTask1.Direction = 1;
                                    if (lSyncTask1.TaskNo > MaxTaskNo)
                                        MaxTaskNo = lSyncTask1.TaskNo;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("Exception encountered while loading settings file. Please setting format", e);
                }
            }
            return MaxTaskNo;
        }

        public static void GetSyncXElement(ref SyncTask aSyncTask, XElement xe)
        {
            XElement lSyncTask = new XElement(aSyncTask.GetType().Name);
            Type type = aSyncTask.GetType();
            PropertyInfo[] props = type.GetProperties();
            for (int i = 0; i < props.Length; i++)
            {
                lSyncTask.Add(props[i].Name);
            }
        }

        public static void SetSyncXElement(ref SyncTask aSyncTask)
        {
        }

        public static T Deserialize<T>(string json_data)
        {
            return Activator.CreateInstance<T>();
        }

        /// <summary>
        /// Writes the declaration, then ProjectComment as an XML comment, then the SyncProject
        /// tree. A null ProjectComment or ProjectName makes the XComment or XAttribute constructor
        /// throw ArgumentNullException, which ends in the catch.
        /// </summary>
        public static void SaveSettings(BackupSettingsSqlDb aSyncSettings)
        {
            try
            {
                XDocument lxmlDoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                                    new XComment(aSyncSettings.ProjectComment));
                XElement lSyncProject = new XElement("SyncProject");
                lSyncProject.Add(new XAttribute("ProjectName", aSyncSettings.ProjectName));
                // With no tasks, the SyncTasks element is left out. Reading such a file adds no
                // tasks and leaves the existing list as it is.
                if (aSyncSettings.backupSqlDbTasks.Count > 0)
                {
                    XElement lTasks = new XElement("SyncTasks");
                    for (int i = 0; i < aSyncSettings.backupSqlDbTasks.Count; i++)
                    {
                        XElement lTask = new XElement("SyncTask");
                        Type type = aSyncSettings.backupSqlDbTasks[i].GetType();
                        PropertyInfo[] props = type.GetProperties();
                        for (int j = 0; j < props.Length; j++)
                        {
                            // Each value is written as its text. An int 7 becomes "7" and parses
                            // back to 7. A null string makes an empty element, which reads back as
                            // "".
                            lTask.Add(new XElement(props[j].Name, props[j].GetValue(aSyncSettings.backupSqlDbTasks[i], null)));
                        }
                        lTasks.Add(lTask);
                    }
                    lSyncProject.Add(lTasks);
                }
                lxmlDoc.Add(lSyncProject);
                // The document is written beside the old file first, and the old file is replaced
                // only once that write has succeeded, so a failed save leaves it as it was.
                lxmlDoc.Save(aSyncSettings.ProjectFileName + ".new");
                if (File.Exists(aSyncSettings.ProjectFileName))
                    File.Delete(aSyncSettings.ProjectFileName);
                // File.Move throws if the destination exists, which is why the old file is deleted
                // just before.
                File.Move(aSyncSettings.ProjectFileName + ".new", aSyncSettings.ProjectFileName);
            }
            catch (Exception e)
            {
                // Save failures are wrapped the same way as load failures, with the cause as
                // InnerException.
                throw new Exception("Exception encountered while saving settings file", e);
            }
        }

        /// <summary>
        /// Same layout and write-then-replace order as the backup overload, for file-sync tasks.
        /// </summary>
        public static void SaveSettings(SyncSettings aSyncSettings)
        {

            try
            {
                XDocument lxmlDoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                                    new XComment(aSyncSettings.ProjectComment));
                XElement lSyncProject = new XElement("SyncProject");
                lSyncProject.Add(new XAttribute("ProjectName", aSyncSettings.ProjectName));
                if (aSyncSettings.SyncTasks.Count > 0)
                {
                    XElement lTasks = new XElement("SyncTasks");
                    for (int i = 0; i < aSyncSettings.SyncTasks.Count; i++)
                    {
                        XElement lTask = new XElement("SyncTask");
                        Type type = aSyncSettings.SyncTasks[i].GetType();
                        PropertyInfo[] props = type.GetProperties();
                        for (int j = 0; j < props.Length; j++)
                        {
                            lTask.Add(new XElement(props[j].Name, props[j].GetValue(aSyncSettings.SyncTasks[i], null)));
                        }
                        lTasks.Add(lTask);
                    }
                    lSyncProject.Add(lTasks);
                }
                lxmlDoc.Add(lSyncProject);
                lxmlDoc.Save(aSyncSettings.ProjectFileName + ".new");
                if (File.Exists(aSyncSettings.ProjectFileName))
                    File.Delete(aSyncSettings.ProjectFileName);
                File.Move(aSyncSettings.ProjectFileName + ".new", aSyncSettings.ProjectFileName);
            }
            catch (Exception e)
            {
                throw new Exception("Exception encountered while saving settings file", e);
            }
        }

        /// <summary>
        /// Builds a new SyncTask by copying each public property. Indices in props and props2 pair up
        /// only because both arrays are taken from the task type. Int values go through ToString
        /// and int.Parse. A null int source cannot occur, but a null object value is passed through
        /// to string properties unchanged.
        /// </summary>
        public static SyncTask CopyTask(SyncTask aTask)
        {
            Type type = aTask.GetType();
            PropertyInfo[] props = type.GetProperties();

            SyncTask aSyncTask = new SyncTask();
            Type type2 = aSyncTask.GetType();
            PropertyInfo[] props2 = type2.GetProperties();

            for (int i = 0; i < props2.Length; i++)
            {
                object val = props[i].GetValue(aTask, null);
                if (props2[i].PropertyType == typeof(int))
                    props2[i].SetValue(aSyncTask, int.Parse(val.ToString()), null);
                else
                    props2[i].SetValue(aSyncTask, val, null);
            }
            // The result is a separate SyncTask object, so later edits to it do not change aTask.
            return aSyncTask;
        }
    }

    /// <summary>
    /// One object is passed through an FTP operation so the code that starts it can read back the
    /// outcome once the operation has finished.
    /// </summary>
    public class FtpState
    {
        private ManualResetEvent wait;
        private FtpWebRequest request;
        private string fileName;
        private Exception operationException = null;
        string status;

        public FtpState()
        {
            // The event starts unsignaled, so a WaitOne on OperationComplete blocks until some
            // code calls Set on it.
            wait = new ManualResetEvent(false);
        }

        public ManualResetEvent OperationComplete
        {
            get { return wait; }
        }

        public FtpWebRequest Request
        {
            get { return request; }
            set { request = value; }
        }

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }
        /// <summary>
        /// Stays null unless a failure is stored here, so null means no error was recorded.
        /// </summary>
        public Exception OperationException
        {
            get { return operationException; }
            set { operationException = value; }
        }
        public string StatusDescription
        {
            get { return status; }
            set { status = value; }
        }
    }
}
