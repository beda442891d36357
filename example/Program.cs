using System;
using System.Windows;
using DialogForWPF;

namespace Example
{
    /// <summary>
    /// Opens the three dialogs as a calling program would: the first argument names the
    /// FileDialogMode (SingleOpenMode when there is none).
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // The dialogs are shown one after another without Run, so closing one must not end the application.
            new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };

            // FileDialogのタイトルを入力
            InputDialog input_dialog = new InputDialog { WindowTitle = "FileDialog title", ContentText = "FileDialog" };
            string title = input_dialog.ShowDialog() == true && input_dialog.Result == WindowResult.OK ? input_dialog.ContentText : "FileDialog";

            FileDialogMode mode = args.Length > 0 ? Enum.Parse<FileDialogMode>(args[0]) : FileDialogMode.SingleOpenMode;
            FileDialog file_dialog = new FileDialog(mode);
            file_dialog.AddUsualPath(SpecialFolder.DocmentsPath, SpecialFolder.DesktopPath, SpecialFolder.PicturesPath, SpecialFolder.VideosPath, SpecialFolder.MusicPath);
            file_dialog.AddExtensions(("テキスト ( .txt )", ".txt"));
            file_dialog.WindowTitle = title;
            file_dialog.CurrentDirectory = SpecialFolder.DocmentsPath;

            // 選択したパスを1行ずつ表示
            if (file_dialog.ShowDialog() == true)
            {
                MessageDialog message_dialog = new MessageDialog(ButtonType.OK)
                {
                    WindowTitle = "SelectedPaths",
                    ContentText = string.Join(Environment.NewLine, file_dialog.SelectedPaths)
                };
                message_dialog.ShowDialog();
            }
        }
    }
}
