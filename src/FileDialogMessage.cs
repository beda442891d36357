/*
 * Holds the fixed Japanese texts for a file dialog as string constants: captions for message
 * levels, labels for paths and input boxes, and messages for selecting, creating, deleting,
 * renaming, copying and cutting or moving files and folders. Members ending in FORMAT are
 * composite format strings with a {0} placeholder, and sometimes {1}, to be filled by
 * string.Format. The class has no access modifier, so it is internal, and each const value is
 * compiled into the code that reads it.
 */
namespace DialogForWPF
{
    class FileDialogMessage
    {
        /// <summary>
        /// Short caption texts for message levels; they hold no placeholders, so they can be used
        /// as they are.
        /// </summary>
        public const string NOTIF = "通知";
        public const string CAUTION = "注意";
        public const string WARNING = "警告";
        public const string ERROR = "エラー";
        public const string CONFIR = "確認";

        public const string NOW_DIRECTORY = "現在のディレクトリ";
        public const string SELECTED_FILE_PATH = "選択ファイルのpath";
        public const string SELECTED_FOLDER_PATH = "選択フォルダーのpath";
        public const string INPUT_NEW_FOLDERNAME = "新規フォルダー名を入力";
        public const string INPUT_RENAME_FILENAME = "新しいファイル名を入力";
        public const string INPUT_RENAME_FOLDERNAME = "新しいフォルダー名を入力";

        public const string CANNOT_SELECT_FILE_WHEN_MULTI = "複数フォルダー選択モードではファイルを選択できません";
        public const string CANNOT_SELECT_FOLDER_WHEN_MULTI = "複数ファイル選択モードではフォルダーを選択できません";
        public const string DIDNT_SELECT_FILE = "ファイルが選択されていません";
        public const string SELECT_FOLDER = "フォルダーが選択されています";
        public const string DIDNT_SELECT_FOLDER = "フォルダーが選択されていません";
        public const string SELECT_FILE = "ファイルが選択されています";
        public const string DIDNT_SELECT_DIRECTORY = "ディレクトリを選択されていません";

        public const string NAME_IS_EMPTY = "ファイル名が空です";
        public const string EXTENSION_ERROR = "拡張子が違います";
        /// <summary>
        /// Ends in a question, while OBJ_UPDATE asks the same question for a name that may be a
        /// file or a folder.
        /// </summary>
        public const string FILE_UPDATE = "ファイルがすでに存在します 上書きしますか？";
        public const string OBJ_UPDATE = "ファイル（フォルダー）がすでに存在します 上書きしますか？";
        public const string CREATE_FOLDER_ERROR = "フォルダーの作成に失敗しました";

        public const string DIDNT_FIND_CURRENTDIRECTORY = "現在のディレクトリが存在しません";

        public const string DIDNT_SELECT_OBJ = "ファイル（フォルダー）が選択されていません";
        public const string CANT_DELETE_USUALFILE = "恒常ファイルは削除できません";
        public const string CANT_DELETE_USUALFOLDER = "恒常フォルダーは削除できません";
        public const string CANT_DELETE_FAVFILE = "お気に入りファイルは削除できません";
        public const string CANT_DELETE_FAVFOLDER = "お気に入りフォルダーは削除できません";
        public const string DELETE_FILEERROR = "ファイルの削除に失敗しました";
        public const string DELETE_FOLDERERROR = "フォルダーの削除に失敗しました";

        public const string CANT_RENAME_USUALFILE = "恒常ファイルの名前は変更できません";
        public const string CANT_RENAME_USUALFOLDER = "恒常フォルダーの名前は変更できません";
        public const string CANT_RENAME_FILE_C = "現在のディレクトリに存在しないファイルは名前を変更できません";
        public const string CANT_RENAME_FOLDER_C = "現在のディレクトリに存在しないフォルダーは名前を変更できません";
        public const string RENAME_FILE_ERROR = "ファイルの名前変更に失敗しました";
        public const string RENAME_FOLDER_ERROR = "フォルダーの名前変更に失敗しました";

        public const string DIDNT_SELECT_COPYOBJ = "コピー元のファイル（フォルダー）が選択されていません";
        public const string DIDNT_SELECT_KROBJ = "切り取り元のファイル（フォルダー）が選択されていません";
        public const string COPY_FILEERROR = "ファイルのコピーに失敗しました";
        public const string COPY_FOLDERERROR = "フォルダーのコピーに失敗しました";
        public const string KR_FILEERROR = "ファイルの移動に失敗しました";
        public const string KR_FOLDERERROR = "フォルダーの移動に失敗しました";
        public const string ANCHOR_CHANGE_MESSAGE = "選択が解除されているデータがありますが変更を反映させますか？";
        /// <summary>
        /// {0} takes the largest number of favorites allowed; string.Format calls ToString on it,
        /// so an int such as 10 can be passed directly.
        /// </summary>
        public const string FAVORITE_NUM_FORMAT = "お気に入りに登録できるのは{0}件までです";
        //パス
        public const string CANNOT_ACCESS_FORMAT = "\"{0}\"にアクセスできません";
        public const string DIDNT_FIND_FILE_FORMAT = "\"{0}\"のファイルが存在しません";
        public const string DIDNT_FIND_FOLDER_FORMAT = "\"{0}\"のフォルダーが存在しません";
        /// <summary>
        /// Starts with a space and contains \n, so the message breaks onto a second line right
        /// after the quoted name.
        /// </summary>
        public const string REMOVE_FAVORITE_FORMAT = " \"{0}\"を\nお気に入りから外しますか？";

        /// <summary>
        /// Joins two parts with one backslash, because \\ is the C# escape for it; e.g. {0}=C:\data
        /// and {1}=a.txt gives C:\data\a.txt. The parts are not checked, so a {0} that already ends
        /// in a backslash yields two.
        /// </summary>
        public const string PATH_FORMAT = "{0}\\{1}";
        public const string CREATE_PATH_FORMAT = "\"{0}\"を作成します";
        public const string OUTPUT_PATH_FORMAT = "\"{0}\"を出力しました";
        public const string ALREADY_FORMAT = "\"{0}\"はすでに存在します";
        public const string DELETE_CONF_FORMAT = "\"{0}\"を削除しますか？";
        public const string DELETE_FORMAT = "\"{0}\"を削除しました";
        public const string DIDNT_FIND_SELECTEDFORMAT = "選択ファイル\"{0}\"が存在しません";

        /// <summary>
        /// Takes two arguments in order: {0} is the current name and {1} the new one; the name
        /// label sits inside the first pair of quotes together with {0}.
        /// </summary>
        public const string RENAME_FILE_FORMAT = "\"ファイル名{0}\"を\"{1}\"にを変更します";
        public const string RENAME_FOLDER_FORMAT = "\"フォルダー名{0}\"を\"{1}\"にを変更します";

        public const string COPY_PATH_FORMAT = "\"{0}\"をコピーしました";
        public const string KIRITORI_PATH_FORMAT = "\"{0}\"を切り取りました";

        /// <summary>
        /// The four variants split copy source from cut source and file from folder; each takes the
        /// missing path as {0}.
        /// </summary>
        public const string DIDNT_FIND_COPYFILE_FORMAT = "コピー元のファイル\"{0}\"が存在しません";
        public const string DIDNT_FIND_COPYFOLDER_FORMAT = "コピー元のフォルダー\"{0}\"が存在しません";
        public const string DIDNT_FIND_KRFILE_FORMAT = "切り取り元のファイル\"{0}\"が存在しません";
        public const string DIDNT_FIND_KRFOLDER_FORMAT = "切り取り元のフォルダー\"{0}\"が存在しません";

        /// <summary>
        /// {0} comes first, followed by one space and the question.
        /// </summary>
        public const string END_FORMAT = "{0} 選択を終了しますか？";
    }
}
