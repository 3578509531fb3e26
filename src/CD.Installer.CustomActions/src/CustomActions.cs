/*
 * Implements Windows Installer custom actions. Each one is entered with a Session whose
 * CustomActionData supplies every path, key and name it uses, and each turns exceptions into a
 * logged ActionResult.Failure instead of throwing. The state-file actions patch JSON files under
 * an application directory for previous installs at or below version 1.0.0.211. The Manager action
 * finds a CD.Manager package, unzips it to a GUID-named temp folder and replaces the install
 * folder's content with the package's Content folder. The remaining actions edit shortcuts and
 * registry entries through helper types, while EntitySerializer holds the JSON settings used on
 * the application state file and ObsoleteInstalledApplicationOneSix gives that file's entry shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;
using System.IO;
using System.Runtime.Serialization;
using CD.Installer.CustomActions.Helpers;
using CD.Installer.CustomActions.Models;
using Microsoft.Win32;
using Newtonsoft.Json;
using Eldatix.CD.Deployment.Contract;

namespace CD.Installer.CustomActions
{
    /// <summary>
    /// Holds only static members; the public methods marked CustomAction are the entry points, and
    /// the private ones are shared file and package helpers.
    /// </summary>
    public class CustomActions
    {
        #region CONSTANTS

        /// <summary>
        /// Folder name joined to installerDir to give the fallback location searched for the
        /// Manager package.
        /// </summary>
        const string _prerequisitesRelPath = "prerequisites";
        /// <summary>
        /// Joined to installerDir to give the first location searched for the Manager package,
        /// Source\Packages.
        /// </summary>
        static readonly string _sourcesRelPath = Path.Combine("Source", "Packages");

        /// <summary>
        /// Relative to the appDir passed in CustomActionData, giving
        /// appDir\Packages\Applications.state.
        /// </summary>
        static readonly string ApplicationStateFile = Path.Combine("Packages", "Applications.state");

        /// <summary>
        /// Relative to appDir like the application state file; it is created only when missing, by
        /// CreateResourcesStateFile.
        /// </summary>
        static readonly string ResourcesStateFile = Path.Combine("Packages", "Resources.state");

        /// <summary>
        /// Written verbatim as the new resources state file: a JSON array of two SQL resources
        /// whose Alias and Name are AP and Adveon, with CRLF line breaks.
        /// </summary>
        const string ResourcesStateFileContent =
            "[\r\n" +
            "  {\r\n" +
            "    \"ResourceType\": \"SQL\",\r\n" +
            "    \"Alias\": \"AP\",\r\n" +
            "    \"Name\": \"AP\"\r\n" +
            "  },\r\n" +
            "  {\r\n" +
            "    \"ResourceType\": \"SQL\",\r\n" +
            "    \"Alias\": \"Adveon\",\r\n" +
            "    \"Name\": \"Adveon\"\r\n" +
            "  }\r\n" +
            "]";

        #endregion

        #region UPDATE_APPLICATION_STATE_FILE_CUSTOM_ACTION
        /// <summary>
        /// Updates the application state according to the requested update mode
        /// </summary>
        /// <param name="session">Installer session</param>
        /// <returns>
        /// ActionResult -> <c>ActionResult.Success</c> on success and <c>ActionResult.Failure</c> on fail
        /// </returns>
        [CustomAction]
        public static ActionResult UpdateApplicationStateFile(Session session)
        {
            ActionResult result = ActionResult.NotExecuted;

            try
            {
                // A missing key, or a previousVesion string that Version cannot parse, throws here
                // and ends in the catch below as Failure.
                string appDir = session.CustomActionData["appDir"];
                Version previousVersion = new Version(session.CustomActionData["previousVesion"]);

                string updateMode = session.CustomActionData["updateMode"];
                // Each mode runs one upgrade step, and an unrecognised mode is reported as a
                // failure rather than skipped.
                switch (updateMode)
                {
                    case "RemoveAPRenameAdveon":
                        result = UpdateApplicationStateVol1(session, appDir, previousVersion);
                        break;
                    case "CreateResourcesStateFile":
                        result = CreateResourcesStateFile(session, appDir, previousVersion);
                        break;
                    default:
                        session.Log("Uknown update mode: {0}", updateMode);
                        result = ActionResult.Failure;
                        break;
                }

                return result;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged here, unlike the other actions, which log
                // the whole exception.
                session.Log("Failed when executing \"UpdateApplicationStateFile\"");
                session.Log(ex.Message);
                return ActionResult.Failure;
            }
        }

        /// <summary>
        /// Take an instaled app. Check if version is <= 1.0.0.211. If so, change the app name from "Adveon" to "Adveon.Installer.Application".
        /// </summary>
        /// <param name="session">Installer session</param>
        /// <param name="appDir">Applications dir path</param>
        /// <param name="previousVersion">Version of the installed app</param>
        /// <returns>
        /// ActionResult -> <c>ActionResult.Success</c> on success and <c>ActionResult.Failure</c> on fail
        /// </returns>
        private static ActionResult UpdateApplicationStateVol1(Session session, string appDir, Version previousVersion)
        {
            session.Log(@"Update of application state to ""RemoveAPRenameAdveon"" started");

            Version zeroVersion = new Version("0.0.0.0");

            Version lastVersion = new Version("1.0.0.211");

            string appStateFilePath = Path.Combine(appDir, ApplicationStateFile);

            if (previousVersion != zeroVersion && previousVersion <= lastVersion)
            {
                #region Step 1 - Rename "Adveon" app to "Adveon.Installer.Application"

                // if state file exists, than proceed
                if (File.Exists(appStateFilePath))
                {
                    try
                    {
                        // Starts empty and receives at most the renamed Adveon entry, so the
                        // rewritten file holds only that entry and every other application entry,
                        // including any named AP, is dropped.
                        List<ObsoleteInstalledApplicationOneSix> installedApps = new List<ObsoleteInstalledApplicationOneSix>();

                        // read the file content
                        string filecontent = File.ReadAllText(appStateFilePath);

                        // deserialize into entity
                        ObsoleteInstalledApplicationOneSix adveonApp = EntitySerializer<List<ObsoleteInstalledApplicationOneSix>>.Deserialize(filecontent)
                            .FirstOrDefault(a => a.Name == "Adveon");

                        // When no entry is named exactly Adveon, the list stays empty and the file
                        // is rewritten as an empty JSON array.
                        if (adveonApp != null)
                        {
                            // update app to have the full name
                            adveonApp.Name = "Adveon.Installer.Application";

                            // add the app to the list
                            installedApps.Add(adveonApp);
                        }

                        // serialize the list back to string
                        filecontent = EntitySerializer<List<ObsoleteInstalledApplicationOneSix>>.Serialize(installedApps);

                        // re-write the state file
                        File.WriteAllText(appStateFilePath, filecontent);
                    }
                    catch (Exception ex)
                    {
                        // Also reached when Deserialize returns null for unreadable or unexpected
                        // JSON, because FirstOrDefault then throws on the null list; the file
                        // stays untouched since writing comes last.
                        session.Log(ex.Message);
                        return ActionResult.Failure;
                    }
                }

                #endregion
            }
            else
            {
                // Out-of-range versions are logged but return Success, so the installer carries
                // on.
                session.Log(@"RemoveAPRenameAdveon update  cannot be applied to version ""{0}""", previousVersion);
                return ActionResult.Success;
            }


            return ActionResult.Success;
        }

        /// <summary>
        /// Creates and fills the "Resource.state" file. 
        /// </summary>
        /// <param name="session">Installer session</param>
        /// <param name="appDir">Applications dir path</param>
        /// <param name="previousVersion">Version of the installed app</param>
        /// <returns>
        /// ActionResult -> <c>ActionResult.Success</c> on success and <c>ActionResult.Failure</c> on fail
        /// </returns>
        private static ActionResult CreateResourcesStateFile(Session session, string appDir, Version previousVersion)
        {
            session.Log("Creating Resource.state file");

            Version zeroVersion = new Version("0.0.0.0");
            Version lastVersion = new Version("1.0.0.211");
            string resFilePath = Path.Combine(appDir, ResourcesStateFile);

            if (previousVersion != zeroVersion && previousVersion <= lastVersion)
            {
                #region Step 1 - Check and Create "Resource.state"

                // if state file NOT exists, than create...
                if (!File.Exists(resFilePath))
                {
                    try
                    {
                        // Opened in append mode, but only reached when the file is absent, so the
                        // write yields a new file holding exactly ResourcesStateFileContent. A
                        // missing Packages folder makes the constructor throw and the step fail.
                        using (StreamWriter sw = new StreamWriter(resFilePath, true))
                        {
                            sw.Write(ResourcesStateFileContent);
                            sw.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        session.Log(ex.Message);
                        return ActionResult.Failure;
                    }
                }

                #endregion
            }
            else
            {
                session.Log("Create resource file cannot be applied to version \"{0}\"", previousVersion);
                return ActionResult.Success;
            }

            // An existing resources state file is kept as it is, so running the action again
            // neither duplicates nor overwrites its content.
            return ActionResult.Success;
        }
        #endregion
        /// <summary>
        /// Lists package id and version tuples of the packages in the given directory
        /// </summary>
        private static List<Tuple<string, Version>> GetPackagesFromDir(string dirPath)
        {
            string[] pkgsPaths = Directory.GetFiles(dirPath, "*.nupkg$");

            List<Tuple<string, Version>> pkgList = new List<Tuple<string, Version>>();

            foreach (string pkgPath in pkgsPaths)
            {
                // Each path goes through ParsePackageFileName, so one name that cannot be split
                // makes the whole listing throw.
                pkgList.Add(ParsePackageFileName(pkgPath));
            }

            return pkgList;
        }

        /// <summary>
        /// Parses package id and version from the package file name
        /// </summary>
        private static Tuple<string, Version> ParsePackageFileName(string fileName)
        {
            // The id group takes dot-separated runs of letters and the version group four dotted
            // numbers; for Some.Package.1.2.3.4.nupkg this yields id Some.Package and version
            // 1.2.3.4.
            System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(@"(?<packageId>^([a-zA-Z]+\.)+[a-zA-Z]+)\.(?<packageVersion>\d+\.\d+.\d+\.\d+)");
            System.Text.RegularExpressions.Match matchedPkgName = rx.Match(fileName);
            // With no match, the version group is empty and the Version constructor throws, so
            // callers get an exception rather than an empty tuple.
            return new Tuple<string, Version>(matchedPkgName.Groups["packageId"].Value, new Version(matchedPkgName.Groups["packageVersion"].Value));
        }

        #region UNPACK_MANAGER_PACKAGE
        /// <summary>
        /// This action will extract files from the Manager nuget package to  Package\Application\Manager directory
        /// </summary>
        /// <param name="session">Installer session</param>
        /// <returns>
        /// ActionResult -> <c>ActionResult.Success</c> on success and <c>ActionResult.Failure</c> on fail
        /// </returns>
        [CustomAction]
        public static ActionResult UnpackManagerPackage(Session session)
        {
            try
            {
                session.Log("Executing \"UnpackManagerPackage\" action");
                // Starts empty so that a failed search in Source\Packages leaves a count of zero
                // and falls through to the prerequisites search.
                List<string> managerPkgPaths = new List<string>();
                string managerPkgPath;
                // Collects every temp folder created here so that DeleteTempDirectories can remove
                // them once the copy is done.
                List<string> tmpDirPaths = new List<string>();
                string installDestinationDir = session.CustomActionData["installDestinationDir"];
                string installerDir = session.CustomActionData["installerDir"];
                string prereqDir = Path.Combine(installerDir, _prerequisitesRelPath);
                string sourcesDir = Path.Combine(installerDir, _sourcesRelPath);

                #region CHECK AND SET MEG PATH

                try
                {
                    // Matches files whose names start with CD.Manager. in the top folder only. A
                    // missing folder throws and is only logged, which sends the search on to the
                    // prerequisites folder.
                    managerPkgPaths = Directory.EnumerateFiles(sourcesDir, "CD.Manager.*", SearchOption.TopDirectoryOnly).ToList();
                }
                catch (Exception ex)
                {
                    session.Log("Problem searching for manager in Sources\\Packages dir. Wil search in Prerequisites dir");
                    session.Log($"{ex}");
                }

                if (managerPkgPaths.Count > 0)
                {
                    // When several packages match, the last path in enumeration order is taken;
                    // the list is not sorted by version.
                    managerPkgPath = managerPkgPaths.Last();
                    session.Log($"Found Manager package in Sources\\Packages dir: {managerPkgPath}");
                }
                else
                {
                    session.Log("Manager package NOT found in Sources\\Packages dir. Searching in Prerequisites dir");
                    try
                    {
                        managerPkgPaths = Directory.EnumerateFiles(prereqDir, "CD.Manager.*", SearchOption.TopDirectoryOnly).ToList();
                    }
                    catch (Exception ex)
                    {
                        session.Log("Problem searching for manager in Prerequisites dir. No Manager package found");
                        session.Log($"{ex}");
                        // Unlike the first search, an error here ends the action, since no other
                        // place is left to look.
                        return ActionResult.Failure;

                    }

                    if (managerPkgPaths.Count > 0)
                    {
                        managerPkgPath = managerPkgPaths.Last();
                        session.Log($"Found Manager package in Prerequisites dir: {managerPkgPath}");
                    }
                    else
                    {
                        session.Log("Manager package NOT found in prerequisites dir. Returning failure");
                        return ActionResult.Failure;
                    }
                }

                #endregion

                #region CHECK VERSION

                // If VersionHelper reports that the installed version is the same as or higher
                // than the package's, the install folder is left untouched and the action still
                // succeeds.
                if (VersionHelper.IsInstalledVersionHigherOrEqual(VersionHelper.GetManagerPackageVersion(managerPkgPath), installDestinationDir))
                {
                    session.Log("Newer or same Manager is installed - no change will be made");
                }
                else
                {
                    session.Log("Older Manager is installed - unpacking...");
                    // A fresh GUID-named folder under the temp path keeps extraction from
                    // colliding with earlier runs or other files.
                    DirectoryInfo tmpDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
                    tmpDirPaths.Add(tmpDir.FullName);

                    // Read access is enough, and the archive stream is closed before the install
                    // folder is touched.
                    using (FileStream managerArchive = File.Open(managerPkgPath, FileMode.Open, FileAccess.Read))
                    {
                        UnpackStream(managerArchive, tmpDir.FullName);
                    }

                    // Old content is cleared first so that files missing from the new package do
                    // not survive. Items that cannot be deleted are logged and left, and the copy
                    // then overwrites same-named files. A missing install folder makes the listing
                    // throw and the action fail.
                    DeleteAllDirContent(session, installDestinationDir);
                    // Only the package's Content subfolder is copied, with all its subfolders. If
                    // the package has no Content folder, DirectoryCopy throws and the action fails
                    // after the install folder was already emptied.
                    DirectoryCopy(Path.Combine(tmpDir.FullName, "Content"), installDestinationDir, true);
                    // Cleanup failures are logged inside DeleteTempDirectories and do not change
                    // the result.
                    DeleteTempDirectories(session, tmpDirPaths);
                }

                #endregion

                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                session.Log("Failed when executing \"InstallManagerPackage\" action");
                session.Log("{0}", ex);
                return ActionResult.Failure;
            }
        }
        #endregion

        #region UPDATE_MANAGER_SHORTCUTS
        /// <summary>
        /// Updates the Manager shortcuts
        /// </summary>
        /// <param name="session">Installer session</param>
        /// <returns>
        /// ActionResult -> <c>ActionResult.Success</c> on success and <c>ActionResult.Failure</c> on fail
        /// </returns>
        [CustomAction]
        public static ActionResult UpdateManagerShortcuts(Session session)
        {
            try
            {
                session.Log("Updating manager shortcuts");
                string managerDirPath = session.CustomActionData["managerDirPath"];
                string shortcutFolder = session.CustomActionData["shortcutFolder"];
                string shortcutName = session.CustomActionData["shortcutName"];
                string shortcutIconPath = session.CustomActionData["shortcutIconPath"];
                // shortcutIconPath is taken as relative to managerDirPath; Path.Combine returns it
                // unchanged when it is already rooted.
                string shortcutIcon = Path.Combine(managerDirPath, shortcutIconPath);

                // All four CustomActionData keys are read before this point, so a missing key
                // throws before any shortcut is touched and is reported as Failure.
                ShortcutManager shortcutManager = new ShortcutManager(shortcutFolder, managerDirPath, shortcutName, shortcutIcon);
                
                shortcutManager.Update();

                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                session.Log("Failed when updating Manager shortcuts");
                session.Log("{0}", ex);
                return ActionResult.Failure;
            }
        }
        #endregion

        #region REMOVE_MANAGER_SHORTCUTS

        /// <summary>
        /// Removes all Manager shortcuts
        /// </summary>
        /// <param name="session">Installer session</param>
        /// <returns>
        /// ActionResult -> <c>ActionResult.Success</c> on success and <c>ActionResult.Failure</c> on fail
        /// </returns>
        [CustomAction]
        public static ActionResult RemoveManagerShortcuts(Session session)
        {
            try
            {
                session.Log("Removing manager shortcuts");
                string shortcutFolder = session.CustomActionData["shortcutFolder"];
                string shortcutName = session.CustomActionData["shortcutName"];
                string managerDirPath = session.CustomActionData["managerDirPath"];
                // Uses the three-argument constructor with no icon path, unlike
                // UpdateManagerShortcuts.
                ShortcutManager shortcutManager = new ShortcutManager(shortcutFolder, managerDirPath, shortcutName);
                shortcutManager.RemoveAll();

                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                session.Log("Failed when removing Manager shortcuts");
                session.Log("{0}", ex);
                return ActionResult.Failure;
            }
        }
        #endregion

        #region UNPACK_STREAM
        /// <summary>
        /// Unpacks given stream into the destination directory
        /// </summary>
        /// <param name="zipStream">Packed nuget stream</param>
        /// <param name="destinationDir">Unpack target directory</param>
        internal static void UnpackStream(Stream zipStream, string destinationDir)
        {
            // The caller owns the stream and closes it, as UnpackManagerPackage does with its
            // using block. Entries are written under destinationDir with their relative paths.
            System.IO.Compression.ZipFileExtensions.ExtractToDirectory(new System.IO.Compression.ZipArchive(zipStream), destinationDir);
        }
        #endregion

        #region UNPACK_TO_TEMP
        /// <summary>
        /// Unpacks given zip archive into the temporary directory
        /// </summary>
        /// <param name="zipPath">Path to the packed nuget file</param>
        /// <returns>Temp directoy path</returns>
        private static string UnpackToTemp(string zipPath)
        {
            // A GUID name gives a new folder path on each call.
            string tmpDirPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            try
            {
                System.IO.Compression.ZipFile.ExtractToDirectory(zipPath, tmpDirPath);
                return tmpDirPath;
            }
            catch (Exception)
            {
                // Failure is signalled by an empty string rather than an exception, so a caller
                // must check for it before using the result.
                return string.Empty;
            }
        }
        #endregion

        #region DIRECTORY_COPY
        /// <summary>
        /// Copies the content of the source directory into the destination directory
        /// </summary>
        /// <param name="sourceDirName">Source directory path</param>
        /// <param name="destDirName">Destination directory path</param>
        /// <param name="copySubDirs">Copy also subdirectories</param>
        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            DirectoryInfo sourceDir = new DirectoryInfo(sourceDirName);

            if (!sourceDir.Exists)
            {
                // Checked first so that a wrong source path fails before anything is created at
                // the destination.
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }

            DirectoryInfo[] subDirs = sourceDir.GetDirectories();

            if (!Directory.Exists(destDirName))
            {
                // Creating the destination on demand lets each recursive call build its own
                // subfolder.
                Directory.CreateDirectory(destDirName);
            }

            foreach (FileInfo file in sourceDir.GetFiles())
            {
                string destFilePath = Path.Combine(destDirName, file.Name);
                // Overwrite is true, so files of the same name already in the destination are
                // replaced.
                file.CopyTo(destFilePath, true);
            }

            if (copySubDirs)
            {
                foreach (DirectoryInfo subDir in subDirs)
                {
                    string destSubDirPath = Path.Combine(destDirName, subDir.Name);
                    // One call per tree level: for example Content\bin\x64 is copied to
                    // dest\bin\x64 through two nested calls.
                    DirectoryCopy(subDir.FullName, destSubDirPath, copySubDirs);
                }
            }
        }
        #endregion

        #region DELETE_TEMP_DIRECTORIES
        /// <summary>
        /// Deletes the given temporary directories
        /// </summary>
        /// <param name="session">Installer session</param>
        /// <param name="pathsList">Paths of the directories to delete</param>
        private static void DeleteTempDirectories(Session session, List<string> pathsList)
        {
            foreach (string dirPath in pathsList)
            {
                // Each folder is deleted recursively in its own try, so one locked folder does not
                // stop the others being removed.
                try
                {
                    session.Log("Deleting dir: {0}", dirPath);
                    Directory.Delete(dirPath, true);
                }
                catch (Exception ex)
                {
                    session.Log("Failed to delete dir {0}", dirPath);
                    session.Log("{0}", ex);
                }
            }
        }
        #endregion

        #region DELETE_ALL_DIR_CONTENT
        /// <summary>
        /// Deletes all files and subdirectories of the given directory
        /// </summary>
        /// <param name="session">Installer session</param>
        /// <param name="dirPath">Directory path</param>
        private static void DeleteAllDirContent(Session session, string dirPath)
        {
            // If the folder does not exist, GetFiles throws and the exception reaches the caller;
            // failures on single items below are caught instead.
            DirectoryInfo dir = new DirectoryInfo(dirPath);

            // Files go first, then each subfolder recursively; the folder itself is kept, and each
            // failure is only logged.
            foreach (FileInfo file in dir.GetFiles())
            {
                try
                {
                    file.Delete();
                }
                catch (Exception ex)
                {
                    session.Log("Failed to delete file: {0}", file.FullName);
                    session.Log("{0}", ex);
                }
            }

            foreach (DirectoryInfo subDir in dir.GetDirectories())
            {
                try
                {
                    subDir.Delete(true);
                }
                catch (Exception ex)
                {
                    session.Log("Failed to delete dir: {0}", subDir.FullName);
                    session.Log("{0}", ex);
                }
            }
        }
        #endregion

        /// <summary>
        /// Rewrites the name, publisher and icon shown in Programs and Features for both the
        /// product and its bundle, using values from CustomActionData.
        /// </summary>
        [CustomAction]
        public static ActionResult UpdateArpBranding(Session session)
        {
            try
            {
                session.Log("Updating ARP branding info");

                string brandName = session.CustomActionData["brandName"];
                string publisherARP = session.CustomActionData["publisherArp"];
                string iconPathARP = session.CustomActionData["iconPathArp"];
                string brandedAppName = session.CustomActionData["brandedAppName"];
                string productId = session.CustomActionData["productId"];
                string bundleId = session.CustomActionData["bundleId"];
                string managerDirPath = session.CustomActionData["managerDirPath"];
                // iconPathArp is relative to managerDirPath, as in UpdateManagerShortcuts.
                string iconFullPath = Path.Combine(managerDirPath, iconPathARP);

                // Both constructors parse their id as a GUID and read the current values from the
                // 32-bit Uninstall key, so an id that is not a GUID throws here before any value
                // is written.
                ProductARPRecord productRecord = new ProductARPRecord(productId);
                BundleARPRecord bundleRecord = new BundleARPRecord(bundleId);

                // The product record also writes ProductName under Installer\Products, and it
                // stores its icon as ProductIcon there rather than DisplayIcon, whereas the bundle
                // record writes DisplayIcon.
                productRecord.SetDisplayName(brandedAppName);
                productRecord.SetProductIcon(iconFullPath);
                productRecord.SetPublisher(publisherARP);

                bundleRecord.SetDisplayName(brandedAppName);
                bundleRecord.SetProductIcon(iconFullPath);
                bundleRecord.SetPublisher(publisherARP);

                // Writes are not rolled back: if one setter throws, the earlier values stay in the
                // registry and the action reports Failure.
                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                session.Log("Failed when updating ARP branding info");
                session.Log("{0}", ex);
                return ActionResult.Failure;
            }
        }

        /// <summary>
        /// Creates the key in the 64-bit registry view and then stores four string values under it;
        /// the key is created first so that the value writes have a target.
        /// </summary>
        [CustomAction]
        public static ActionResult CreateX64RegEntries(Session session)
        {
            try
            {
                session.Log("Creating X64 reg entries");
                string regKeyTarget = session.CustomActionData["regKeyPath"];
                string installRoot = session.CustomActionData["installRoot"];
                string originalLocation = session.CustomActionData["originalLocation"];
                string branName = session.CustomActionData["brandName"];
                string sourceLocation = session.CustomActionData["sourceLocation"];

                RegistryHelper.CreateSubKey(RegistryView.Registry64, regKeyTarget);
                RegistryHelper.SetSubKeyValue(RegistryView.Registry64, regKeyTarget, "Brand", branName);
                RegistryHelper.SetSubKeyValue(RegistryView.Registry64, regKeyTarget, "InstallRoot", installRoot);
                RegistryHelper.SetSubKeyValue(RegistryView.Registry64, regKeyTarget, "OriginalLocation", originalLocation);
                RegistryHelper.SetSubKeyValue(RegistryView.Registry64, regKeyTarget, "SourceLocation", sourceLocation);
                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                session.Log("Failed when creating X64 reg entries");
                session.Log("{0}", ex);
                return ActionResult.Failure;
            }
        }

        /// <summary>
        /// Deletes the regKeyPath and cpRegRoot keys from the 64-bit view in that order; if the
        /// first removal throws, the second is not attempted.
        /// </summary>
        [CustomAction]
        public static ActionResult RemoveX64RegEntries(Session session)
        {
            try
            {
                session.Log("Removing X64 reg entries");
                string regKeyTarget = session.CustomActionData["regKeyPath"];
                string cpRegRoot = session.CustomActionData["cpRegRoot"];

                RegistryHelper.RemoveSubKey(RegistryView.Registry64, regKeyTarget);
                RegistryHelper.RemoveSubKey(RegistryView.Registry64, cpRegRoot);
                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                session.Log("Failed when removing X64 reg entries");
                session.Log("{0}", ex);
                return ActionResult.Failure;
            }
        }

        
    }


    #region HELPER_METHODS
    /// <summary>
    /// Shared JSON settings for a reference type; both methods turn any error into null instead of
    /// throwing, so callers must handle a null result.
    /// </summary>
    public static class EntitySerializer<TEntity> where TEntity : class
    {
        public static string Serialize(TEntity entity)
        {
            try
            {
                // TypeNameHandling.Objects writes a $type property with the simple assembly name
                // on each object, so the file names the .NET types it came from.
                return JsonConvert.SerializeObject(entity, typeof(TEntity), Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings()
                {
                    TypeNameHandling = TypeNameHandling.Objects,
                    TypeNameAssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple
                });
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static TEntity Deserialize(string data)
        {
            try
            {
                // MissingMemberHandling.Error makes any JSON property without a matching member a
                // failure, which becomes null here; $type properties are read and used to choose
                // the object type.
                return JsonConvert.DeserializeObject<TEntity>(data, new JsonSerializerSettings()
                {
                    TypeNameHandling = TypeNameHandling.Objects,
                    MissingMemberHandling =
                        MissingMemberHandling.Error
                });
            }
            catch (Exception)
            {
                return default(TEntity);
            }
        }
    }
    #endregion

    #region OBSOLETE_STATE_FILE_CLASS_TO_SUPORT_VER_UPDATE

    /// <summary>
    /// Entry shape of the older Applications.state format. Deserialize fails on unknown properties,
    /// so a file whose entries carry any other property cannot be read through this class.
    /// </summary>
    internal class ObsoleteInstalledApplicationOneSix
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public DateTime InstalledOn { get; set; }

        [DataMember]
        public IList<Setting> Settings { get; set; }
    }

    #endregion
}
