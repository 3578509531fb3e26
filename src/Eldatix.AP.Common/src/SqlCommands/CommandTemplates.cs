/*
 * Holds SQL Server command text as constants: two short name values, plus templates to close
 * connections, back up, restore, reconfigure and shrink a database, delete catalogs, read the
 * server name and rebuild indexes. Templates carry numbered placeholders that must be filled
 * before execution; if they are filled with string.Format, any literal brace added to the SQL has
 * to be doubled.
 */
namespace Eldatix.AP.Common.SqlCommands
{
    public static class CommandTemplates
    {
        /// <summary>
        /// ADVEON PROD
        /// </summary>
        public const string AdveonDBFileName = @"ADVEON";

        /// <summary>
        /// AP PROD
        /// </summary>
        public const string APDBFileName = @"AP";

        /// <summary>
        /// {0} - Full database name
        /// </summary>
        public const string CloseDatabaseConnectionsCommand =
            @"ALTER DATABASE [{0}] SET RESTRICTED_USER WITH ROLLBACK IMMEDIATE";

        /// <summary>
        /// {0} - Archive database full name
        /// {1} - Backup Sql Database file location.
        /// </summary>
        public const string BackupDatabaseCommandTemplate = @"BACKUP DATABASE [{0}] TO DISK=N'{1}' WITH INIT";

        /// <summary>
        /// Returns one row with a single ServerName column and takes no placeholders.
        /// </summary>
        public const string GetServerNameCommand = @"SELECT SERVERPROPERTY('SERVERNAME') AS [ServerName]";

        /// <summary>
        /// {0} - Database Name
        /// </summary>
        public const string DeleteCatalogsSP = "USE [{0}]; EXECUTE [dbo].[core_DeleteAllCatalogs]";

        /// <summary>
        /// {0} is the database name, inserted without brackets, and {1} is the logical data file
        /// name, with {1}_log taken as the log file. The script sets simple recovery and
        /// compatibility level 120, then checkpoints and shrinks both files to a 100 MB target. GO
        /// is a batch separator understood by client tools, not by the server, so the text must be
        /// split on it or run through such a tool.
        /// </summary>
        public const string ChangeAdveonDBSetup = @"
ALTER DATABASE {0} SET RECOVERY SIMPLE;
GO
ALTER DATABASE {0} SET COMPATIBILITY_LEVEL = 120;                               
GO     
                          
USE {0}                               
CHECKPOINT;
DBCC SHRINKFILE ({1},100);
DBCC SHRINKFILE ({1}_log,100);                              
GO
";

        /// <summary>
        /// {0} is the database name, {1} the backup path as seen by the server and {2} the logical
        /// data file name, with {2}_log taken as the log file. If the database exists, the script
        /// reads its file paths, kills queued async statistics jobs and sessions with active
        /// requests, sets it single-user, which drops idle connections, and drops it from master,
        /// because a connection cannot drop the database it is using. The restore reuses the old
        /// file paths, or, when none were found, the instance default paths as {0}.mdf and {0}.ldf.
        /// Finally, the login with a fixed SID is made a db_owner user.
        /// </summary>
        public const string RestoreDatabaseCommand = @"

DECLARE @dbId int
DECLARE @isStatAsyncOn bit
DECLARE @jobId int
DECLARE @dbExists int
DECLARE @sqlString nvarchar(500)
DECLARE @dbFileLocation nvarchar(1000)
DECLARE @dbLogFileLocation nvarchar(1000)
DECLARE @dbName nvarchar(100)
DECLARE @fileName nvarchar(100)


SET @dbName = '{0}'
SET @fileName = '{2}'

SELECT @dbExists = COUNT(*)
FROM sys.databases
WHERE name = @dbName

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
        ALTER DATABASE [{0}] SET  AUTO_UPDATE_STATISTICS_ASYNC OFF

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


        ALTER DATABASE [{0}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE
        DROP DATABASE [{0}]
    END
END

BEGIN

    USE [master]
    IF @dbFileLocation IS NOT NULL
        RESTORE DATABASE [{0}] FROM DISK = N'{1}' WITH MOVE '{2}' TO @dbFileLocation, MOVE '{2}_log' TO @dbLogFileLocation, REPLACE, RECOVERY                
    ELSE
        BEGIN
            SET @dbFileLocation = CONVERT(nvarchar(max), serverproperty('InstanceDefaultDataPath')) + '{0}.mdf'
            SET @dbLogFileLocation = CONVERT(nvarchar(max), serverproperty('InstanceDefaultLogPath')) + '{0}.ldf'
            RESTORE DATABASE [{0}] FROM DISK = N'{1}' WITH MOVE '{2}' TO @dbFileLocation, MOVE '{2}_log' TO @dbLogFileLocation, REPLACE, RECOVERY
        END
        
END

-- Grant permissions to Local System account
BEGIN
    USE [{0}]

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

        /// <summary>
        /// {0} is the database, {1} the minimum page count (a SMALLINT) and {2} the minimum
        /// fragmentation percent. Non-heap indexes whose fragmentation and page count are both
        /// strictly above these minimums are rebuilt one by one: a partitioned index only for the
        /// listed partition, any other index whole with fill factor 90. With {1}=1000 and {2}=30,
        /// an index at 45% over 5000 pages is rebuilt and one at 30% is not. Errors raised inside
        /// the TRY block are printed rather than returned.
        /// </summary>
        public const string ConditionalIndexRebuilding = @"   
IF OBJECT_ID('tempdb..#work_to_do') IS NOT NULL 
        DROP TABLE tempdb..#work_to_do 

BEGIN TRY
USE {0}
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
    SET @page_count_minimum = {1}

    DECLARE @fragmentation_minimum FLOAT
    SET @fragmentation_minimum = {2}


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
                + @schemaname + N'.' + @objectname + N' REBUILD';

            IF @partitioncount > 1
                SET @command = @command + N' PARTITION='
                    + CAST(@partitionnum AS NVARCHAR(10));
            ELSE
                SET @command = @command + N' WITH (FILLFACTOR = 90) ';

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

        /// <summary>
        /// {0} is the database. sp_MSforeachtable replaces ? with each table name, so every index
        /// of every table is rebuilt with fill factor 90, whatever its fragmentation.
        /// </summary>
        public const string AllIndexRebuilding = @"
 USE {0}
 EXEC sp_MSforeachtable @command1='ALTER INDEX ALL ON ? REBUILD WITH (FILLFACTOR = 90) ' 
";
    }
}
