/*
 * Builds Windows shortcut (.lnk) files through a fluent interface and reads their properties back.
 * The With methods only record values in private fields, and CreateLinkFor must set a target
 * before Build, which otherwise throws. Build works out the link path, makes sure its folder
 * exists, writes an empty file there, then asks the Shell.Application COM object for that folder's
 * item so it can fill in and save the link. Reading goes either through a COM object created from
 * a fixed class id, whose "file,index" icon string is split by GetIconLocation, or through the
 * Shell folder route, which also turns the packed hotkey word into text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace Eldatix.CD.SystemTools
{
    public class ShortcutBuilder : ShortcutBuilder.IShortcutBuilder
    {
        /// <summary>
        /// Null means the name is taken from the target's file name in LinkLocation.
        /// </summary>
        private string _linkName;
        private string _arguments;
        private string _linkDescription;
        /// <summary>
        /// Null leaves the link path relative, so it resolves against the current directory.
        /// </summary>
        private string _linkFolder;
        private string _targetPath;
        private string _iconFilename;
        /// <summary>
        /// Nullable so that "not set" can be told apart from 0; Build substitutes 0 when it is
        /// null.
        /// </summary>
        private int? _iconIndex;
        private string _workingDirectory;
        /// <summary>
        /// Starts as Normal from the constructor and is written to the link as its integer value.
        /// </summary>
        private WindowStyle _windowStyle;
        /// <summary>
        /// Used only to ensure the link's folder exists; the empty link file itself is written
        /// through File directly.
        /// </summary>
        private readonly IFileSystem _fileSystem;

        /// <summary>
        /// Builder of shortcut link (.lnk) files
        /// </summary>
        /// <remarks>
        /// Based on Shell32.dll.
        /// Requires reference to Shell32.dll
        /// </remarks>
        public ShortcutBuilder()
            : this(FileSystem.Default)
        {
        }

        /// <summary>
        /// Builder of shortcut link (.lnk) files
        /// </summary>
        /// <remarks>
        /// Based on Shell32.dll.
        /// Requires reference to Shell32.dll
        /// </remarks>
        internal ShortcutBuilder(IFileSystem fileSystem)
        {
            // Rejecting null here makes the failure show at construction rather than later inside
            // Build's wrapped exception.
            if (fileSystem == null)
                throw new ArgumentNullException(nameof(fileSystem));
            _fileSystem = fileSystem;
            _windowStyle = WindowStyle.Normal;
        }

        /// <summary>
        /// Recomputed on every read, so it reflects the latest With calls. Example: target
        /// "C:\Apps\tool.exe", no name, folder "D:\Links" gives "D:\Links\tool.exe.lnk"; a name
        /// "Tool.LNK" is kept as is because the suffix check ignores case; with neither name nor
        /// target the result is ".lnk".
        /// </summary>
        private string LinkLocation
        {
            get
            {
                string linkname = this._linkName
                    ?? (this._targetPath != null ? Path.GetFileName(this._targetPath) : "");
                if (!linkname.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
                    linkname += ".lnk";
                if (this._linkFolder != null)
                    linkname = Path.Combine(this._linkFolder, linkname);

                return linkname;
            }
        }

        /// <summary>
        /// The only public way to reach the With methods and Build, since those are implemented
        /// explicitly on the interface.
        /// </summary>
        public IShortcutBuilder CreateLinkFor(string targetPath)
        {
            this._targetPath = targetPath;
            return this;
        }

        IShortcutBuilder IShortcutBuilder.WithLinkName(string linkName)
        {
            this._linkName = linkName;
            return this;
        }

        IShortcutBuilder IShortcutBuilder.WithArguments(string arguments)
        {
            this._arguments = arguments;
            return this;
        }

        IShortcutBuilder IShortcutBuilder.WithLinkDescription(string linkDescription)
        {
            this._linkDescription = linkDescription;
            return this;
        }

        IShortcutBuilder IShortcutBuilder.WithLinkFolder(string linkFolder)
        {
            this._linkFolder = linkFolder;
            return this;
        }

        /// <summary>
        /// The special folder is resolved to a path at once, so the stored value is an ordinary
        /// folder string like the other overload's.
        /// </summary>
        IShortcutBuilder IShortcutBuilder.WithLinkFolder(Environment.SpecialFolder linkFolder)
        {
            this._linkFolder = Environment.GetFolderPath(linkFolder);
            return this;
        }

        IShortcutBuilder IShortcutBuilder.WithIconFilename(string iconFilename)
        {
            this._iconFilename = iconFilename;
            return this;
        }

        IShortcutBuilder IShortcutBuilder.WithIconIndex(int iconIndex)
        {
            this._iconIndex = iconIndex;
            return this;
        }

        IShortcutBuilder IShortcutBuilder.WithWorkingDirectory(string workingDirectory)
        {
            this._workingDirectory = workingDirectory;
            return this;
        }

        IShortcutBuilder IShortcutBuilder.WithWindowStyle(WindowStyle windowStyle)
        {
            _windowStyle = windowStyle;
            return this;
        }

        string IShortcutBuilder.Build()
        {
            // Checked outside the try so a missing target is not wrapped in ShortcutException.
            if (this._targetPath == null)
                throw new NullReferenceException("Target path not specified");

            try
            {
                // The full path is taken so that a bare or relative link name still yields a real
                // folder for EnsureDirectory and for the Shell namespace.
                var fullLinkLocation = Path.GetFullPath(LinkLocation);
                var folder = Path.GetDirectoryName(fullLinkLocation);
                _fileSystem.EnsureDirectory(folder);
                // The Shell folder can only return an item for a file that exists, so an empty
                // file is written first; an existing file at that path is replaced.
                File.WriteAllBytes(LinkLocation, new Byte[0]);

                // GetLink on the folder item gives a link object that Save then writes back over
                // the empty file.
                dynamic link = GetShell32Folder(folder).Items().Item(Path.GetFileName(LinkLocation)).GetLink;
                link.Path = this._targetPath;
                link.Arguments = this._arguments;
                link.Description = this._linkDescription;
                // The icon file and its index are passed separately; with no icon file the target
                // itself is used, and with no index 0 is used.
                link.SetIconLocation(this._iconFilename ?? this._targetPath, this._iconIndex ?? 0);
                link.WorkingDirectory = this._workingDirectory;
                // The Shell link expects the show command as a plain integer, hence the cast of
                // the enum.
                link.ShowCommand = (Int32)this._windowStyle;
                link.Save(this.LinkLocation);

                // Returned as computed by LinkLocation, so it stays relative when no folder was
                // given.
                return this.LinkLocation;
            }
            catch (Exception e)
            {
                throw new ShortcutException($"Failed to create shortcut link for '{this._targetPath}'", e);
            }
        }

        /// <summary>
        /// Uses late binding: a new Shell.Application instance is created on each call and its
        /// NameSpace method is invoked for the folder.
        /// </summary>
        private static dynamic GetShell32Folder(string folderPath)
        {
            var shellType = Type.GetTypeFromProgID("Shell.Application");
            object shellInstance = Activator.CreateInstance(shellType);
            return shellType.InvokeMember("NameSpace",
                BindingFlags.InvokeMethod, null, shellInstance, new object[] {folderPath}
            );
        }

        /// <summary>
        /// Loads an existing shortcut through CreateShortcut on the file; the hotkey is taken as
        /// the string that object supplies, unlike GetLinkInfo2, which decodes a numeric hotkey.
        /// </summary>
        public static ShortcutInfo GetLinkInfo(string shorcutFilename)
        {
            if (shorcutFilename == null)
                throw new NullReferenceException("Target path not specified");
            if (!File.Exists(shorcutFilename))
                throw new FileNotFoundException($"File {shorcutFilename} not found", shorcutFilename);

            dynamic shell = Activator.CreateInstance(Type.GetTypeFromCLSID(
                new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"))); //Shell
            dynamic shortcut = shell.CreateShortcut(shorcutFilename);

            string iconLocation = null;
            // IconLocation arrives as one "file,index" string and is split into the two
            // ShortcutInfo fields.
            int iconIndex = GetIconLocation(shortcut.IconLocation, out iconLocation);

            return new ShortcutInfo
            {
                Arguments = shortcut.Arguments,
                Description = shortcut.Description,
                TargetPath = shortcut.TargetPath,
                ShowCommand = (WindowStyle) Enum.ToObject(typeof(WindowStyle), shortcut.WindowStyle),
                WorkingDirectory = shortcut.WorkingDirectory,
                IconFilename = iconLocation,
                IconIndex = iconIndex,
                Hotkey = shortcut.Hotkey,
            };
        }

        /// <summary>
        /// Reads through the same Shell folder route Build uses; argument checks stay outside the
        /// try so they are not wrapped, while any COM failure becomes a ShortcutException.
        /// </summary>
        private static ShortcutInfo GetLinkInfo2(string filename)
        {
            if (filename == null)
                throw new ArgumentNullException(nameof(filename));
            if (!File.Exists(filename))
                throw new FileNotFoundException($"{filename} doesn't exist", filename);

            try
            {
                dynamic link = GetShell32Folder(System.IO.Path.GetDirectoryName(filename))
                    .Items().Item(System.IO.Path.GetFileName(filename)).GetLink;

                string iconLocation;
                // The link object returns the icon index and fills the icon path through the out
                // parameter.
                int iconIndex = link.GetIconLocation(out iconLocation);

                return new ShortcutInfo
                {
                    Arguments = link.Arguments,
                    Description = link.Description,
                    TargetPath = link.Path,
                    ShowCommand = (WindowStyle) Enum.ToObject(typeof(WindowStyle), link.ShowCommand),
                    WorkingDirectory = link.WorkingDirectory,
                    IconFilename = iconLocation,
                    IconIndex = iconIndex,
                    Hotkey = GetHotKey(link.Hotkey),
                };
            }
            catch (Exception e)
            {
                throw new ShortcutException($"Failed to read shortcut data of '{filename}'", e);
            }
        }

        /// <summary>
        /// The hotkey is a 16-bit word: high byte modifier flags, low byte virtual key. Example
        /// 0x0374: high byte 0x03 sets Shift and Ctrl, so the text is "Ctrl+Shift+" followed by the
        /// key name. Convert.ToUInt16 throws OverflowException for values below 0 or above 65535.
        /// </summary>
        private static string GetHotKey(int hotKey)
        {
            var hotKeyData = Convert.ToUInt16(hotKey);

            var modifiers = (byte)(hotKeyData >> 8); //High

            string key = KeyInterop.KeyFromVirtualKey((byte)(hotKeyData & 0xff)).ToString(); //Low

            IEnumerable<string> keyModifiers = GetKeyModifiers(modifiers);

            // Union puts the key after the modifiers and also drops any duplicate strings.
            return String.Join("+", keyModifiers.Union(new[] {key}));
        }

        /// <summary>
        /// Yields names in the fixed order Extended, Alt, Ctrl, Shift; bits above the fourth are
        /// ignored.
        /// </summary>
        private static IEnumerable<string> GetKeyModifiers(byte modifiers)
        {
            // http://msdn.microsoft.com/en-us/library/system.windows.forms.shortcut.aspx
            const byte SCUT_Shift = 1 << 0; // 0b0001;
            const byte SCUT_Ctrl = 1 << 1; // 0b0010;
            const byte SCUT_Alt = 1 << 2; // 0b0100;
            const byte SCUT_Extended = 1 << 3; // 0b1000;

            if ((modifiers & SCUT_Extended) != 0)
                yield return "Extended";
            if ((modifiers & SCUT_Alt) != 0)
                yield return "Alt";
            if ((modifiers & SCUT_Ctrl) != 0)
                yield return "Ctrl";
            if ((modifiers & SCUT_Shift) != 0)
                yield return "Shift";
        }

        /// <summary>
        /// Example: "C:\x\app.dll, 3" gives location "C:\x\app.dll" and index 3; "app.exe" or
        /// "a.dll,abc" give index 0. Null or empty input is passed through as the location with
        /// index 0. Only the text before the first comma becomes the location.
        /// </summary>
        private static int GetIconLocation(string icon, out string iconLocation)
        {
            int iconIndex = 0;
            if (string.IsNullOrEmpty(icon))
            {
                iconLocation = icon;
                return iconIndex;
            }

            var parts = icon.Split(',').Select(x => x.Trim()).ToArray();
            iconLocation = parts[0];
            // A failed TryParse leaves iconIndex at 0, and the fall-through also returns 0.
            if (parts.Length >= 2 && int.TryParse(parts[1], out iconIndex))
                return iconIndex;

            return 0;
        }

        #region Nested type: IShortcutBuilder

        /// <summary>
        /// Fluent steps reached through CreateLinkFor: each With call overwrites one setting and
        /// returns the same builder, and Build writes the link and returns its path.
        /// </summary>
        public interface IShortcutBuilder
        {
            IShortcutBuilder WithLinkName(string linkName);

            IShortcutBuilder WithArguments(string arguments);

            IShortcutBuilder WithLinkDescription(string linkDescription);

            IShortcutBuilder WithLinkFolder(string linkFolder);

            IShortcutBuilder WithLinkFolder(Environment.SpecialFolder linkFolder);

            IShortcutBuilder WithIconFilename(string iconFilename);
            IShortcutBuilder WithIconIndex(int iconIndex);

            IShortcutBuilder WithWorkingDirectory(string workingDirectory);

            IShortcutBuilder WithWindowStyle(WindowStyle windowStyle);

            string Build();
        }

        #endregion
    }
}
