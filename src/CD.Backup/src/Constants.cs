/*
 * Holds T-SQL batch templates whose numbered {n} placeholders are filled with raw text before the
 * batch is run against SQL Server. RestoreDatabaseCommand rebuilds a database from a backup file,
 * GrantPermissionsCommand makes a system account db_owner, UpdateDBSettings changes recovery and
 * compatibility settings and shrinks the files, and IndexRebuilding rebuilds fragmented indexes.
 * The restore renames the logical files to {0} and {0}_log. UpdateDBSettings' {1} and {1}_log, and
 * the restore's own lookup of @fileName + '_log', expect names in that pattern.
 */
namespace Eldatix.CD.Backup
{
public class Constants{
    /// <summary>
    /// {0} is the database and {1} its data file's logical name, and the log file must be named
    /// {1}_log. After switching to SIMPLE recovery and level 120, CHECKPOINT lets the inactive log
    /// be released so both SHRINKFILE calls can shrink toward a 100 MB target.
    /// </summary>
    public const string UpdateDBSettings = @"
BEGIN
    ALTER DATABASE {0} SET RECOVERY SIMPLE;

    ALTER DATABASE {0} SET COMPATIBILITY_LEVEL = 120;                               

                          
    USE {0}                               
    CHECKPOINT;
    DBCC SHRINKFILE ({1},100);
    DBCC SHRINKFILE ({1}_log,100);                              
END
";

       public const string RestoreDatabaseCommand =     @"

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

DECLARE @Table TABLE (LogicalName varchar(128),[PhysicalName] varchar(128), [Type] varchar, [FileGroupName] varchar(128), [Size] varchar(128), 
            [MaxSize] varchar(128), [FileId]varchar(128), [CreateLSN]varchar(128), [DropLSN]varchar(128), [UniqueId]varchar(128), [ReadOnlyLSN]varchar(128), [ReadWriteLSN]varchar(128), 
            [BackupSizeInBytes]varchar(128), [SourceBlockSize]varchar(128), [FileGroupId]varchar(128), [LogGroupGUID]varchar(128), [DifferentialBaseLSN]varchar(128), [DifferentialBaseGUID]varchar(128), [IsReadOnly]varchar(128), [IsPresent]varchar(128), [TDEThumbprint]varchar(128)
)

DECLARE @Path varchar(1000)='{1}'
DECLARE @LogicalNameData varchar(128),@LogicalNameLog varchar(128)

INSERT INTO @table EXEC('RESTORE FILELISTONLY FROM DISK=''' +@Path+ '''')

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


        BEGIN TRY
			ALTER DATABASE [{0}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE
		END TRY
		BEGIN CATCH	
		END CATCH
        
        DROP DATABASE [{0}]
    END
END

BEGIN

    USE [master]
    IF @dbFileLocation IS NOT NULL
        RESTORE DATABASE [{0}] FROM DISK = N'{1}' WITH MOVE @LogicalNameData TO @dbFileLocation, MOVE @LogicalNameLog TO @dbLogFileLocation, REPLACE, RECOVERY                
    ELSE
        BEGIN
            SET @dbFileLocation = CONVERT(nvarchar(max), serverproperty('InstanceDefaultDataPath')) + '{0}.mdf'
            SET @dbLogFileLocation = CONVERT(nvarchar(max), serverproperty('InstanceDefaultLogPath')) + '{0}.ldf'
            RESTORE DATABASE [{0}] FROM DISK = N'{1}' WITH MOVE @LogicalNameData TO @dbFileLocation, MOVE @LogicalNameLog TO @dbLogFileLocation, REPLACE, RECOVERY
        END

    IF @LogicalNameData <> '{0}'
        EXEC('ALTER DATABASE [{0}]  MODIFY FILE  ( NAME = ' + @LogicalNameData + ', NEWNAME = {0})')

    IF @LogicalNameLog <> '{0}_log'    
        EXEC('ALTER DATABASE [{0}]  MODIFY FILE  ( NAME = ' + @LogicalNameLog + ', NEWNAME = {0}_log)')
END";

    /// <summary>
    /// {0} is the database. The name 'NT AUTHORITY\SYSTEM' is replaced by the server login's actual
    /// name for the SID literal, or by the existing database user's name when that SID is already
    /// mapped, and otherwise a user is created. The db_owner membership uses ALTER ROLE or
    /// sp_addrolemember, chosen by a text comparison of the product version string.
    /// </summary>
    public const string GrantPermissionsCommand = @"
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
    /// {0} is the database, {1} the minimum page count (must fit SMALLINT) and {2} the minimum
    /// fragmentation percent. Both limits are strict, so with 1000 and 30, an index of exactly 1000
    /// pages or 30.0% is skipped, and index_id &gt; 0 leaves out heaps. Indexes with more than one
    /// partition are rebuilt one partition at a time, and the rest are rebuilt whole with
    /// FILLFACTOR 90. Any error stops the remaining rebuilds and is only printed, so the batch
    /// itself does not fail.
    /// </summary>
    public const string IndexRebuilding = @"   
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
}
}
