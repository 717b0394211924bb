/*
 * Describes one database backup task as settable properties with no logic of its own. Because the
 * class is marked [DataContract], data-contract serializers handle only the four [DataMember]
 * properties, and every other property comes back null or zero after a round trip.
 */
using System.Runtime.Serialization;

namespace EasyFileSync
{
    [DataContract()]
    public class BackupSqlDbTask
    {
        [DataMember()]
        public int TaskNo { get; set; }
        [DataMember()]
        public string TaskName { get; set; }
        [DataMember()]
        public string BackupFolder { get; set; }
        [DataMember()]
        public string SyncFolder { get; set; }
        

        /// <summary>
        /// No property from here down carries [DataMember], so none of them is written by a
        /// data-contract serializer.
        /// </summary>
        public string DbServerName { get; set; }
        public string DbUserName { get; set; }
        public string DbPin { get; set; }
        public int AuthenticationMode { get; set; }

        public string SyncRemoteUserName { get; set; }
        public string SyncRemotePin { get; set; }

        public string DbNames { get; set; }

        public int Compression { get; set; }

        public int Hours { get; set; }
        public string DisabledAutoSync { get; set; }
        public int Backedup { get; set; }
        public int Synced { get; set; }

        public int TotalHourly { get; set; }
        public int TotalDaily { get; set; }
        public int TotalMonthly { get; set; }
        public int TotalYearly { get; set; }
   }
}
