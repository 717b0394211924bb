/*
 * Describes one sync task as settable properties with no behaviour of its own. Because the class
 * is marked [DataContract], data-contract serializers keep only TaskNo, TaskName, FromFolder and
 * ToFolder. All other settings, including folder exclusions, login fields, direction and schedule
 * values, are dropped and read back as null or zero.
 */
using System.Runtime.Serialization;


namespace EasyFileSync
{
    [DataContract()]
    public class SyncTask
    {
        [DataMember()]
        public int TaskNo { get; set; }
        [DataMember()]
        public string TaskName { get; set; }
        [DataMember()]
        public string FromFolder { get; set; }
        [DataMember()]
        public string ToFolder { get; set; }

        /// <summary>
        /// Neither this property nor any later one has [DataMember], so each is left out of
        /// data-contract serialization.
        /// </summary>
        public int SinceLastDay { get; set; }

        public int ExcludedFoldersNumber { get; set; }
        public string ExcludedFolders { get; set; }

        public string ToFtpUserName { get; set; }
        public string ToFtpPs { get; set; }

        public string FromUserName { get; set; }
        public string FromPs { get; set; }

        public int SyncSubFolder { get; set; }
        public int BackupBeforeSync { get; set; }
        public int DeleteAfterSync { get; set; }

        public int Direction { get; set; }

        public int deleteNotExistedInSource { get; set; }

        public int overrideIsNewerThanSource { get; set; }

        public string excludedFileExtensions { get; set; }

        public string disabled { get; set; }

        public int intervalType { get; set; }
        public int hours { get; set; }
        public string disabledAutoSync { get; set; }

        public int synced { get; set; }
    }
}
