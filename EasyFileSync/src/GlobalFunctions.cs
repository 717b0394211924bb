/*
 * Builds one shared DataTable that lists, row by row, how a local source folder differs from a
 * destination, which is either another local folder or an FTP directory; it also holds small
 * helpers for special folders, a config setting and a web lookup. CreateSyncFileTable must run
 * first: it creates or empties syncFileTable and resets totalFileCount, which every scan method
 * increments to number its rows in the order they are added. The compare scans read
 * currentSyncTask for exclusions and syncBackgroundWorker for cancellation. They handle one folder
 * level per call and recurse into subfolders found on both sides, while subtrees found on one side
 * only go to the plain listing methods. FTP listings come from ReadFileDirFromFtp, which picks a
 * DOS-style or Unix-style decoder that reads fixed-column text into FtpDirectoryList entries.
 */
using System;
using System.Linq;
using System.Net;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using System.Management;
using System.Configuration;

namespace EasyFileSync
{
	/// <summary>
	/// Every member is static, so the table, the row counter and the task and worker references are
	/// shared process-wide, and the scan methods expect them to be set before they run.
	/// </summary>
	public class GlobalFunctions
	{

		/// <summary>
		/// Result of a scan, created or cleared by CreateSyncFileTable and then filled in tree
		/// order, so a folder's row always comes before the rows of its contents.
		/// </summary>
		public static System.Data.DataTable syncFileTable;
		public static int syncTaskIndex;
		/// <summary>
		/// Task settings read by the compare scans: excludedFileExtensions, ExcludedFolders,
		/// ExcludedFoldersNumber and deleteNotExistedInSource. It must be non-null before either
		/// compare scan runs.
		/// </summary>
		public static SyncTask currentSyncTask;
		/// <summary>
		/// The compare scans poll CancellationPending on this worker and leave their loops early,
		/// which leaves a partly filled table; it must be non-null while they run.
		/// </summary>
		public static BackgroundWorker syncBackgroundWorker;
		public static BackgroundWorker adsBackgroundWorker;
		public static BackgroundWorker updateBackgroundWorker;
        /// <summary>
        /// Running row number. Each scan increments it before adding a row and stores it in No, and
        /// the empty-folder removal decrements it again, so it matches the number of rows currently
        /// added since CreateSyncFileTable.
        /// </summary>
        public static int totalFileCount = 0;
		
		/// <summary>
		/// Parses the name of a System.Environment.SpecialFolder member, such as "MyDocuments", and
		/// returns that folder's path. Enum.Parse is case-sensitive here and throws
		/// ArgumentException for a name that is not a member.
		/// </summary>
		public static string GetEnvironmentFolder(string specialFolder)
		{
			Type type = typeof(System.Environment.SpecialFolder);
			System.Environment.SpecialFolder folder = (System.Environment.SpecialFolder)Enum.Parse(type, specialFolder);
			return Environment.GetFolderPath(folder);
		}

        /// <summary>
        /// Must be called before any scan. The first call builds the schema, later calls keep the
        /// columns and drop all rows, and both paths reset the row counter.
        /// </summary>
        public static void CreateSyncFileTable()
        {
            if (syncFileTable == null)
            {
                syncFileTable = new System.Data.DataTable();

                // Some column names here differ in case from the names the scans write, as
                // FileName and fileName do. DataRow lookup by name falls back to a
                // case-insensitive match, so both refer to the same column.
                syncFileTable.Columns.Add("No", typeof(int));

                syncFileTable.Columns.Add("FileName", typeof(string));
                syncFileTable.Columns.Add("pureFileName", typeof(string));

                // 'Y' for a folder row and 'N' for a file row.
                syncFileTable.Columns.Add("isDir", typeof(char));

                syncFileTable.Columns.Add("dirLevel", typeof(short));

                // Display text rather than a DateTime, for example two times joined by ">" or "<",
                // or one time prefixed with new=, des= or deleted=.
                syncFileTable.Columns.Add("TimeModified", typeof(string));

                // 'G', 'L' or 'E' when the source time is later than, earlier than or equal to the
                // destination time, and a space when nothing was compared. Unmatched source files
                // also get 'G'. sizeResult uses the same letters for length.
                syncFileTable.Columns.Add("timeResult", typeof(char));

                syncFileTable.Columns.Add("size", typeof(string));

                syncFileTable.Columns.Add("sizeResult", typeof(char));


                // True when the entry exists on the destination side, that is, for matched source
                // entries and for destination-only rows.
                syncFileTable.Columns.Add("found", typeof(bool));

                syncFileTable.Columns.Add("synced", typeof(string));

                // 'Y' marks a row for an entry that exists only on the destination.
                syncFileTable.Columns.Add("notExisted", typeof(char));

                // 'L' for new or newer source entries and for FTP destination-only rows. 'R' when
                // the destination copy is newer and for local destination-only rows. 'S' when the
                // times match, unless the FTP size check replaces it.
                syncFileTable.Columns.Add("direction", typeof(char));

            }
            else
            {
                syncFileTable.Rows.Clear();
            }

            totalFileCount = 0;

                 
        }

		/// <summary>
		/// One entry decoded from an FTP LIST line. isDir is 'Y' or 'N', size is 0 for folders, and
		/// LastTimeModified has no seconds and, for older Unix-style entries, no time of day
		/// either.
		/// </summary>
		public struct FtpDirectoryList
		{
			public string FileName;
			public DateTime LastTimeModified;
            public long size;
            public char isDir;
		}

		/// <summary>
		/// Sends a LIST request to url with the given credentials, reads the whole reply as text
		/// and decodes it into entries. Any failure, including an exception thrown by a decoder,
		/// reaches the caller as a plain Exception whose message is the prefix plus the inner
		/// message.
		/// </summary>
		public static FtpDirectoryList[] ReadFileDirFromFtp(string url, string userName, string password)
		{

			FtpDirectoryList[] filelist = null;
			try
			{
				FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(url);


				// LIST returns a detailed listing with one entry per line, giving type, size, date
				// and name, which the decoders read by column position.
				ftpRequest.Method = "LIST";

				ftpRequest.Credentials = new NetworkCredential(userName, password);

				string lst = "";
				using (FtpWebResponse response = (FtpWebResponse)ftpRequest.GetResponse())
				{
					Stream responseStream = response.GetResponseStream();

					// StreamReader without an encoding argument reads the reply as UTF-8, so names
					// are decoded as UTF-8 text.
					StreamReader reader = new StreamReader(responseStream);
					lst = reader.ReadToEnd();

					reader.Close();
					response.Close();
				}

				// Only one trailing newline is removed, so the split gives no empty last element.
				// Each line can still end in '\r' when the server sends CRLF, and both decoders
				// strip that.
				if (lst.Length > 0 && lst[lst.Length - 1] == '\n')
				{
					lst = lst.Substring(0, lst.Length - 1);
				}

				string[] lstFilesDirDetailed = lst.Split('\n');

				int temp;
				// The first character decides the listing style: a digit means a DOS-style line
				// that opens with the month number, anything else is parsed as a Unix-style line.
				// An empty listing goes to the Unix decoder, which stops at the first empty line
				// and returns an empty array.
				if (lst != "" && lstFilesDirDetailed.Length > 0 && int.TryParse(lstFilesDirDetailed[0].Substring(0, 1), out temp))
				{
					filelist = DecodeWindowFormat(ref lstFilesDirDetailed);
				}
				else
				{
					filelist = DecodeUnixFormat(ref lstFilesDirDetailed);
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Read file/dir list failed: " + ex.Message);
			}

			return filelist;
		}

		/// <summary>
		/// Maps an English month abbreviation, cased exactly as "Jan" through "Dec", to 1–12.
		/// Anything else gives 0, which makes the DateTime constructor in the Unix decoder throw,
		/// so that line is skipped.
		/// </summary>
		private static int ConvertMonth(string monthAbbr)
		{
			int month = 0;

			switch (monthAbbr)
			{
				case "Jan": month = 1;
					break;
				case "Feb": month = 2;
					break;
				case "Mar": month = 3;
					break;
				case "Apr": month = 4;
					break;
				case "May": month = 5;
					break;
				case "Jun": month = 6;
					break;
				case "Jul": month = 7;
					break;
				case "Aug": month = 8;
					break;
				case "Sep": month = 9;
					break;
				case "Oct": month = 10;
					break;
				case "Nov": month = 11;
					break;
				case "Dec": month = 12;
					break;
			}

			return month;
		}

		/// <summary>
		/// Decodes DOS-style LIST lines by fixed column: the date in 0–7 as MM-DD-YY, the time in
		/// 10–16 as hh:mm followed by AM or PM, the size or &lt;DIR&gt; in the 21 characters from
		/// 18, and the name from column 39. It catches nothing, so one malformed line makes the
		/// whole listing fail.
		/// </summary>
		private static FtpDirectoryList[] DecodeWindowFormat(ref string[] dirDetailedList)
		{
			int i = 0;
			string size;

			// Sized for every line. Array.Resize at the end trims it to the i entries actually
			// filled.
			FtpDirectoryList[] fileList = new FtpDirectoryList[dirDetailedList.Length];
			FtpDirectoryList retFtpDirectoryList;

			foreach (string dirDetailed in dirDetailedList)
			{
				// An empty or whitespace line ends decoding, and the array is cut to the entries
				// read.
				if (dirDetailed.Trim().Length == 0)
				{
					break;
				}

				retFtpDirectoryList = new FtpDirectoryList();

				// Everything from column 39 on is the name, so names with spaces stay whole.
				retFtpDirectoryList.FileName = dirDetailed.Substring(39);

				// Splitting on '\n' leaves the '\r' of a CRLF line ending on the name, and it is
				// removed here.
				if (retFtpDirectoryList.FileName[retFtpDirectoryList.FileName.Length - 1] == '\r')
				{
					retFtpDirectoryList.FileName = retFtpDirectoryList.FileName.Substring(0, retFtpDirectoryList.FileName.Length - 1);
				}

				// Columns 18 to 38 hold either <DIR> or a space-padded size. A size that does not
				// parse throws FormatException.
				size = dirDetailed.Substring(18, 21);
                if (size.IndexOf("<DIR>") >= 0)
                {
                    retFtpDirectoryList.size = 0;
                    retFtpDirectoryList.isDir = 'Y';
                }
                else
                {
                    retFtpDirectoryList.isDir = 'N';
                    retFtpDirectoryList.size = long.Parse(size.Trim());
                }

                // For a line starting "03-15-xx  02:30PM", mon is "03", day "15", hour "02",
                // minute "30" and apm "PM". With ap = 12 the time becomes 14:30, while "12:05AM"
                // gives hour 12 - 12 = 0.
                string dateStruct = dirDetailed.Substring(0,17);
                string mon = dateStruct.Substring(0,2);
                string day = dateStruct.Substring(3,2);
                string year = dateStruct.Substring(6,2);
                string hour = dateStruct.Substring(10, 2);
                string minute = dateStruct.Substring(13, 2);
                string apm = dateStruct.Substring(15, 2);
                int ap = 0;

                // 12 is added to PM hours except 12 PM, and taken from 12 AM, which is midnight.
                if (apm == "PM" && hour != "12")
                {
                    ap = 12;
                }
                else if (apm == "AM" && hour == "12")
                {
                    ap = -12;
                }

                // The two-digit year is added to 2000, so every DOS-style date falls in 2000–2099,
                // and seconds are always 0.
                DateTime lastModified = new DateTime(2000+int.Parse(year), int.Parse(mon), int.Parse(day),
                    int.Parse(hour)+ap, int.Parse(minute), 0);
                retFtpDirectoryList.LastTimeModified = lastModified;


				fileList[i] = retFtpDirectoryList;
				i++;
			}
			Array.Resize(ref fileList, i);
			return fileList;
		}

		/// <summary>
		/// Decodes Unix ls-style LIST lines by fixed column: the type letter at 0, the size in the
		/// 15 characters from 30, the date in the 12 characters from 46, and the name from 59. A
		/// line that throws while parsing, because it is too short, has no number or has an unknown
		/// month, is skipped and the listing still succeeds.
		/// </summary>
		private static FtpDirectoryList[] DecodeUnixFormat(ref string[] dirDetailedList)
		{
			int i = 0;
			string size;

			FtpDirectoryList[] fileList = new FtpDirectoryList[dirDetailedList.Length];
			FtpDirectoryList retFtpDirectoryList;

			// Unix listings show a time instead of a year for recent entries, so those entries
			// take the current year, or last year when the current one puts them in the future.
			string lastModifiedYear = System.DateTime.Today.Year.ToString();

			foreach (string dirDetailed in dirDetailedList)
			{

				retFtpDirectoryList = new FtpDirectoryList();

				try
				{
					if (dirDetailed == "")
					{
						break;
					}

					// Takes from column 59 up to, but not including, the last character, which
					// drops the '\r' of a CRLF line. For a 70-character line the name is
					// characters 59 to 68.
					retFtpDirectoryList.FileName = dirDetailed.Substring(59, dirDetailed.Length - 60);

					// Only a leading 'd' marks a folder. Any other type letter is read as a file
					// and needs a numeric size field.
					size = dirDetailed.Substring(0, 1);
					if (size == "d")
					{
						retFtpDirectoryList.size = 0;
                        retFtpDirectoryList.isDir = 'Y';
					}
					else
					{
                        retFtpDirectoryList.isDir = 'N';
						retFtpDirectoryList.size = long.Parse(dirDetailed.Substring(30, 15).Trim());
					}

					//get last modified time
					string dtStr = dirDetailed.Substring(46, 12);
					//the date is not international format: English abbr
					DateTime lastModified;
					if (dtStr.IndexOf(":") > 0)
					{
						// Month from 0–2, day from 4–5 and hh:mm from 7 on, with the year taken
						// from lastModifiedYear.
						string Mon = dtStr.Substring(0, 3);
						string day = dtStr.Substring(4, 2);
						string hour = dtStr.Substring(7);
						string[] hourMinutes = hour.Split(':');
						lastModified = new DateTime(int.Parse(lastModifiedYear),
							ConvertMonth(Mon), int.Parse(day), int.Parse(hourMinutes[0]), int.Parse(hourMinutes[1]), 0);
						// Dates up to one day ahead of now are kept. In January an entry shown as
						// "Dec 28 09:00" first gets this year's December 28, which is more than a
						// day ahead, so it moves back one year.
						if (lastModified > DateTime.Now.AddDays(1))
						{
							lastModified = lastModified.AddYears(-1);
						}
					}
					else //year instead of time
					{
						string Mon = dtStr.Substring(0, 3);
						string day = dtStr.Substring(4, 2);
						string Year = dtStr.Substring(8);

						// The year form has no time of day, so these entries are stored at 00:00.
						lastModified = new DateTime(int.Parse(Year), ConvertMonth(Mon), int.Parse(day), 0, 0, 0);

					}
					retFtpDirectoryList.LastTimeModified = lastModified;

					fileList[i] = retFtpDirectoryList;
					i++;
				}
				catch (Exception)
				{
					// A line that is not an entry, such as a leading "total" line, is left out.
				}
			}
			Array.Resize(ref fileList, i);
			return fileList;
		}

		/// <summary>
		/// Compares one local folder level with one FTP directory, adds rows for changed files,
		/// files found on one side only and folders, then recurses. to is an FTP directory URL
		/// ending in "/", because subfolder URLs are built as to + name + "/". Names match exactly,
		/// case included, and FTP-only files are listed whatever deleteNotExistedInSource holds.
		/// </summary>
		public static void ScanFilesIntoTableFromFtp(string from, string to, short level, 
            int indexExcluded, string userName, string ps)
		{

            int i = 0;

            string pad = "";
            if (level > 0)
            {
                // Four spaces per level: at level 2 the display name gets eight leading spaces,
                // while pureFileName keeps the bare name.
                pad = new string(' ', level * 4);
            }
            DirectoryInfo dirInfo = new DirectoryInfo(from);
            FileInfo[] arrCpuFiles = dirInfo.GetFiles("*.*", SearchOption.TopDirectoryOnly);

            // One LIST request per folder level, and a failed request throws out of the whole
            // scan.
            FtpDirectoryList[] desFiles = ReadFileDirFromFtp(to, userName, ps);
            // desexisted[i] starts true and is cleared when a source entry matches destination
            // entry i, so entries still true afterwards exist only on the FTP side.
            bool[] desexisted = new bool[desFiles.Length];
            for (i = 0; i < desFiles.Length; i++)
            {
                desexisted[i] = true;
            }

            long fromTime;
            long toTime;

            //Add first files in the top source folder
            try
            {
                foreach (FileInfo finfo in arrCpuFiles)
                {
                    if (syncBackgroundWorker.CancellationPending)
                    {
                        break;
                    }

                    // The exclusion setting is split on commas and spaces and each part is
                    // compared exactly with the lowercased extension, which includes its dot. With
                    // ".tmp, .log", a file a.TMP is skipped. An empty setting excludes nothing.
                    if (currentSyncTask.excludedFileExtensions.Length <= 0 || Array.IndexOf(currentSyncTask.excludedFileExtensions.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries), finfo.Extension.ToLower()) < 0)
                    {


                        DataRow newcpuRow = syncFileTable.NewRow();

                        newcpuRow["fileName"] = pad + finfo.Name;
                        newcpuRow["pureFileName"] = finfo.Name;

                        newcpuRow["isDir"] = 'N';
                        newcpuRow["dirLevel"] = level;
                        newcpuRow["found"] = false;
                        newcpuRow["synced"] = 'N';

                        newcpuRow["notExisted"] = 'N';
                        newcpuRow["direction"] = 'L';

                        for (i = 0; i < desFiles.Length; i++)
                        {
                            // The first exact name match is compared, and one of the breaks below
                            // then ends the search.
                            if (finfo.Name == desFiles[i].FileName)
                            {
                                newcpuRow["found"] = true;
                                desexisted[i] = false;

                                // FTP listing times carry no seconds, and older Unix-style entries
                                // no time (00:00), so the times are compared to the minute, or by
                                // calendar date when the listing gives no time.
                                fromTime = (desFiles[i].LastTimeModified.TimeOfDay.Ticks == 0 ? finfo.LastWriteTime.Date : finfo.LastWriteTime).Ticks / TimeSpan.TicksPerMinute;
                                toTime = desFiles[i].LastTimeModified.Ticks / TimeSpan.TicksPerMinute;
                                // Source newer gives 'G' and direction 'L', destination newer
                                // gives 'L' and 'R', and the same minute gives 'E' and 'S'.
                                if (fromTime > toTime)
                                {
                                    newcpuRow["timeResult"] = 'G';
                                    newcpuRow["timeModified"] = string.Format("{0:yyyy-MM-dd HH:mm:ss} > {1:yyyy-MM-dd HH:mm:ss}",
                                        finfo.LastWriteTime, desFiles[i].LastTimeModified);

                                    newcpuRow["direction"] = 'L';
                                }
                                else if (fromTime < toTime)
                                {
                                    newcpuRow["timeResult"] = 'L';
                                    newcpuRow["timeModified"] = string.Format("{0:yyyy-MM-dd HH:mm:ss} < {1:yyyy-MM-dd HH:mm:ss}",
                                        finfo.LastWriteTime, desFiles[i].LastTimeModified);

                                    newcpuRow["direction"] = 'R';
                                }
                                else
                                {
                                    newcpuRow["direction"] = 'S';
                                    newcpuRow["timeResult"] = 'E';
                                    newcpuRow["timeModified"] = string.Format("{0:yyyy-MM-dd HH:mm:ss} same",
                                        finfo.LastWriteTime);
                                }

                                // A size difference either way sets direction to 'L' and replaces
                                // the choice made from the times, so a smaller local file is also
                                // marked 'L'.
                                if (finfo.Length > desFiles[i].size)
                                {
                                    newcpuRow["sizeResult"] = 'G';
                                    newcpuRow["size"] = string.Format("{0} > {1}", finfo.Length, desFiles[i].size);
                                    newcpuRow["direction"] = 'L';
                                    break;
                                }
                                else if (finfo.Length < desFiles[i].size)
                                {
                                    newcpuRow["sizeResult"] = 'L';
                                    newcpuRow["size"] = string.Format("{0} < {1}", finfo.Length, desFiles[i].size);
                                    newcpuRow["direction"] = 'L';
                                    break;
                                }
                                else
                                {
                                    newcpuRow["sizeResult"] = 'E';
                                    newcpuRow["size"] = string.Format("{0} same", finfo.Length);
                                }
                                break;
                            }
                        }
                        // For a file missing on the FTP side the size text is empty and the time
                        // shown is only the date part, printed as 00:00:00.
                        if ((bool)newcpuRow["found"] == false)
                        {
                            newcpuRow["sizeResult"] = ' ';
                            newcpuRow["size"] = "";
                            newcpuRow["timeModified"] = string.Format("{0:yyyy-MM-dd HH:mm:ss}", finfo.LastWriteTime.Date);
                            newcpuRow["timeResult"] = 'G';
                        }

                        // A row is kept when the file is unmatched or when its time or size
                        // differs. Matched files equal in both get no row and no number.
                        if ((bool)newcpuRow["found"] == false || (char)newcpuRow["timeResult"] != 'E' || (char)newcpuRow["sizeResult"] != 'E')
                        {
                            // Kept rows never carry 'E' as timeResult, so a file with the same
                            // minute but a different size is recorded as 'G'.
                            if ((char)newcpuRow["timeResult"] == 'E')
                            {
                                newcpuRow["timeResult"] = 'G';
                            }

                            totalFileCount++;
                            newcpuRow["No"] = totalFileCount;

                            syncFileTable.Rows.Add(newcpuRow);
                        }

                    }
                }
            }
            catch (Exception)
            {
            	
            	throw;
            }

            // Second pass over the listing: plain files that no source file matched become
            // notExisted rows.
            for (i = 0; i < desFiles.Length; i++ )
            {
                if (syncBackgroundWorker.CancellationPending)
                {
                    break;
                }

                if (desFiles[i].isDir != 'Y' && desexisted[i] == true)
                {
                    // Path.GetExtension also includes the dot, so the same exclusion list applies
                    // to FTP names.
                    if (currentSyncTask.excludedFileExtensions.Length <= 0 || Array.IndexOf(currentSyncTask.excludedFileExtensions.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries), Path.GetExtension(desFiles[i].FileName).ToLower()) < 0)
                    {

                        DataRow newdesRow = syncFileTable.NewRow();

                        newdesRow["fileName"] = pad + desFiles[i].FileName;
                        newdesRow["pureFileName"] = desFiles[i].FileName;

                        newdesRow["isDir"] = 'N';
                        newdesRow["dirLevel"] = level;
                        newdesRow["found"] = true;
                        newdesRow["synced"] = 'N';

                        newdesRow["sizeResult"] = ' ';
                        newdesRow["size"] = string.Format("des={0}", desFiles[i].size);
                        newdesRow["timeModified"] = string.Format("des={0:yyyy-MM-dd HH:mm:ss}",
                            desFiles[i].LastTimeModified);
                        newdesRow["timeResult"] = ' ';

                        newdesRow["notExisted"] = 'Y';
                        newdesRow["direction"] = 'L';

                        totalFileCount++;
                        newdesRow["No"] = totalFileCount;

                        syncFileTable.Rows.Add(newdesRow);
                    }

                }
            }

            //do the second scan
            string[] dirList = Directory.GetDirectories(from, "*", System.IO.SearchOption.TopDirectoryOnly);
            i = 0;

            // n holds the excluded-folder count only at level 0, so folder exclusion never applies
            // below the top level.
            int n = 0;

            if (level == 0)
            {
                n = currentSyncTask.ExcludedFoldersNumber;
            }

            bool isexisted = false;
            foreach (string fullpath in dirList)
            {
                isexisted = false;
                string foldername = Path.GetFileName(fullpath);
                if (level == 0 && n > 0)
                {
                    // The bare folder name is looked up, not the full local path.
                    if (currentSyncTask.ExcludedFolders.IndexOf(foldername) >= 0)
                    {
                        continue;
                    }
                }
                DataRow newcpuRow = syncFileTable.NewRow();

                newcpuRow["fileName"] = pad + "[Dir]" + foldername;
                newcpuRow["pureFileName"] = foldername;

                try
                {

                    newcpuRow["isDir"] = 'Y';
                    newcpuRow["dirLevel"] = level;
                    newcpuRow["found"] = false;
                    newcpuRow["sizeResult"] = ' ';
                    newcpuRow["size"] = "";
                    newcpuRow["timeModified"] = "";
                    newcpuRow["timeResult"] = ' ';

                    newcpuRow["synced"] = 'N';
                    newcpuRow["notExisted"] = 'N';
                    newcpuRow["direction"] = 'L';

                    for (i = 0; i < desFiles.Length; i++)
                    {
                        // Only FTP entries marked as directories, with exactly the same name,
                        // match a local folder.
                        if (desFiles[i].isDir == 'Y'
                            && foldername == desFiles[i].FileName)
                        {
                            desexisted[i] = false;
                            newcpuRow["found"] = true;

                            // The folder row is added before recursing so it precedes its
                            // contents, and tableCount1 then counts the rows including it.
                            totalFileCount++;
                            newcpuRow["No"] = totalFileCount;
                   
                            syncFileTable.Rows.Add(newcpuRow);

                          
                            //Existed almost the same folder, scan all its files and its sub-directors
                            int tableCount1 = syncFileTable.Rows.Count;

                            // The child FTP URL is built from the listed name and a trailing
                            // slash, one level deeper.
                            ScanFilesIntoTableFromFtp(fullpath, to + desFiles[i].FileName + "/", 
                                (short)(level + 1), indexExcluded, userName, ps);

                            // If the recursion added no rows, the folder has nothing to sync. Its
                            // own row, the last one, is deleted, AcceptChanges removes it for
                            // good, the counter steps back, and isexisted keeps it from being
                            // added again below.
                            if (syncFileTable.Rows.Count != tableCount1) //files are added to the table
                            {
                                break;
                            }
                            else
                            {
                                syncFileTable.Rows[tableCount1 - 1].Delete();
                                syncFileTable.AcceptChanges();

                                totalFileCount--;

                                //break out the loop
                                isexisted = true;
                                break;
                                
                            }
                        }
                    }

                    // Reached when no FTP directory matched. The folder row is added and its whole
                    // local tree is listed as new through the local listing overload, which needs
                    // no FTP access.
                    if (isexisted == false && (bool)newcpuRow["found"] == false)
                    {

                        totalFileCount++;
                        newcpuRow["No"] = totalFileCount;

                        syncFileTable.Rows.Add(newcpuRow);

                        ScanFilesIntoTable(fullpath, (short)(level + 1));
                    }
                }
                catch (Exception)
                {
                	throw;
                }

            }

            // Last pass: FTP directories with no local match get a notExisted row, and their
            // contents are not read.
            for (i = 0; i < desFiles.Length; i++)
            {
                if (syncBackgroundWorker.CancellationPending)
                {
                    break;
                }

                if (desFiles[i].isDir == 'Y' && desexisted[i] == true)
                {

                    if (level == 0 && n > 0)
                    {
                        if (currentSyncTask.ExcludedFolders.IndexOf(desFiles[i].FileName) >= 0)
                        {
                            continue;
                        }
                    }

                    DataRow newdesRow = syncFileTable.NewRow();

                    newdesRow["fileName"] = pad + "[Dir]" + desFiles[i].FileName;
                    newdesRow["pureFileName"] = desFiles[i].FileName;

                    newdesRow["isDir"] = 'Y';
                    newdesRow["dirLevel"] = level;
                    newdesRow["found"] = true;
                    newdesRow["sizeResult"] = ' ';
                    newdesRow["size"] = "";
                    newdesRow["timeModified"] = "";
                    newdesRow["timeResult"] = ' ';

                    newdesRow["synced"] = 'N';
                    newdesRow["notExisted"] = 'Y';
                    newdesRow["direction"] = 'L';

                    totalFileCount++;
                    newdesRow["No"] = totalFileCount;

                    syncFileTable.Rows.Add(newdesRow);
                }
            }
			
		}

        /// <summary>
        /// Lists a local tree with no comparison. It leaves notExisted and direction as DBNull, and
        /// folder rows keep the full path that Directory.GetDirectories gives.
        /// </summary>
        public static void ScanFilesIntoTableFromFtp(string from, short level, string userName, string ps)
        {

            DirectoryInfo dirInfo = new DirectoryInfo(from);
            FileInfo[] arrCpuFiles = dirInfo.GetFiles("*.*", SearchOption.TopDirectoryOnly);

            string pad = "";
            if (level > 0)
            {
                pad = new string(' ', level * 4);
            }

            foreach (FileInfo finfo in arrCpuFiles)
            {

                DataRow newcpuRow = syncFileTable.NewRow();

                // The counter is increased before the row is filled, so No follows the order in
                // which rows are added.
                totalFileCount++;
                newcpuRow["No"] = totalFileCount;

                newcpuRow["fileName"] = pad + finfo.Name;
                newcpuRow["pureFileName"] = finfo.Name;

                newcpuRow["isDir"] = 'N';
                newcpuRow["dirLevel"] = level;
                newcpuRow["found"] = false;
                newcpuRow["sizeResult"] = ' ';
                newcpuRow["size"] = "";
                newcpuRow["timeModified"] = "";
                newcpuRow["timeResult"] = ' ';

                newcpuRow["synced"] = 'N';

                syncFileTable.Rows.Add(newcpuRow);

            }

            string[] dirList = Directory.GetDirectories(from, "*", System.IO.SearchOption.TopDirectoryOnly);

            foreach (string foldername in dirList)
            {
                DataRow newcpuRow = syncFileTable.NewRow();

                totalFileCount++;
                newcpuRow["No"] = totalFileCount;

                newcpuRow["fileName"] = pad + "[Dir]" + foldername;
                newcpuRow["pureFileName"] = foldername;

                newcpuRow["isDir"] = 'Y';
                newcpuRow["dirLevel"] = level;
                newcpuRow["found"] = false;
                newcpuRow["sizeResult"] = ' ';
                newcpuRow["size"] = "";
                newcpuRow["timeModified"] = "";
                newcpuRow["timeResult"] = ' ';

                newcpuRow["synced"] = 'N';

                syncFileTable.Rows.Add(newcpuRow);

                // This recursion uses the local listing overload, which does fill notExisted and
                // direction for the deeper rows.
                ScanFilesIntoTable(foldername, (short)(level + 1));

            }

        }


		/// <summary>
		/// Compares one level of two local folders, adds rows for changed files, destination-only
		/// entries and subfolders, and recurses into folders found on both sides. File and folder
		/// names match without regard to case. Destination-only entries are listed only when
		/// deleteNotExistedInSource is 1, and they get direction 'R'.
		/// </summary>
		public static void ScanFilesIntoTable(string from, string to, short level, int indexExcluded,
            bool bothDirection)
		{

            int i = 0;

            string pad = "";
            if (level > 0)
            {
                pad = new string(' ', level * 4);
            }
            DirectoryInfo dirInfo = new DirectoryInfo(from);
            FileInfo[] arrCpuFiles = dirInfo.GetFiles("*.*", SearchOption.TopDirectoryOnly);

            DirectoryInfo dirdesInfo = new DirectoryInfo(to);
            FileInfo[] arrDesFiles = dirdesInfo.GetFiles("*.*", SearchOption.TopDirectoryOnly);

            // As in the FTP scan, a value still true means destination file i had no source match.
            bool[] desexisted = new bool[arrDesFiles.Length];
            for (i = 0; i < arrDesFiles.Length; i++)
            {
                desexisted[i] = true;
            }

            long fromTime;
            long toTime;


            string lowerCasedFileName;
            foreach (FileInfo finfo in arrCpuFiles)
            {
                if (syncBackgroundWorker.CancellationPending)
                {
                    break;
                }

                if (currentSyncTask.excludedFileExtensions.Length <= 0 || Array.IndexOf(currentSyncTask.excludedFileExtensions.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries), finfo.Extension.ToLower()) < 0)
                {

                    DataRow newcpuRow = syncFileTable.NewRow();

                    newcpuRow["fileName"] = pad + finfo.Name;
                    newcpuRow["pureFileName"] = finfo.Name;

                    newcpuRow["isDir"] = 'N';
                    newcpuRow["dirLevel"] = level;
                    newcpuRow["found"] = false;
                    newcpuRow["synced"] = 'N';

                    newcpuRow["notExisted"] = 'N';
                    newcpuRow["direction"] = 'L';

                    // Both sides are lowercased, so Report.TXT and report.txt count as the same
                    // file.
                    lowerCasedFileName = finfo.Name.ToLower();

                    for (i = 0; i < arrDesFiles.Length; i++)
                    {
                        if (lowerCasedFileName == arrDesFiles[i].Name.ToLower())
                        {
                            desexisted[i] = false;
                            newcpuRow["found"] = true;

                            // Dividing the ticks by TicksPerSecond turns them into whole seconds, so
                            // differences smaller than a second count as equal. For example
                            // 12:00:00.3 and 12:00:00.9 are equal.
                            fromTime = finfo.LastWriteTime.Ticks / TimeSpan.TicksPerSecond;
                            toTime = arrDesFiles[i].LastWriteTime.Ticks / TimeSpan.TicksPerSecond;
                            if (fromTime > toTime)
                            {
                                newcpuRow["timeResult"] = 'G';
                                newcpuRow["direction"] = 'L';
                                newcpuRow["timeModified"] = string.Format("{0:yyyy-MM-dd HH:mm:ss} > {1:yyyy-MM-dd HH:mm:ss}",
                                    finfo.LastWriteTime, arrDesFiles[i].LastWriteTime);
                            }
                            else if (fromTime < toTime)
                            {
                                newcpuRow["timeResult"] = 'L';
                                newcpuRow["direction"] = 'R';
                                newcpuRow["timeModified"] = string.Format("{0:yyyy-MM-dd HH:mm:ss} < {1:yyyy-MM-dd HH:mm:ss}",
                                    finfo.LastWriteTime, arrDesFiles[i].LastWriteTime);
                            }
                            else
                            {
                                newcpuRow["direction"] = 'S';
                                newcpuRow["timeResult"] = 'E';
                                newcpuRow["timeModified"] = string.Format("{0:yyyy-MM-dd HH:mm:ss} same",
                                    finfo.LastWriteTime);
                            }

                            // Size only fills sizeResult and size here and does not change
                            // direction.
                            if (finfo.Length > arrDesFiles[i].Length)
                            {
                                newcpuRow["sizeResult"] = 'G';
                                newcpuRow["size"] = string.Format("{0} > {1}", finfo.Length, arrDesFiles[i].Length);
                                break;
                            }
                            else if (finfo.Length < arrDesFiles[i].Length)
                            {
                                newcpuRow["sizeResult"] = 'L';
                                newcpuRow["size"] = string.Format("{0} < {1}", finfo.Length, arrDesFiles[i].Length);
                                break;
                            }
                            else
                            {
                                newcpuRow["sizeResult"] = 'E';
                                newcpuRow["size"] = string.Format("{0} same", finfo.Length);
                            }
                            break;
                        }
                    }
                    // Unmatched source files get 'G' for both results and show their full size and
                    // time.
                    if ((bool)newcpuRow["found"] == false)
                    {
                        newcpuRow["sizeResult"] = 'G';
                        newcpuRow["size"] = finfo.Length.ToString();
                        newcpuRow["timeModified"] = string.Format("{0:yyyy-MM-dd HH:mm:ss}", finfo.LastWriteTime);
                        newcpuRow["timeResult"] = 'G';
                    }

                    // Only the time decides whether a matched file is kept: the same whole second
                    // means no row, even when the lengths differ.
                    if ((bool)newcpuRow["found"] == false || (char)newcpuRow["timeResult"] != 'E')
                    {
                        totalFileCount++;
                        newcpuRow["No"] = totalFileCount;

                        syncFileTable.Rows.Add(newcpuRow);
                    }

                }
            }
            // Destination-only files are listed only when the task enables removal of entries
            // missing from the source.
            if (currentSyncTask.deleteNotExistedInSource == 1)
            {
                for (i = 0; i < arrDesFiles.Length; i++)
                {
                    if (desexisted[i] == true)
                    {
                        // FileInfo.Extension includes the dot, as in the source pass, so
                        // exclusions work the same way here.
                        if (currentSyncTask.excludedFileExtensions.Length <= 0 || Array.IndexOf(currentSyncTask.excludedFileExtensions.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries), arrDesFiles[i].Extension.ToLower()) < 0)
                        {
                            DataRow newdesRow = syncFileTable.NewRow();

                            newdesRow["fileName"] = pad + arrDesFiles[i].Name;
                            newdesRow["pureFileName"] = arrDesFiles[i].Name;

                            newdesRow["isDir"] = 'N';
                            newdesRow["dirLevel"] = level;
                            newdesRow["found"] = true;
                            newdesRow["synced"] = 'N';

                            newdesRow["sizeResult"] = ' ';
                            newdesRow["size"] = string.Format("des={0}", arrDesFiles[i].Length);
                            newdesRow["timeModified"] = string.Format("des={0:yyyy-MM-dd HH:mm:ss}",
                                arrDesFiles[i].LastWriteTime);
                            newdesRow["timeResult"] = ' ';

                            newdesRow["notExisted"] = 'Y';
                            newdesRow["direction"] = 'R';

                            totalFileCount++;
                            newdesRow["No"] = totalFileCount;

                            syncFileTable.Rows.Add(newdesRow);
                        }

                    }
                }
            }

            // Destination folders are listed once before the loop so each can be marked as
            // matched.
            string[] dirList = Directory.GetDirectories(from, "*", System.IO.SearchOption.TopDirectoryOnly);
            string[] tempList = Directory.GetDirectories(to, "*", System.IO.SearchOption.TopDirectoryOnly);
            var desexisted1 = new bool[tempList.Length];
            for (i = 0; i < tempList.Length; i++)
            {
                // Folder names are cut to their relative form; the matching below compares them
                // lowercased, and the recursion paths keep their case.
                tempList[i] = Path.GetFileName(tempList[i]);
                desexisted1[i] = true;
            }

            int n = 0;

            if (level == 0)
            {
                n = currentSyncTask.ExcludedFoldersNumber;
            }
            string lowerCasedFoldername;

            bool isexisted = false;
            foreach (string fullpath in dirList)
            {
                isexisted = false;
                if (syncBackgroundWorker.CancellationPending)
                {
                    break;
                }
                string foldername = Path.GetFileName(fullpath);
                lowerCasedFoldername=foldername.ToLower();
                if (level == 0 && n > 0)
                {
                    // Only top-level folders are excluded, by name with its case, here and for
                    // the destination names below.
                    if (currentSyncTask.ExcludedFolders.IndexOf(foldername) >= 0)
                    {
                        continue;
                    }
                }
                DataRow newcpuRow = syncFileTable.NewRow();

                newcpuRow["fileName"] = pad + "[Dir]" + foldername;
                newcpuRow["pureFileName"] = foldername;

                newcpuRow["isDir"] = 'Y';
                newcpuRow["dirLevel"] = level;
                newcpuRow["found"] = false;
                newcpuRow["sizeResult"] = ' ';
                newcpuRow["size"] = "";
                newcpuRow["timeModified"] = "";
                newcpuRow["timeResult"] = ' ';

                newcpuRow["synced"] = 'N';
                newcpuRow["notExisted"] = 'N';
                newcpuRow["direction"] = 'L';

                for (i = 0; i < tempList.Length; i++)
                {
                    // Folders match without regard to case, and the recursion then joins the
                    // destination name as listed with a backslash.
                    if (lowerCasedFoldername == tempList[i].ToLower())
                    {
                        newcpuRow["found"] = true;
                        desexisted1[i] = false;

                        totalFileCount++;
                        newcpuRow["No"] = totalFileCount;

                        syncFileTable.Rows.Add(newcpuRow);


                        //Existed almost the same folder, scan all its files and its sub-directors
                        int tableCount1 = syncFileTable.Rows.Count;

                        ScanFilesIntoTable(fullpath, to + "\\" + tempList[i],
                            (short)(level + 1), indexExcluded, bothDirection);

                        // As in the FTP scan, a matched folder whose recursion added nothing loses
                        // its row again.
                        if (syncFileTable.Rows.Count != tableCount1) //files are added to the table
                        {
                            break;
                        }
                        else
                        {
                            syncFileTable.Rows[tableCount1 - 1].Delete();
                            syncFileTable.AcceptChanges();

                            totalFileCount--;

                            //break out the loop
                            isexisted = true;
                            break;
                            
                        }
                    }
                }
                // A source folder with no destination match is listed with its whole tree as new.
                if (isexisted == false && (bool)newcpuRow["found"] == false)
                {
                    totalFileCount++;
                    newcpuRow["No"] = totalFileCount;

                    syncFileTable.Rows.Add(newcpuRow);

                    //do the check of its every files and its subdirectors

                    ScanFilesIntoTable(fullpath, (short)(level + 1));

                }
            }

            // Destination-only folders get a row and their full contents listed as to be removed,
            // only when deleteNotExistedInSource is 1. Excluded top-level names are skipped.
            if (currentSyncTask.deleteNotExistedInSource == 1)
            {
                for (i = 0; i < tempList.Length; i++)
                {
                    if (desexisted1[i] == true)
                    {
                        if (level == 0 && n > 0)
                        {
                            if (currentSyncTask.ExcludedFolders.IndexOf(tempList[i]) >= 0)
                            {
                                continue;
                            }
                        }
                        DataRow newdesRow = syncFileTable.NewRow();

                        newdesRow["fileName"] = pad + "[Dir]" + tempList[i];
                        newdesRow["pureFileName"] = tempList[i];

                        newdesRow["isDir"] = 'Y';
                        newdesRow["dirLevel"] = level;
                        newdesRow["found"] = true;
                        newdesRow["sizeResult"] = ' ';
                        newdesRow["size"] = "";
                        newdesRow["timeModified"] = "";
                        newdesRow["timeResult"] = ' ';
                        newdesRow["synced"] = 'N';
                        newdesRow["notExisted"] = 'Y';
                        newdesRow["direction"] = 'R';

                        totalFileCount++;
                        newdesRow["No"] = totalFileCount;

                        syncFileTable.Rows.Add(newdesRow);

                        // The subtree path joins the listed name with a backslash, and from there
                        // the listing recursion passes full paths.
                        ScanFilesFromDesFolderIntoTable(to + "\\" + tempList[i],
                            (short)(level + 1));
                    }
                }
            }
			
		}

        /// <summary>
        /// Lists a whole local tree as new, with no destination side. Every file gets 'G' results,
        /// its size and a time prefixed new=, and direction 'L'. No extension or folder exclusions
        /// apply and cancellation is not checked.
        /// </summary>
        public static void ScanFilesIntoTable(string from, short level)
        {

            DirectoryInfo dirInfo = new DirectoryInfo(from);
            FileInfo[] arrCpuFiles = dirInfo.GetFiles("*.*", SearchOption.TopDirectoryOnly);

            string pad = "";
            if (level > 0)
            {
                pad = new string(' ', level * 4);
            }

            foreach (FileInfo finfo in arrCpuFiles)
            {

                DataRow newcpuRow = syncFileTable.NewRow();

                totalFileCount++;
                newcpuRow["No"] = totalFileCount;

                newcpuRow["fileName"] = pad + finfo.Name;
                newcpuRow["pureFileName"] = finfo.Name;

                newcpuRow["isDir"] = 'N';
                newcpuRow["dirLevel"] = level;
                newcpuRow["found"] = false;
                newcpuRow["sizeResult"] = 'G';
                newcpuRow["size"] = finfo.Length.ToString();
                newcpuRow["timeModified"] = string.Format("new={0:yyyy-MM-dd HH:mm:ss}",
                    finfo.LastWriteTime);
                newcpuRow["timeResult"] = 'G';

                newcpuRow["synced"] = 'N';
                newcpuRow["notExisted"] = 'N';
                newcpuRow["direction"] = 'L';
                

                syncFileTable.Rows.Add(newcpuRow);

            }

            string[] dirList = Directory.GetDirectories(from, "*", System.IO.SearchOption.TopDirectoryOnly);

            for(int i=0; i<dirList.Length;i++)
            {
                // Folder paths are cut to names for display and joined back with a backslash for
                // the recursion.
                dirList[i] = Path.GetFileName(dirList[i]);
            }
            foreach (string foldername in dirList)
            {
                DataRow newcpuRow = syncFileTable.NewRow();

                totalFileCount++;
                newcpuRow["No"] = totalFileCount;

                newcpuRow["fileName"] = pad + "[Dir]" + foldername;
                newcpuRow["pureFileName"] = foldername;

                newcpuRow["isDir"] = 'Y';
                newcpuRow["dirLevel"] = level;
                newcpuRow["found"] = false;
                newcpuRow["sizeResult"] = ' ';
                newcpuRow["size"] = "";
                newcpuRow["timeModified"] = "";
                newcpuRow["timeResult"] = ' ';

                newcpuRow["synced"] = 'N';
                newcpuRow["notExisted"] = 'N';
                newcpuRow["direction"] = 'L';

                syncFileTable.Rows.Add(newcpuRow);

                ScanFilesIntoTable(from + "\\" + foldername, (short)(level + 1));

            }

        }

        /// <summary>
        /// Lists a whole destination-only tree. Files get 'L' results, their size and a time
        /// prefixed deleted=, and every row has notExisted 'Y' and direction 'R'.
        /// </summary>
        public static void ScanFilesFromDesFolderIntoTable(string to,
            short level)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(to);
            FileInfo[] arrCpuFiles = dirInfo.GetFiles("*.*", SearchOption.TopDirectoryOnly);

            string pad = "";
            if (level > 0)
            {
                pad = new string(' ', level * 4);
            }

            foreach (FileInfo finfo in arrCpuFiles)
            {

                DataRow newdesRow = syncFileTable.NewRow();

                totalFileCount++;
                newdesRow["No"] = totalFileCount;

                newdesRow["fileName"] = pad + finfo.Name;
                newdesRow["pureFileName"] = finfo.Name;

                newdesRow["isDir"] = 'N';
                newdesRow["dirLevel"] = level;
                newdesRow["found"] = true;
                newdesRow["sizeResult"] = 'L';
                newdesRow["size"] = finfo.Length.ToString();
                newdesRow["timeModified"] = string.Format("deleted={0:yyyy-MM-dd HH:mm:ss}",
                    finfo.LastWriteTime);
                newdesRow["timeResult"] = 'L';

                newdesRow["synced"] = 'N';
                newdesRow["notExisted"] = 'Y';
                newdesRow["direction"] = 'R';

                syncFileTable.Rows.Add(newdesRow);

            }

            string[] dirList = Directory.GetDirectories(to, "*", System.IO.SearchOption.TopDirectoryOnly);

            foreach (string foldername in dirList)
            {
                DataRow newdesRow = syncFileTable.NewRow();

                totalFileCount++;
                newdesRow["No"] = totalFileCount;

                newdesRow["fileName"] = pad + "[Dir]" + Path.GetFileName(foldername);
                newdesRow["pureFileName"] = Path.GetFileName(foldername);

                newdesRow["isDir"] = 'Y';
                newdesRow["dirLevel"] = level;
                newdesRow["found"] = true;
                newdesRow["sizeResult"] = ' ';
                newdesRow["size"] = "";
                newdesRow["timeModified"] = "";
                newdesRow["timeResult"] = ' ';

                newdesRow["synced"] = 'N';
                newdesRow["notExisted"] = 'Y';
                newdesRow["direction"] = 'R';

                syncFileTable.Rows.Add(newdesRow);

                // The recursion passes the full path from Directory.GetDirectories, while the row
                // shows only the last name.
                ScanFilesFromDesFolderIntoTable(foldername, (short)(level + 1));

            }
        }
		
		/// <summary>
		/// Downloads a fixed web page and returns its text unchanged, without trimming or checking
		/// it. Any exception, such as having no network, gives the text "error ip" instead.
		/// </summary>
		public static string getExternalIP()
		{
			string iplocal = "";
			try
			{
				System.Net.WebClient wc = new System.Net.WebClient();
				iplocal = wc.DownloadString("http://www.vendor-site.example/getextIP.aspx");
			}
			catch (Exception)
			{
				iplocal = "error ip";
			}

			return iplocal;

		}
		
		/// <summary>
		/// Sets or adds an appSettings key in the running executable's configuration file, then
		/// saves only the changed settings.
		/// </summary>
		public static void WriteConfig(string appKey, string keyValue)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            // The indexer returns null for a missing key, so a new key is added instead of
            // updated.
            if (config.AppSettings.Settings[appKey] != null)
            {
                config.AppSettings.Settings[appKey].Value = keyValue;
            }
            else
            {
                config.AppSettings.Settings.Add(appKey, keyValue);
            }

            config.Save(ConfigurationSaveMode.Modified);

        }
  
    }
}
