/*
 * Provides the user's standard folder paths as static read-only strings, plus enums that name
 * button sets, file dialog modes and window results.
 */
namespace DialogForWPF
{
    public class SpecialFolder
    {
        /// <summary>
        /// These are read from the environment once, when the class is first used, so a folder that
        /// moves while the program runs keeps its old path here.
        /// </summary>
        public static readonly string DocmentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
        public static readonly string DesktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
        public static readonly string PicturesPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
        public static readonly string VideosPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyVideos);
        public static readonly string MusicPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic);
    }

    public enum ButtonType
    {
        NONE,
        OK,
        OKCancel,
        YesNo,
        YesNoCancel,
        RetryCancel,
        AbortRetryIgnore
    }
    public enum FileDialogMode
    {
        SingleOpenMode,
        MultiOpenMode,
        WriteMode,
        FolderMode,
        MultiFolderMode
    }
    public enum WindowResult
    {
        OK,
        Cancel,
        Yes,
        No,
        Abort,
        Ignore,
        Retry,
        /// <summary>
        /// None comes last here, while ButtonType puts NONE first, so the numeric values of the two
        /// enums do not line up.
        /// </summary>
        None
    }
}
