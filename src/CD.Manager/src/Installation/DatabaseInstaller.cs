/*
 * Creates, drops, backs up and restores the SQL databases behind the managed SQL resources in the
 * installer's current plan. Each public operation first selects resources from the planner result.
 * ForResources then turns them into one list and one connection string. Statements are built by
 * filling T-SQL templates with the escaped database name and a data file path, and each runs on
 * its own connection. Backup must run before Restore, because Restore only handles the resources
 * that the last Backup recorded and looks for the backup archive in the same data folder. Backup
 * logs and rethrows errors, while Restore logs them and carries on.
 */
using Eldatix.CD.Backup;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Logging;
using Eldatix.CD.Manager.Planner;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;

namespace Eldatix.CD.Manager.Installation
{
    class DatabaseInstaller
    {
        private readonly IInstaller _installer;
        /// <summary>
        /// Holds the resources saved by the most recent Backup call. It is replaced on every Backup
        /// and is the only input Restore uses.
        /// </summary>
        private readonly List<Deployment.Contract.Module.Resource> _backedupResources;

        public DatabaseInstaller(IInstaller installer)
        {
            _installer = installer;
            _backedupResources = new List<Deployment.Contract.Module.Resource>();
        }

        /// <summary>
        /// These selectors are deferred LINQ queries, so each enumeration reads the planner result
        /// again. Only managed resources of SQL type are kept.
        /// </summary>
        IEnumerable<Deployment.Contract.Module.Resource> GetToInstall()
        {
            return _installer.InstallationPlanner.ResourcePlannerResult.ToInstall
                .Where(x => x.IsManaged && x.ResourceType == PackageResourceTypes.SQL);
        }

        IEnumerable<Deployment.Contract.Module.Resource> GetToUninstall()
        {
            return _installer.InstallationPlanner.ResourcePlannerResult.ToUninstall
                .Where(x => x.IsManaged && x.ResourceType == PackageResourceTypes.SQL);
        }

        IEnumerable<Deployment.Contract.Module.Resource> GetInstalled()
        {
            return _installer.InstallationPlanner.ResourcePlannerResult.GetInstalled()
               .Where(x => x.IsManaged && x.ResourceType == PackageResourceTypes.SQL);
        }

        /// <summary>
        /// Union drops duplicates, so a resource that appears in more than one set is handled once.
        /// </summary>
        IEnumerable<Deployment.Contract.Module.Resource> GetAllResources()
        {
            return GetToInstall().Union(GetToUninstall()).Union(GetInstalled());
        }

        /// <summary>
        /// Nothing checks first whether the database exists. If it does, CREATE DATABASE fails and
        /// the SqlException leaves Install without being caught.
        /// </summary>
        public void Install()
        {
            ForEachResource(GetToInstall(), (connectionString, resource) =>
            {
                ManagerEventSource.Log.InstallDatabase(resource.Alias);
                ExecuteSqlCommandText(connectionString, GetCreateTemplate, resource);
            });
        }

        /// <summary>
        /// DatabaseExists returns false on any error. In that case the drop is skipped and only
        /// "doesn't exist" is logged.
        /// </summary>
        public void Uninstall()
        {
            ForEachResource(GetToUninstall(), (connectionString, resource) =>
            {
                ManagerEventSource.Log.UninstallDatabase(resource.Alias);
                if (DatabaseExists(connectionString, resource))
                {
                    ExecuteSqlCommandText(connectionString, GetDeleteTemplate, resource);
                }
                else
                {
                    ManagerEventSource.Log.DatabaseDoesntExist(resource.Name);
                }
            });
        }

        /// <summary>
        /// Rolls back by dropping the databases of every managed SQL resource the planner knows
        /// about, including ones listed as installed, not only those just created.
        /// </summary>
        public void Rollback()
        {
            var resourcesToUninstall = GetAllResources();
            ForEachResource(resourcesToUninstall, (connectionString, resource) =>
            {
                ManagerEventSource.Log.RollbackDatabase(resource.Alias);
                if (DatabaseExists(connectionString, resource))
                {
                    ExecuteSqlCommandText(connectionString, GetDeleteTemplate, resource);
                }
                else
                {
                    ManagerEventSource.Log.DatabaseDoesntExist(resource.Name);
                }
            });
        }

        public void Backup()
        {
            try
            {
                // Connection errors are logged separately from other failures. Both are rethrown,
                // so a failed backup stops the caller.
                ForResources(GetAllResources(), (connectionString, resources) =>
                {
                    // Only databases that exist on the server are backed up. This lets databases
                    // still to be installed be in the input without breaking the backup.
                    var resourcesToBackup =
                        resources.Where(x => DatabaseExists(connectionString, x)).ToArray();

                    if (resourcesToBackup.Any())
                    {
                        ManagerEventSource.Log.DatabaseBackup(string.Join(",", resourcesToBackup.Select(x => x.Alias)));
                        var backupFolder = PlatformFoldersHelper.GetDataFolder(PlatformFolders.Data);

                        var backupService = new BackupService();
                        backupService.DoFullBackup(backupFolder, resourcesToBackup);
                    }

                    // This runs even when nothing was backed up. The list then ends up empty, so a
                    // following Restore does nothing.
                    _backedupResources.Clear();
                    _backedupResources.AddRange(resourcesToBackup);
                });
            }
            catch (SqlException ex)
            {
                ManagerEventSource.Log.InstallationDbBackupCannotConnect(ex.Message);
                throw;
            }
            catch (Exception ex)
            {
                ManagerEventSource.Log.Error(ex);
                throw;
            }
        }

        public void Restore()
        {
            try
            {
                var dataFolder = PlatformFoldersHelper.GetDataFolder(PlatformFolders.Data);
                // Takes the first file matching Backup*.zip in the data folder, which is the
                // folder Backup writes to. If there is none, the path is null, File.Exists returns
                // false and nothing is restored.
                var rollbackPath = Directory.GetFiles(dataFolder, "Backup*.zip").FirstOrDefault();
                // Every exception is logged and swallowed here, so a failed restore never reaches
                // the caller.
                ForResources(_backedupResources, (connectionString, resources) =>
                {
                    if (File.Exists(rollbackPath))
                    {
                        ManagerEventSource.Log.DatabaseRestore(string.Join(",", resources?.Select(x => x.Alias)));
                        var backupService = new BackupService();
                        backupService.DoRestore(rollbackPath, resources);
                    }
                });
            }
            catch (FileNotFoundException)
            {
                ManagerEventSource.Log.InstallationDbBackupNoFile();
            }
            catch (Exception ex)
            {
                ManagerEventSource.Log.Error(ex);
            }
        }

        /// <summary>
        /// Turns the sequence into a list once, so the deferred planner queries are not run again
        /// inside the action. One connection string, built from the whole list, is used for all of
        /// its resources.
        /// </summary>
        private void ForResources(IEnumerable<Deployment.Contract.Module.Resource> collection, Action<string, IList<Deployment.Contract.Module.Resource>> action)
        {
            var resources = collection as IList<Deployment.Contract.Module.Resource> ?? collection.ToList();
            var sqlResources = new SqlResources(resources);
            var connectionString = sqlResources.GetConnectionString();
            action(connectionString, resources);
        }

        /// <summary>
        /// Applies the action to each resource in turn with the shared connection string. An
        /// exception from one resource stops the rest.
        /// </summary>
        private void ForEachResource(IEnumerable<Deployment.Contract.Module.Resource> collection, Action<string, Deployment.Contract.Module.Resource> action)
        {
            ForResources(collection, (connectionString, resources) =>
            {
                foreach (var resource in resources)
                {
                    action(connectionString, resource);
                }
            });
        }

        /// <summary>
        /// Errors are logged and reported as "does not exist". A name is found only when a row of
        /// the Databases schema holds it exactly as a string in database_name.
        /// </summary>
        private bool DatabaseExists(string connectionString, Deployment.Contract.Module.Resource resource)
        {
            var exists = false;

            try
            {
                using (var sqlConnection = new SqlConnection(connectionString))
                {
                    sqlConnection.Open();
                    exists = sqlConnection.GetSchema("Databases").Rows.Cast<DataRow>()
                        .Any(r => r.Field<string>("database_name") == resource.Name);
                }
            }
            catch (SqlException ex)
            {
                ManagerEventSource.Log.DatabaseWarning(ex.Message);
            }
            catch (Exception ex)
            {
                ManagerEventSource.Log.Error(ex);
            }

            return exists;
        }

        /// <summary>
        /// Fills the template's slots. {0} is the name with ] doubled, for use inside [..]
        /// identifiers. {1} is the file path under the SQL Server data folder, with ' doubled. {2}
        /// is the name with ' doubled, for N'..' literals. For example, the name Shop]Db becomes
        /// [Shop]]Db], and O'Hara becomes N'O''Hara'.
        /// </summary>
        private T ExecuteSqlCommandText<T>(string connectionString, Func<string> getCommandTemplate, Deployment.Contract.Module.Resource resource, Func<SqlCommand, T> commandAction)
        {
            var dataDirectory = PlatformFoldersHelper.GetDataFolder(PlatformFolders.SQLServerData);
            // The folder is created before the command runs, because the create template puts the
            // database files there.
            DirectoryHelper.EnsureDirectoryExists(dataDirectory);
            // The path has no extension here; the create template adds .mdf and .ldf to it.
            var filePath = Path.Combine(dataDirectory, resource.Name);
            var commandText = string.Format(getCommandTemplate(),
                resource.Name.Replace("]", "]]"),
                filePath.Replace("'", "''"),
                resource.Name.Replace("'", "''"));

            using (var sqlConnection = new SqlConnection(connectionString))
            {
                sqlConnection.Open();
                // CommandTimeout is in seconds, so creating or dropping a database may take up to
                // 20 minutes before the command is abandoned.
                using (var command = new SqlCommand(commandText, sqlConnection) {CommandTimeout = 1200})
                {
                    return commandAction(command);
                }
            }
        }

        /// <summary>
        /// Runs the statement with ExecuteNonQuery and throws away the affected-row count.
        /// </summary>
        private void ExecuteSqlCommandText(string connectionString, Func<string> getCommandTemplate, Deployment.Contract.Module.Resource resource)
        {
            ExecuteSqlCommandText<int>(connectionString, getCommandTemplate, resource, cmd => cmd.ExecuteNonQuery());
        }

        /// <summary>
        /// Runs the statement with ExecuteScalar and casts the boxed result to T, so T must match
        /// the type the query returns.
        /// </summary>
        private T ExecuteSqlCommandText<T>(string connectionString, Func<string> getCommandTemplate, Deployment.Contract.Module.Resource resource)
        {
            return (T) ExecuteSqlCommandText<object>(connectionString, getCommandTemplate, resource, cmd => cmd.ExecuteScalar());
        }

        /// <summary>
        /// Creates the database with its data and log files at the prepared path and a fixed
        /// collation and option set. Full-text search is enabled only when the server reports it is
        /// installed.
        /// </summary>
        string GetCreateTemplate()
        {
            return
            @"USE [MASTER]

                        CREATE DATABASE [{0}]
                         CONTAINMENT = NONE
                         ON  PRIMARY 
                        ( NAME = N'{2}', FILENAME = N'{1}.mdf' , SIZE = 4096KB , MAXSIZE = UNLIMITED, FILEGROWTH = 1024KB )
                         LOG ON 
                        ( NAME = N'{2}_log', FILENAME = N'{1}.ldf' , SIZE = 4672KB , MAXSIZE = 2048GB , FILEGROWTH = 10%)
                         COLLATE SQL_Latin1_General_CP1_CI_AS
                        
                        ALTER DATABASE [{0}] SET COMPATIBILITY_LEVEL = 100
                        
                        IF (1 = FULLTEXTSERVICEPROPERTY('IsFullTextInstalled'))
                        begin
                        EXEC [{0}].[dbo].[sp_fulltext_database] @action = 'enable'
                        end
                        
                        ALTER DATABASE [{0}] SET ANSI_NULL_DEFAULT ON 
                        
                        ALTER DATABASE [{0}] SET ANSI_NULLS ON 
                        
                        ALTER DATABASE [{0}] SET ANSI_PADDING ON 
                        
                        ALTER DATABASE [{0}] SET ANSI_WARNINGS ON 
                        
                        ALTER DATABASE [{0}] SET ARITHABORT ON 
                        
                        ALTER DATABASE [{0}] SET AUTO_CLOSE OFF 
                        
                        ALTER DATABASE [{0}] SET AUTO_SHRINK OFF 
                        
                        ALTER DATABASE [{0}] SET AUTO_UPDATE_STATISTICS ON 
                        
                        ALTER DATABASE [{0}] SET CURSOR_CLOSE_ON_COMMIT OFF 
                        
                        ALTER DATABASE [{0}] SET CURSOR_DEFAULT  LOCAL 
                        
                        ALTER DATABASE [{0}] SET CONCAT_NULL_YIELDS_NULL ON 
                        
                        ALTER DATABASE [{0}] SET NUMERIC_ROUNDABORT OFF 
                        
                        ALTER DATABASE [{0}] SET QUOTED_IDENTIFIER ON 
                        
                        ALTER DATABASE [{0}] SET RECURSIVE_TRIGGERS OFF 
                        
                        ALTER DATABASE [{0}] SET  DISABLE_BROKER 
                        
                        ALTER DATABASE [{0}] SET AUTO_UPDATE_STATISTICS_ASYNC OFF 
                        
                        ALTER DATABASE [{0}] SET DATE_CORRELATION_OPTIMIZATION OFF 
                        
                        ALTER DATABASE [{0}] SET TRUSTWORTHY OFF 
                        
                        ALTER DATABASE [{0}] SET ALLOW_SNAPSHOT_ISOLATION OFF 
                        
                        ALTER DATABASE [{0}] SET PARAMETERIZATION SIMPLE 
                        
                        ALTER DATABASE [{0}] SET READ_COMMITTED_SNAPSHOT OFF 
                        
                        ALTER DATABASE [{0}] SET HONOR_BROKER_PRIORITY OFF 
                        
                        ALTER DATABASE [{0}] SET RECOVERY FULL 
                        
                        ALTER DATABASE [{0}] SET  MULTI_USER 
                        
                        ALTER DATABASE [{0}] SET PAGE_VERIFY NONE  
                        
                        ALTER DATABASE [{0}] SET DB_CHAINING OFF 
                        
                        ALTER DATABASE [{0}] SET FILESTREAM( NON_TRANSACTED_ACCESS = OFF ) 
                        
                        ALTER DATABASE [{0}] SET TARGET_RECOVERY_TIME = 0 SECONDS 
                        
                        ALTER DATABASE [{0}] SET DELAYED_DURABILITY = DISABLED 
                        
                        ALTER DATABASE [{0}] SET  READ_WRITE 
                        ";
        }

        /// <summary>
        /// Does nothing when DB_ID finds no database. Otherwise it kills the sessions that have
        /// active requests in that database, switches it to single-user mode with immediate
        /// rollback, and drops it.
        /// </summary>
        string GetDeleteTemplate()
        {
            return
                @"USE [MASTER]

DECLARE @dbId INT
SET @dbId = DB_ID('{2}')
IF @dbId IS NOT NULL
BEGIN

	DECLARE @sqlCmd VARCHAR(MAX) 
    SET @sqlCmd = ''
 
    SELECT   @sqlCmd = @sqlCmd + 'KILL ' + CAST(es.session_id AS VARCHAR) + CHAR(13)
	FROM     sys.dm_exec_sessions es
    INNER JOIN sys.dm_exec_requests er ON es.session_id = er.session_id
    WHERE    er.database_id = @dbId

	EXEC (@sqlCmd)

	ALTER DATABASE [{0}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE
	DROP DATABASE [{0}];
END
                    ";
        }
    }
}
