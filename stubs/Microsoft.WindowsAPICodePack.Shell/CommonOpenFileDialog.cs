// Stand-in for the Windows API Code Pack (Microsoft.WindowsAPICodePack.Dialogs), not the real library.
namespace Microsoft.WindowsAPICodePack.Dialogs
{
    using System.Windows.Forms;

    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
    }

    /// <summary>
    /// Shows the Windows Forms folder browser (IsFolderPicker) or file-open dialog. Options that those dialogs do
    /// not have are kept but not applied.
    /// </summary>
    public class CommonOpenFileDialog
    {
        public string Title { get; set; }

        public bool IsFolderPicker { get; set; }

        public string InitialDirectory { get; set; }

        public string DefaultDirectory { get; set; }

        public bool AddToMostRecentlyUsedList { get; set; }

        public bool AllowNonFileSystemItems { get; set; }

        public bool EnsureFileExists { get; set; }

        public bool EnsurePathExists { get; set; }

        public bool EnsureReadOnly { get; set; }

        public bool EnsureValidNames { get; set; }

        public bool Multiselect { get; set; }

        public bool ShowPlacesList { get; set; }

        /// <summary>
        /// Before a successful ShowDialog this is null here. The Code Pack's FileName throws
        /// InvalidOperationException instead.
        /// </summary>
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                using (var dialog = new FolderBrowserDialog { Description = Title, SelectedPath = InitialDirectory ?? DefaultDirectory ?? string.Empty })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return CommonFileDialogResult.Cancel;
                    }

                    FileName = dialog.SelectedPath;
                    return CommonFileDialogResult.Ok;
                }
            }

            using (var dialog = new OpenFileDialog
            {
                Title = Title,
                InitialDirectory = InitialDirectory ?? DefaultDirectory,
                CheckFileExists = EnsureFileExists,
                CheckPathExists = EnsurePathExists,
                ReadOnlyChecked = EnsureReadOnly,
                ValidateNames = EnsureValidNames,
                Multiselect = Multiselect,
                AddExtension = false,
            })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return CommonFileDialogResult.Cancel;
                }

                FileName = dialog.FileName;
                return CommonFileDialogResult.Ok;
            }
        }
    }
}
