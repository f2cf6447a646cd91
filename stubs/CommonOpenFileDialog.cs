// Stand-in for the WindowsAPICodePack package, which no registry here serves. It holds only the
// folder picker members that AboutMessages calls, and picks the folder with WinForms'
// FolderBrowserDialog.
namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog
    {
        public string InitialDirectory { get; set; }

        /// <summary>
        /// This stand-in always picks a folder.
        /// </summary>
        public bool IsFolderPicker { get; set; }

        /// <summary>
        /// The chosen folder's path once ShowDialog returns Ok.
        /// </summary>
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = InitialDirectory })
            {
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return CommonFileDialogResult.Cancel;
                FileName = dialog.SelectedPath;
                return CommonFileDialogResult.Ok;
            }
        }
    }
}
