/*
 * Test helper that drives the program's WinForms windows from the test thread and answers their
 * message boxes from a background thread. The constructor starts a watcher that every 100 ms scans
 * Application.OpenForms for any form with a msgbox_text field. It records that text in Messages
 * and closes the form through Invoke, with Answer as its result, so a box opened by a handler
 * closes only while the UI thread pumps messages. The static helpers reach private handlers and
 * fields by reflection, build tasks and temp folders, open the main window over given tasks and
 * look up rows of the scanned table. Dispose stops and joins the watcher.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EasyFileSync;

namespace SmartFileNDbSync.Tests
{
    /// <summary>
    /// Drives the program's forms as a user would: calls their handlers, pumps the message loop,
    /// and answers the message boxes they show (their texts are kept in Messages).
    /// </summary>
    public sealed class FormHarness : IDisposable
    {
        /// <summary>
        /// Every reflective lookup here uses these flags, so private, public, static and instance
        /// members are all found.
        /// </summary>
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        private readonly Thread watcher;
        /// <summary>
        /// Dispose sets this on the test thread and the watcher loop reads it; volatile so the loop
        /// sees the change without a lock.
        /// </summary>
        private volatile bool stopping;
        /// <summary>
        /// Shared with the watcher thread, which adds to it under lock (Messages); readers should
        /// take the same lock, as AllMessages does.
        /// </summary>
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// The watcher reads this each time it closes a box, so a test may change it between steps.
        /// </summary>
        public DialogResult Answer = DialogResult.Yes;

        public FormHarness()
        {
            watcher = new Thread(AnswerMessageBoxes);
            // A background thread, so it does not keep the process alive if a test ends without
            // Dispose.
            watcher.IsBackground = true;
            watcher.Start();
        }

        private void AnswerMessageBoxes()
        {
            while (!stopping)
            {
                // Sleeping first spaces passes 100 ms apart, which also bounds how long a stop
                // waits while the watcher sleeps.
                Thread.Sleep(100);
                Form[] forms;
                try
                {
                    // OpenForms is copied into an array because the UI thread may open or close
                    // forms meanwhile; if the copy throws, the pass is skipped.
                    forms = new Form[Application.OpenForms.Count];
                    ((System.Collections.ICollection)Application.OpenForms).CopyTo(forms, 0);
                }
                catch (Exception)
                {
                    continue;
                }
                foreach (Form f in forms)
                {
                    // A form counts as a message box only when its type has a field named
                    // msgbox_text, of any visibility; other forms and null slots are passed over.
                    FieldInfo text = f == null ? null : f.GetType().GetField("msgbox_text", All);
                    if (text == null)
                    {
                        continue;
                    }
                    lock (Messages)
                    {
                        Messages.Add((string)text.GetValue(f));
                    }
                    try
                    {
                        // Invoke runs the close on the form's own thread and blocks the watcher
                        // until that thread pumps messages; an exception from it, such as for a
                        // form already gone, is ignored.
                        f.Invoke((MethodInvoker)delegate { f.DialogResult = Answer; f.Close(); });
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public string AllMessages()
        {
            lock (Messages)
            {
                // Texts are joined with newlines in the order the boxes were seen; the result is
                // empty when no box was shown.
                return string.Join("\n", Messages);
            }
        }

        public static object Call(object target, string method, params object[] args)
        {
            MethodInfo m = null;
            // Matches by name and parameter count only, not by parameter types; when several
            // overloads fit, the last one GetMethods returns is used.
            foreach (MethodInfo candidate in target.GetType().GetMethods(All))
            {
                if (candidate.Name == method && candidate.GetParameters().Length == args.Length)
                {
                    m = candidate;
                }
            }
            return m.Invoke(target, args);
        }

        public static void Click(object form, string handler)
        {
            // Event handlers take (sender, EventArgs), so the form itself is passed as sender
            // together with EventArgs.Empty.
            Call(form, handler, form, EventArgs.Empty);
        }

        public static T Get<T>(object target, string field)
        {
            // The field is found by exact name and its value cast to T; a value type comes back
            // unboxed, as Get<bool> does for manualSyncing.
            return (T)target.GetType().GetField(field, All).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, All).SetValue(target, value);
        }

        /// <summary>
        /// Pumps the message loop until the condition holds; false after the time is up.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            // The condition is tested before the deadline, so a condition that already holds
            // returns true at once without pumping.
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                // DoEvents runs queued UI messages on this thread; without it, neither the
                // watcher's Invoke calls nor events posted by background workers could complete.
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// A task from one folder to another with no options, its credentials empty.
        /// </summary>
        public static SyncTask NewTask(string name, string from, string to)
        {
            SyncTask task = new SyncTask();
            task.TaskName = name;
            task.FromFolder = from;
            task.ToFolder = to;
            task.Direction = 1;
            // The exclusion and credential strings are set empty rather than left null.
            task.excludedFileExtensions = "";
            task.ExcludedFolders = "";
            task.ToFtpUserName = "";
            task.ToFtpPs = "";
            task.FromUserName = "";
            task.FromPs = "";
            return task;
        }

        /// <summary>
        /// Shows the main window with a project of these tasks, the first one picked.
        /// </summary>
        public static FrmEasyFileSync OpenMainWindow(params SyncTask[] tasks)
        {
            // The settings are replaced before the form is built, so the window created next sees
            // these tasks.
            SettingXml.EasySyncSettings = new SyncSettings();
            SettingXml.EasySyncSettings.SyncTasks = new List<SyncTask>(tasks);
            FrmEasyFileSync form = new FrmEasyFileSync();
            form.Show();
            ComboBox combo = Get<ComboBox>(form, "comboBoxProject");
            foreach (SyncTask task in tasks)
            {
                combo.Items.Add(task.TaskName);
            }
            // This raises the combo's selection change, which the tests rely on to fill the path
            // boxes from the first task; with no tasks, index 0 is out of range and throws.
            combo.SelectedIndex = 0;
            return form;
        }

        /// <summary>
        /// The scanned row of a file or folder.
        /// </summary>
        public static DataRow Row(string name)
        {
            // Single throws when no row, or more than one row, has this name, so names must be
            // unique across all scanned folders.
            return GlobalFunctions.syncFileTable.Rows.Cast<DataRow>().Single(r => r["pureFileName"].ToString() == name);
        }

        public static bool Listed(string name)
        {
            return GlobalFunctions.syncFileTable.Rows.Cast<DataRow>().Any(r => r["pureFileName"].ToString() == name);
        }

        public static string NewFolder()
        {
            // The folder name is the temp path plus eight hex digits of a new GUID, and the folder
            // is created at once.
            string path = Path.Combine(Path.GetTempPath(), "sfds-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(path);
            return path;
        }

        public static void WriteFile(string path, string text, DateTime time)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            // The time is set after writing, since the write itself stamps the current time.
            File.SetLastWriteTime(path, time);
        }

        public void Dispose()
        {
            // The watcher sees the flag once its current sleep and pass end; Join waits for that.
            stopping = true;
            watcher.Join();
        }
    }
}
