/*
 * Groups a project's file name, name and comment with a list of BackupSqlDbTask entries; the list
 * stays null until it is assigned.
 */
using System.Collections.Generic;



using System.Runtime.Serialization.Json;

namespace EasyFileSync
{
    public class BackupSettingsSqlDb
    {
        public string ProjectFileName { get; set; }
        public string ProjectName { get; set; }

        public List<BackupSqlDbTask> backupSqlDbTasks { get; set; }
        
        public string ProjectComment{get;set;}
    }
}
