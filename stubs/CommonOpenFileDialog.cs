// Stand-in for the Windows API Code Pack's folder dialog, which no served package provides.
// It holds only the members FrmMain uses and hands the real work on to WPF's own folder
// picker, Microsoft.Win32.OpenFolderDialog.
using System;
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog
    {
        public String Title { get; set; }
        public Boolean IsFolderPicker { get; set; }
        public Boolean AddToMostRecentlyUsedList { get; set; }
        public Boolean AllowNonFileSystemItems { get; set; }
        public Boolean EnsureFileExists { get; set; }
        public Boolean EnsurePathExists { get; set; }
        public Boolean EnsureReadOnly { get; set; }
        public Boolean EnsureValidNames { get; set; }
        public Boolean Multiselect { get; set; }
        public Boolean ShowPlacesList { get; set; }
        public String DefaultDirectory { get; set; }
        public String InitialDirectory { get; set; }
        public String FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            OpenFolderDialog dlg = new OpenFolderDialog
            {
                Title = Title,
                InitialDirectory = InitialDirectory,
                DefaultDirectory = DefaultDirectory,
                Multiselect = Multiselect,
                AddToRecent = AddToMostRecentlyUsedList,
                ValidateNames = EnsureValidNames
            };
            if (dlg.ShowDialog() != true)
                return CommonFileDialogResult.Cancel;
            FileName = dlg.FolderName;
            return CommonFileDialogResult.Ok;
        }
    }
}
