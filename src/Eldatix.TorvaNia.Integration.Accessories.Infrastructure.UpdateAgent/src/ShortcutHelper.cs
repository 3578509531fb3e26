/*
 * Writes a Windows shortcut (.lnk) file through a late-bound COM automation object. When asked, it
 * then reopens the saved link through shell link COM interfaces to set an extra data flag for
 * running the target as administrator. CreateShortcut runs the two steps in order and turns any
 * failure into an IOException.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Eldatix.TorvaNia.Integration.Accessories.Infrastructure.UpdateAgent
{
  internal class ShortcutHelper
  {
    /// <exception cref="T:System.IO.IOException">An error occurred</exception>
    public static void CreateShortcut(
      string linkFilename,
      string targetPath,
      string arguments,
      string workingDirectory,
      string iconFilename,
      int? iconIndex,
      string description,
      bool runTargetAsAdministrator)
    {
      // Set only after the first save succeeds, so the catch removes a link that was written but
      // could not be flagged, and leaves things alone when the first step fails.
      bool isElevationPass = false;
      try
      {
        ShortcutHelper.CreateShortcutInternal(linkFilename, targetPath, arguments, workingDirectory, iconFilename, iconIndex, description);
        if (!runTargetAsAdministrator)
          return;
        isElevationPass = true;
        ShortcutHelper.UpdateShortcutToRunTargetInElevatedMode(targetPath, linkFilename);
      }
      catch (Exception ex)
      {
        if (isElevationPass)
          ShortcutHelper.DeleteTemporaryShortcutFilename(linkFilename);
        throw new IOException("Failed to create shortcut '" + linkFilename + "' for '" + targetPath + "'", ex);
      }
    }

    private static void CreateShortcutInternal(
      string linkFilename,
      string targetPath,
      string arguments,
      string workingDirectory,
      string iconFilename,
      int? iconIndex,
      string description)
    {
      if (targetPath == null)
        throw new ArgumentNullException(nameof (targetPath));
      if (linkFilename == null)
        throw new ArgumentNullException(nameof (linkFilename));
      dynamic shellAutomationType = (object) null;
      try
      {
        // Creates the automation object from its CLSID and drives it through dynamic, so member
        // names are resolved at run time.
        shellAutomationType = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
        dynamic shortcut = (object) null;
        try
        {
          shortcut = shellAutomationType.CreateShortcut(linkFilename);
          // The link's folder is created before Save, which needs it to exist; GetFullPath lets a
          // relative link name resolve against the current directory.
          Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(linkFilename)));
          shortcut.TargetPath = targetPath;
          shortcut.Arguments = arguments;
          // The icon falls back to the target itself; for example, a null iconFilename and
          // iconIndex 3 give "<targetPath>,3", and no index adds no suffix.
          shortcut.IconLocation = (iconFilename == null ? targetPath : iconFilename) + (!iconIndex.HasValue ? "" : "," + iconIndex.ToString());
          shortcut.WorkingDirectory = workingDirectory;
          shortcut.Description = description;
          shortcut.Save();
        }
        finally
        {
          // Both COM objects are released in finally blocks, inner shortcut first, even when
          // setting a property throws.
          if (shortcut != null)
            Marshal.FinalReleaseComObject(shortcut);
        }
      }
      finally
      {
        if (shellAutomationType != null)
          Marshal.FinalReleaseComObject(shellAutomationType);
      }
    }

    private static void UpdateShortcutToRunTargetInElevatedMode(string targetPath, string linkFilename)
    {
      NativeMethods.IPersistFile persistFile = (object) new NativeMethods.ShellLink() as NativeMethods.IPersistFile;
      if (persistFile == null)
        throw new IOException("Failed to update link '" + linkFilename + "' to run application as administrator");
      // Reads back the link saved by CreateShortcutInternal, so that step must run first.
      persistFile.Load(linkFilename, 2U);
      uint pdwFlags = 0;
      NativeMethods.IShellLinkDataList shellLinkDataList = (object) persistFile as NativeMethods.IShellLinkDataList;
      if (shellLinkDataList == null)
        throw new IOException("Failed to update link '" + linkFilename + "' to run application as administrator");
      shellLinkDataList.GetFlags(out pdwFlags);
      // Keeps the existing data flags and ORs in bit 8192, then saves with a null name, which
      // writes back to the loaded file.
      shellLinkDataList.SetFlags(pdwFlags | 8192U);
      persistFile.Save((string) null, true);
    }

    private static void DeleteTemporaryShortcutFilename(string linkFilename)
    {
      try
      {
        // Errors are swallowed so this cleanup never replaces the exception being wrapped.
        File.Delete(linkFilename);
      }
      catch
      {
      }
    }
  }
}
