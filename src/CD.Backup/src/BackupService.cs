/*
 * Creates and restores zip backups of the installed SQL Server databases together with files
 * written by server-module scripts. A backup runs BACKUP DATABASE for each resource into the
 * DbBackup data folder and copies each .bak into a BackupFile's working directory. Backup-type
 * module scripts then add their own data there before it is zipped. A restore extracts a zip into
 * that same DbBackup folder and runs PreRestore scripts. It then restores each resource whose
 * <Alias>.bak is present through a fixed sequence of T-SQL scripts, runs PostRestore and
 * Deployment scripts, and deletes the folder.
 */
using System;
using System.Collections.Generic;
using Eldatix.CD.Manager.Common.Repositories;
using Eldatix.CD.Deployment.Contract.Module;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using Eldatix.CD.Backup.Logging;
using System.Linq;
using System.Text.RegularExpressions;
using Eldatix.CD.Manager.ModuleScripts;
using Eldatix.CD.Manager.Common.ScriptExecutor;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;
using Eldatix.CD.Manager.Pkg.Repository.Extensions;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Pkg.Repository;

namespace Eldatix.CD.Backup
{
    public class BackupService
    {
        /// <summary>
        /// backupModuleData lets a caller back up only the databases; DoPartialBackup has no such
        /// switch and always runs module scripts.
        /// </summary>
        public void DoFullBackup(string backupRootPath, IEnumerable<Resource> resources = null, bool backupModuleData = true)
        {
            BackupEventSource.Log.Info("Creating full backup to " + backupRootPath);

            if (resources == null)
            {
                resources = GetInstalledResources();
            }

            using (var backup = new BackupFile(backupRootPath, "Full"))
            {
                foreach (var resource in resources)
                {
                    Backup(resource, backup);
                }

                if (backupModuleData)
                {
                    RunModulesBackup(backup, "Full");
                }

                backup.PackBackup();
            }
        }

        public void DoRestore(string backupPath, IEnumerable<Resource> resources = null, bool runModuleScripts = true)
        {
            BackupEventSource.Log.Info("Restoring backup from " + backupPath);
            
            if (resources == null)
            {
                resources = GetInstalledResources();
            }

            // Extraction targets the folder that Backup also uses for staging .bak files.
            // ZipFile.ExtractToDirectory throws if a file it would write already exists there. The
            // finally block removes the folder whether or not the restore succeeds.
            var tempDir = GetDbBackupDirectory();
            try
            {
                Directory.CreateDirectory(tempDir);
                ZipFile.ExtractToDirectory(backupPath, tempDir);

                if (runModuleScripts)
                {
                    RunModulesRestore(tempDir, ScriptType.PreRestore, false);
                }

                foreach (var resource in resources)
                {
                    Restore(resource, tempDir);
                }

                if (runModuleScripts)
                {
                    RunModulesRestore(tempDir, ScriptType.PostRestore, false);
                    // Only the Deployment run receives the -isRestore argument.
                    RunModulesRestore(tempDir, ScriptType.Deployment, true);
                }
            }
            finally
            {
                DirectoryHelper.DeleteDirectory(tempDir);
            }
        }

        public void DoPartialBackup(string backupRootPath, IEnumerable<Resource> resources = null)
        {
            BackupEventSource.Log.Info("Creating partial backup to " + backupRootPath);
            
            if (resources == null)
            {
                resources = GetInstalledResources();
            }

            using (var backup = new BackupFile(backupRootPath, "Partial"))
            {
                foreach (var resource in resources)
                {
                    Backup(resource, backup);
                }

                RunModulesBackup(backup, "Partial");

                backup.PackBackup();
            }
        }

        /// <summary>
        /// True when the Backup data folder exists and holds at least one file at any depth; empty
        /// subfolders alone give false.
        /// </summary>
        public bool IsBackupResotreAvailable()
        {
            string backupDir = PlatformFoldersHelper.GetDataFolder(PlatformFolders.Backup);
            return Directory.Exists(backupDir) && Directory.GetFiles(backupDir, "*.*", SearchOption.AllDirectories).Any();
        }

        /// <summary>
        /// Checks every backup.info in the zip, under any folder and with either separator. The
        /// regex keeps the text between Version: and Backup type:, so Version: 1.0 Backup type:
        /// Full yields 1.0 and passes. Content that does not match the pattern is left whole and
        /// fails. An archive with no backup.info is reported as supported.
        /// </summary>
        public bool IsBackupVersionSupported(string backupPath)
        {
            using (var archive = ZipFile.OpenRead(backupPath))
            {
                foreach (var entry in archive.Entries.Where(x => x.FullName.EndsWith(@"_MetaInfo\backup.info") || x.FullName.EndsWith(@"_MetaInfo/backup.info")))
                {
                    using (var reader = new StreamReader(entry.Open()))
                    {
                        string versionText = Regex.Replace(reader.ReadToEnd(), @"Version: (.*) Backup type: .*", "$1").Trim();
                        if (versionText != "1.0")
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
        }

        private IEnumerable<Resource> GetInstalledResources()
        {
            return new InstalledResourcesRepository().GetAll();
        }

        /// <summary>
        /// Builds an executor for the given script type and arguments over the ServerModule
        /// packages found in the local ModuleScripts data folder.
        /// </summary>
        private static ModuleScriptsExecutor CreateScriptExecutor(ScriptType scriptType, IArgument[] additionalArguments)
        {
            var modules = PackageRepository.FromLocalPath(PlatformFoldersHelper.GetDataFolder(PlatformFolders.ModuleScripts))
                .GetPackages()
                .Where(x => x.PackageType == PackageType.ServerModule)
                .Select(x => x.ToModuleEntry());

            return new ModuleScriptsExecutor(false, scriptType, additionalArguments, modules.ToArray());
        }

        private void RunModulesBackup(BackupFile backupFile, string backupType)
        {
            // backupFilePath points module scripts at the working directory, so whatever they
            // write there is included when the backup is packed.
            var args = new[]
            {
                ModuleScriptExecutor.CreateArgument("backupType", backupType.ToString()),
                ModuleScriptExecutor.CreateArgument("backupFilePath", backupFile.GetBackupDirectory())
            };

            CreateScriptExecutor(ScriptType.Backup, args).Execute();
        }

        private void RunModulesRestore(string backupDirectory, ScriptType scriptType, bool addIsRestoreArgument)
        {
            var arguments = new List<IArgument>();

            // During restore, backupFilePath is the extracted archive folder, where files placed
            // in the backup are available again.
            arguments.Add(ModuleScriptExecutor.CreateArgument("backupFilePath", backupDirectory));
            if(addIsRestoreArgument)
                arguments.Add(ModuleScriptExecutor.CreateArgument("-isRestore", true));

            CreateScriptExecutor(scriptType, arguments.ToArray()).Execute();
        }

        /// <summary>
        /// The file is named after Alias but the database is chosen by Name. The TO DISK path is
        /// resolved by the SQL Server instance, while the copy runs in this process, so both must
        /// see the same DbBackup path. WITH FORMAT overwrites any existing media at that path.
        /// </summary>
        private void Backup(Resource resource, BackupFile backup)
        {
            using (var conn = new SqlConnection(resource.ConnectionString))
            {
                conn.Open();
                var backupFileName = GetDbBackupFullName(resource);
                var backupFilePath = Path.GetDirectoryName(backupFileName);
                Directory.CreateDirectory(backupFilePath);

                using (var cmd = new SqlCommand(@"
                    IF EXISTS (SELECT 1 FROM MASTER.SYS.databases WHERE name = @databaseName)
                    BEGIN 
                        BACKUP DATABASE @databaseName TO DISK = @backupFileName WITH FORMAT
                    END", conn))
                {
                    cmd.Parameters.AddWithValue("@databaseName", resource.Name);
                    cmd.Parameters.AddWithValue("@backupFileName", backupFileName);
                    // 20 * 60 = 1200 seconds, twenty minutes; every command in this class uses the
                    // same limit.
                    cmd.CommandTimeout = 20 * 60;
                    cmd.ExecuteNonQuery();
                    backup.AddFileToBackup(backupFileName);
                }

                // The staging path is the DbBackup folder itself, so it is removed after each
                // resource's .bak has been copied and recreated above for the next one.
                DirectoryHelper.DeleteDirectory(backupFilePath);
            }
        }

        private void Restore(Resource resource, string extractedBackupDirectory)
        {
            // A resource with no <Alias>.bak in the archive is skipped without error, so databases
            // missing from the archive are left untouched.
            var backupFilePath = Path.Combine(extractedBackupDirectory, $"{resource.Alias}.bak");
            if (!File.Exists(backupFilePath))
            {
                return;
            }

            // Initial Catalog is removed so this connection does not open in the database that the
            // script is about to drop and replace.
            using (var cn = new SqlConnection(GetConnectionStringWithoutInitialCatalog(resource.ConnectionString)))
            {
                cn.Open();

                var fileListRows = new List<string>();
                var fileListParameters = new List<SqlParameter>();
                // RESTORE FILELISTONLY returns one row per file in the backup. Each row becomes an
                // INSERT into the script's @Table with numbered parameters. A data file and a log
                // file give @logicalName0/@type0 and @logicalName1/@type1, so the logical names
                // reach the script as parameter values.
                using (var fileListCmd = new SqlCommand("RESTORE FILELISTONLY FROM DISK = @path", cn))
                {
                    fileListCmd.Parameters.AddWithValue("@path", backupFilePath);
                    fileListCmd.CommandTimeout = 20 * 60;
                    using (var reader = fileListCmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var row = fileListRows.Count;
                            fileListRows.Add($"INSERT INTO @Table (LogicalName, [Type]) VALUES (@logicalName{row}, @type{row})");
                            fileListParameters.Add(new SqlParameter($"@logicalName{row}", Convert.ToString(reader["LogicalName"])));
                            fileListParameters.Add(new SqlParameter($"@type{row}", Convert.ToString(reader["Type"])));
                        }
                    }
                }

                // If the database exists, the script records the physical paths of files with
                // logical names <Name> and <Name>_log. It then turns off asynchronous statistics
                // updates and kills their jobs, kills sessions with active requests on the
                // database, tries single-user mode and drops it. It restores with MOVE to the
                // recorded paths, or to <Name>.mdf and <Name>.ldf in the instance default paths
                // when none was found. Finally it renames the logical files to <Name> and
                // <Name>_log, the names the lookup expects on the next restore.
                string restoreDbScript = $@"

DECLARE @dbId int
DECLARE @isStatAsyncOn bit
DECLARE @jobId int
DECLARE @dbExists int
DECLARE @sqlString nvarchar(500)
DECLARE @dbFileLocation nvarchar(1000)
DECLARE @dbLogFileLocation nvarchar(1000)
DECLARE @dbName nvarchar(100)
DECLARE @fileName nvarchar(100)


SET @dbName = '{resource.Name}'
SET @fileName = '{resource.Name}'

SELECT @dbExists = COUNT(*)
FROM sys.databases
WHERE name = @dbName

DECLARE @Table TABLE (LogicalName varchar(128),[PhysicalName] varchar(128), [Type] varchar, [FileGroupName] varchar(128), [Size] varchar(128), 
            [MaxSize] varchar(128), [FileId]varchar(128), [CreateLSN]varchar(128), [DropLSN]varchar(128), [UniqueId]varchar(128), [ReadOnlyLSN]varchar(128), [ReadWriteLSN]varchar(128), 
            [BackupSizeInBytes]varchar(128), [SourceBlockSize]varchar(128), [FileGroupId]varchar(128), [LogGroupGUID]varchar(128), [DifferentialBaseLSN]varchar(128), [DifferentialBaseGUID]varchar(128), [IsReadOnly]varchar(128), [IsPresent]varchar(128), [TDEThumbprint]varchar(128)
)

DECLARE @Path varchar(1000)='{backupFilePath}'
DECLARE @LogicalNameData varchar(128),@LogicalNameLog varchar(128)

{string.Join(Environment.NewLine, fileListRows)}

SET @LogicalNameData=(SELECT LogicalName FROM @Table WHERE Type='D')
SET @LogicalNameLog=(SELECT LogicalName FROM @Table WHERE Type='L')

--Delete database if exists
IF @dbExists = 1
BEGIN
    SELECT @dbId = database_id,
           @isStatAsyncOn = is_auto_update_stats_async_on
    FROM sys.databases
    WHERE name = @dbName

    SELECT @dbFileLocation = physical_name 
    FROM sys.master_files 
    WHERE name = @fileName

    SELECT @dbLogFileLocation = physical_name
    FROM sys.master_files 
    WHERE name = @fileName + '_log'

    IF @isStatAsyncOn = 1
    BEGIN
        ALTER DATABASE [{resource.Name}] SET  AUTO_UPDATE_STATISTICS_ASYNC OFF

        -- kill running jobs
        DECLARE jobsCursor CURSOR FOR
        SELECT job_id
        FROM sys.dm_exec_background_job_queue
        WHERE database_id = @dbId

        OPEN jobsCursor

        FETCH NEXT FROM jobsCursor INTO @jobId
        WHILE @@FETCH_STATUS = 0
        BEGIN
            set @sqlString = 'KILL STATS JOB ' + STR(@jobId)
            EXECUTE sp_executesql @sqlString
            FETCH NEXT FROM jobsCursor INTO @jobId
        END

        CLOSE jobsCursor
        DEALLOCATE jobsCursor
    END	

    BEGIN
        -- Kill all sessions using a database
        USE [master]

        DECLARE @sqlCmd VARCHAR(MAX) 
        SET @sqlCmd = ''
 
        SELECT   @sqlCmd = @sqlCmd + 'KILL ' + CAST(es.session_id AS VARCHAR) +
                 CHAR(13)
        FROM     sys.dm_exec_sessions es
        INNER JOIN sys.dm_exec_requests er ON es.session_id = er.session_id
        WHERE    DB_NAME(er.database_id) = @dbName
        EXEC (@sqlCmd)


        BEGIN TRY
			ALTER DATABASE [{resource.Name}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE
		END TRY
		BEGIN CATCH	
		END CATCH
        
        DROP DATABASE [{resource.Name}]
    END
END

BEGIN

    USE [master]
    IF @dbFileLocation IS NOT NULL
        RESTORE DATABASE [{resource.Name}] FROM DISK = N'{backupFilePath}' WITH MOVE @LogicalNameData TO @dbFileLocation, MOVE @LogicalNameLog TO @dbLogFileLocation, REPLACE, RECOVERY                
    ELSE
        BEGIN
            SET @dbFileLocation = CONVERT(nvarchar(max), serverproperty('InstanceDefaultDataPath')) + '{resource.Name}.mdf'
            SET @dbLogFileLocation = CONVERT(nvarchar(max), serverproperty('InstanceDefaultLogPath')) + '{resource.Name}.ldf'
            RESTORE DATABASE [{resource.Name}] FROM DISK = N'{backupFilePath}' WITH MOVE @LogicalNameData TO @dbFileLocation, MOVE @LogicalNameLog TO @dbLogFileLocation, REPLACE, RECOVERY
        END

    IF @LogicalNameData <> '{resource.Name}'
        EXEC('ALTER DATABASE [{resource.Name}]  MODIFY FILE  ( NAME = ' + @LogicalNameData + ', NEWNAME = {resource.Name})')

    IF @LogicalNameLog <> '{resource.Name}_log'    
        EXEC('ALTER DATABASE [{resource.Name}]  MODIFY FILE  ( NAME = ' + @LogicalNameLog + ', NEWNAME = {resource.Name}_log)')
END";

                // Makes the server principal with the fixed SID matched below a user of the
                // restored database and a member of db_owner. When a login or database user
                // already carries that SID, its existing name is reused. ALTER ROLE is used when
                // the product version string compares at or above the given value, and
                // sp_addrolemember otherwise.
                string grantPermissionScript = $@"
-- Grant permissions to Local System account
BEGIN
    USE [{resource.Name}]

    DECLARE @account nvarchar(128)  = 'NT AUTHORITY\SYSTEM'
    DECLARE @addMember nvarchar(max)
    DECLARE @createUser nvarchar(max)
    DECLARE @sqlVersion sql_variant = (SELECT SERVERPROPERTY('productversion'))

    IF EXISTS (SELECT * from master.sys.server_principals where sid =  0x010100000000000512000000)
        BEGIN
	        SET @account = (select name from master.sys.server_principals where sid = 0x010100000000000512000000)
        END

    IF NOT EXISTS (SELECT * FROM sys.database_principals where sid =  0x010100000000000512000000)
        BEGIN
	        SET @createUser = 'CREATE USER [' + @account + '] FOR LOGIN [' + @account + ']'
	        EXEC (@createUser)
        END
	ELSE
		BEGIN
			SET @account = (SELECT name FROM sys.database_principals where sid =  0x010100000000000512000000)
		END

    IF CONVERT(varchar(max),@sqlVersion) >= '11.0.2100.60'
        BEGIN
	        SET @addMember = 'ALTER ROLE db_owner ADD MEMBER [' + @account + ']'
	        EXEC (@addMember)
        END
    ELSE
        BEGIN
	        EXEC sp_addrolemember N'db_owner', @account
        END
END
";

                // Sets simple recovery and compatibility level 120, then shrinks both files toward
                // a 100 MB target. The logical names <Name> and <Name>_log exist because the
                // restore script renamed them.
                string postScript = $@"
BEGIN
    ALTER DATABASE {resource.Name} SET RECOVERY SIMPLE;

    ALTER DATABASE {resource.Name} SET COMPATIBILITY_LEVEL = 120;                               

                          
    USE {resource.Name}                               
    CHECKPOINT;
    DBCC SHRINKFILE ({resource.Name},100);
    DBCC SHRINKFILE ({resource.Name}_log,100);                              
END
";
                // Rebuilds with FILLFACTOR 90 each non-heap index (index_id above 0) whose
                // LIMITED-mode fragmentation exceeds 25 percent and whose page count exceeds 3.
                // The interpolated {3} and {25} become those literal numbers. A PARTITION clause
                // is added only when the index has more than one partition. #work_to_do is dropped
                // first because a temp table lives for the connection's session. Errors are
                // printed in the CATCH rather than raised, so a failed rebuild does not fail the
                // restore.
                string indexesOptimizationScript = $@"   
IF OBJECT_ID('tempdb..#work_to_do') IS NOT NULL 
        DROP TABLE tempdb..#work_to_do 

BEGIN TRY
USE {resource.Name}
SET NOCOUNT ON;

    DECLARE @objectid INT;
    DECLARE @indexid INT;
    DECLARE @partitioncount BIGINT;
    DECLARE @schemaname NVARCHAR(130);
    DECLARE @objectname NVARCHAR(130);
    DECLARE @indexname NVARCHAR(130);
    DECLARE @partitionnum BIGINT;
    DECLARE @partitions BIGINT;
    DECLARE @frag FLOAT;
    DECLARE @pagecount INT;
    DECLARE @command NVARCHAR(4000);

    DECLARE @page_count_minimum SMALLINT
    SET @page_count_minimum = {3}

    DECLARE @fragmentation_minimum FLOAT
    SET @fragmentation_minimum = {25}


    SELECT  object_id AS objectid ,
            index_id AS indexid ,
            partition_number AS partitionnum ,
            avg_fragmentation_in_percent AS frag ,
            page_count AS page_count
    INTO    #work_to_do
    FROM    sys.dm_db_index_physical_stats(DB_ID(), NULL, NULL, NULL,
                                           'LIMITED')
    WHERE   avg_fragmentation_in_percent > @fragmentation_minimum
            AND index_id > 0
            AND page_count > @page_count_minimum;

IF CURSOR_STATUS('global', 'partitions') >= -1
BEGIN
 PRINT 'partitions CURSOR DELETED' ;
    CLOSE partitions
    DEALLOCATE partitions
END
    DECLARE partitions CURSOR LOCAL
    FOR
        SELECT  *
        FROM    #work_to_do;
    OPEN partitions;

    WHILE ( 1 = 1 )
        BEGIN;
            FETCH NEXT
FROM partitions
INTO @objectid, @indexid, @partitionnum, @frag, @pagecount;

            IF @@FETCH_STATUS < 0
                BREAK;

            SELECT  @objectname = QUOTENAME(o.name) ,
                    @schemaname = QUOTENAME(s.name)
            FROM    sys.objects AS o
                    JOIN sys.schemas AS s ON s.schema_id = o.schema_id
            WHERE   o.object_id = @objectid;

            SELECT  @indexname = QUOTENAME(name)
            FROM    sys.indexes
            WHERE   object_id = @objectid
                    AND index_id = @indexid;

            SELECT  @partitioncount = COUNT(*)
            FROM    sys.partitions
            WHERE   object_id = @objectid
                    AND index_id = @indexid;

            SET @command = N'ALTER INDEX ' + @indexname + N' ON '
                + @schemaname + N'.' + @objectname + N' REBUILD WITH (FILLFACTOR = 90) ';

            IF @partitioncount > 1
                SET @command = @command + N' PARTITION='
                    + CAST(@partitionnum AS NVARCHAR(10));

            EXEC (@command);            
        END;

    CLOSE partitions;
    DEALLOCATE partitions;

    DROP TABLE #work_to_do;

END TRY
BEGIN CATCH    
	PRINT 'ERROR ENCOUNTERED:' + ERROR_MESSAGE()
END CATCH
";
                // Permissions and the post script need the restored database, the post script
                // shrinks the renamed logical files, and index rebuilding runs last. All four
                // scripts share one connection, so a USE in one sets the database context for the
                // next.
                ExecuteSql(restoreDbScript, cn, fileListParameters.ToArray());
                ExecuteSql(grantPermissionScript, cn);
                ExecuteSql(postScript, cn);
                ExecuteSql(indexesOptimizationScript, cn);
            }
        }
                
        /// <summary>
        /// Keeps the server and credentials but no default database, so the connection opens in the
        /// login's default database.
        /// </summary>
        private static string GetConnectionStringWithoutInitialCatalog(string connectionString)
        {
            var builder = new SqlConnectionStringBuilder(connectionString);
            builder.Remove("Initial Catalog");
            return builder.ToString();
        }

        /// <summary>
        /// Only the restore script passes parameters, which its generated INSERT lines refer to;
        /// the other scripts pass none.
        /// </summary>
        private void ExecuteSql(string sqlCommand, SqlConnection connection, params SqlParameter[] parameters)
        {
            using (var command = new SqlCommand(sqlCommand, connection))
            {
                command.Parameters.AddRange(parameters);
                command.CommandTimeout = 20 * 60;
                command.ExecuteNonQuery();
            }
        }

        private string GetDbBackupDirectory()
        {
            return PlatformFoldersHelper.GetDataFolder(PlatformFolders.DbBackup);
        }

        /// <summary>
        /// An alias Tools gives &lt;DbBackup&gt;\Tools.bak. Restore looks for the same name,
        /// because it extracts archives into that same folder.
        /// </summary>
        private string GetDbBackupFullName(Resource resource)
        {
            return Path.Combine(GetDbBackupDirectory(), resource.Alias + ".bak");
        }
    }
}
