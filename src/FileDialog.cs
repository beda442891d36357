/*
 * Provides a WPF window that picks files or folders in one of five modes: single open, folder,
 * write, multi open and multi folder. It also handles new folders, rename, delete to the recycle
 * bin, copy, cut and paste, and image preview. Setting CurrentDirectory is the central path. It
 * reloads the listing through ObjectPath.GetFiles, filters it by the extension combo, relinks rows
 * to the shared favorite, usual and anchor objects in SharePaths, rebinds the grids and clears the
 * selection. Selection, favorite and anchor flags live on ObjectPath instances, so one shared
 * instance shows the same state in every grid. Callers configure the dialog through properties and
 * the Add methods before showing it. control_Loaded then positions the window and applies the
 * mode, and the OK handler fills SelectedPaths.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.VisualBasic.FileIO;

namespace DialogForWPF
{
    /// <summary>
    /// FileDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class FileDialog : Window
    {
        /// <summary>
        /// Alpha value from 0 to 255. It is set by the color constructor and passed to every child
        /// dialog that ShowMessage, CreateInputDialog and CreateYesNoDialog build, so their
        /// translucency matches this window.
        /// </summary>
        private byte opacity = 255;

        /// <summary>
        /// Copied into TitleLabel only in control_Loaded. Changing WindowTitle after the window has
        /// loaded does not update the label.
        /// </summary>
        private string window_title = "FileDialog";

        /// <summary>
        /// Stored without a trailing separator because the setter trims it, and other code appends
        /// a separator plus a name to build child paths. It stays empty until CurrentDirectory
        /// succeeds once, and the WriteMode branch of btnOK_Click checks for that.
        /// </summary>
        private string current_directory = "";

        // データグリッド用
        private ObservableCollection<ObjectPath> paths = new ObservableCollection<ObjectPath>();
        /// <summary>
        /// Fixed entries added by AddUsualPath and bound to SubDataGrid1. ChangeName and DeleteFile
        /// refuse any item whose path is in this list.
        /// </summary>
        private ObservableCollection<ObjectPath> usual_paths = new ObservableCollection<ObjectPath>();
        /// <summary>
        /// Favorite entries bound to SubDataGrid2. The favorite_max cap is checked in
        /// MainStarClick; AddFavoritePath and ClickFavoriteCurrentDirectory add without checking
        /// it.
        /// </summary>
        private ObservableCollection<ObjectPath> favorite_paths = new ObservableCollection<ObjectPath>();

        // 拡張子
        private SortedDictionary<string, string> extensions = new SortedDictionary<string, string>{
                            {wild_selector, wild_card}
        };

        /// <summary>
        /// Value of the built-in entry. When it is selected, FilterExtension keeps files whose
        /// extension equals any value in the dictionary. In WriteMode the typed name must then
        /// carry one of those values.
        /// </summary>
        const string wild_card = "*";
        /// <summary>
        /// Display key of the built-in entry. The dictionary keeps its keys sorted, and
        /// SetExtensions picks the combo item by index 0 or 1 of that order.
        /// </summary>
        const string wild_selector = "( * )";

        // 選択したパス
        private List<string> selected_paths = new List<string>();

        // アンカーのデータ
        private ObservableCollection<ObjectPath> anchor_paths = new ObservableCollection<ObjectPath>();

        // ファイル（フォルダー）操作用のモード
        bool copy_mode = true;
        /// <summary>
        /// Set only through the write-only SafeMode property. When true, control_Loaded hides the
        /// edit and move button areas, so delete, rename and paste are not offered.
        /// </summary>
        bool safe_mode;

        // フォルダー相互移動用
        List<string> movement_log = new List<string>();

        /// <summary>
        /// Dialog mode, chosen by the constructor overloads. With the parameterless constructor it
        /// keeps the enum's default value.
        /// </summary>
        FileDialogMode fm;

        /// <summary>
        /// Checked only when starring a row in MainStarClick. For example, with 20 favorites
        /// already stored, a further star click sets the row's Favorite back to false and shows the
        /// limit message.
        /// </summary>
        const int favorite_max = 20;

        /// <summary>
        /// The single focused item. Many handlers read it directly, but writes go through
        /// SelectedPath so that the name field and the preview follow the change.
        /// </summary>
        private ObjectPath selected_path;

        /// <summary>
        /// Source recorded by CopyFile or CopyFileX and consumed by PasteFile. It holds the
        /// ObjectPath object rather than a string, so a later rename that updates its Path changes
        /// what gets pasted.
        /// </summary>
        private ObjectPath copy_path;

        // Label選択用
        private ObjectPath SelectedPath
        {
            get => selected_path;
            set
            {
                // Clearing the selection first resets the Selected flags, which ChangeUnselectAll
                // does only in the single-choice modes. The new value is stored before
                // ShowSelectedPath runs, because that method reads the field.
                if (value is null)
                {
                    ChangeUnselectAll();
                }
                selected_path = value;
                ShowSelectedPath();
            }
        }

        /// <summary>
        /// Used only in control_Loaded to place the dialog relative to this window. When it is
        /// null, the dialog is centered on the work area instead.
        /// </summary>
        private Window FOwnerWindow;

        /// <summary>
        /// Pixel offset added to the computed Left in every placement branch of control_Loaded.
        /// </summary>
        private int FLeftOffset;

        /// <summary>
        /// Pixel offset added to the computed Top in every placement branch of control_Loaded.
        /// </summary>
        private int FTopOffset;

        /// <summary>
        /// MainBorder's bounds in window coordinates, measured once in control_Loaded after layout.
        /// MoveMouseAction releases the preview when the pointer moves outside these bounds while
        /// nothing is selected.
        /// </summary>
        private double main_left;

        private double main_top;

        private double main_right;

        private double main_down;

        public bool SafeMode
        {
            set => safe_mode = value;
        }

        /// <summary>
        /// btnOK_Click replaces this list with a new one on every click. Read it after ShowDialog
        /// returns instead of keeping a reference taken earlier.
        /// </summary>
        public List<string> SelectedPaths => selected_paths;

        /// <summary>
        /// Builds a fresh list of path strings on each call, so the caller can store the favorites.
        /// Changing the returned list does not affect the dialog.
        /// </summary>
        public List<string> FavoritePaths => new List<string>(favorite_paths.Select(x => x.Path));

        public string WindowTitle
        {
            get => window_title;
            set => window_title = value;
        }

        public Window OwnerWindow
        {
            get => FOwnerWindow;
            set => FOwnerWindow = value;
        }

        public int LeftOffset
        {
            get => FLeftOffset;
            set => FLeftOffset = value;
        }

        public int TopOffset
        {
            get => FTopOffset;
            set => FTopOffset = value;
        }

        public string CurrentDirectory
        {
            get => current_directory;
            set
            {
                string tmp = value;
                // A value with no separator at all, such as a bare drive name like "C:", gets one
                // appended. That makes it name the drive root rather than the process's current
                // directory on that drive.
                if (!tmp.Contains(System.IO.Path.DirectorySeparatorChar))
                {
                    tmp += System.IO.Path.DirectorySeparatorChar;
                }
                // If the folder is missing, or listing it throws, both paths and current_directory
                // keep their previous values. The remaining steps then redraw the old listing.
                if (ObjectPath.DirectoryExists(tmp))
                {
                    try
                    {
                        // GetFiles may throw, for example on a folder the user may not read.
                        // current_directory is assigned after it, so it changes only when the
                        // listing succeeded.
                        paths = new ObservableCollection<ObjectPath>(ObjectPath.GetFiles(tmp));
                        current_directory = tmp;
                    }
                    catch
                    {
                        ShowAccessError(tmp);
                    }
                }
                else
                {
                    ShowDirectoryError(tmp);
                }
                // Drops any preview image before the grids are rebuilt for the new folder.
                DoHidden();
                // Removes the trailing separator, so a root such as "C:\" becomes "C:". That is
                // why the separator check above must restore it when this value is fed back in, as
                // ReloadDirectory, ChangedExtension and the file operations do.
                current_directory = current_directory.TrimEnd(System.IO.Path.DirectorySeparatorChar);
                // Only the very first successful or failed set seeds the history. Later moves go
                // through AddMovementLog, so movement_index 0 always refers to this entry.
                if (movement_log.Count == 0)
                {
                    movement_log.Add(current_directory);
                }
                // If the anchor panel is open, this switches back to the folder view, possibly
                // asking about anchors that were unchecked.
                CloseAnchor();
                CurrentPathText.Text = current_directory;
                // Moves the caret to the end and scrolls there, so the deepest folder name stays
                // visible in a long path.
                CurrentPathText.CaretIndex = CurrentPathText.Text.Length;
                System.Windows.Rect rect = CurrentPathText.GetRectFromCharacterIndex(CurrentPathText.CaretIndex);
                CurrentPathText.ScrollToHorizontalOffset(rect.Right);
                // Filters, relinks and binds the new listing. It must run before the selection is
                // cleared, so that the cleared flags land on the objects the grids now show.
                SettingDataGrid();
                SelectedPath = null;
            }
        }
        bool set_mouse_position;
        public bool SetMousePosition
        {
            get => set_mouse_position;
            set => set_mouse_position = value;
        }

        /// <summary>
        /// Replacing the whole dictionary removes the built-in wildcard entry unless the caller
        /// includes it. Keys are what the combo shows; values are compared with
        /// ObjectPath.Extension.
        /// </summary>
        public SortedDictionary<string,string> Extensions
        {
            get => extensions;
            set => extensions = value;
        }

        /// <summary>
        /// Each string becomes a new ObjectPath created with false. Duplicate paths are not
        /// checked, and SharePaths later lets favorites and listing rows share these objects.
        /// </summary>
        public void AddUsualPath(params string[] paths)
        {
            foreach (string p in paths)
            {
                usual_paths.Add(new ObjectPath(p, false));
            }
        }

        /// <summary>
        /// Each string becomes a new ObjectPath created with true. SharePaths later swaps in the
        /// matching usual-path object when one has the same path.
        /// </summary>
        public void AddFavoritePath(params string[] paths)
        {
            foreach (string p in paths)
            {
                favorite_paths.Add(new ObjectPath(p, true));
            }
        }

        /// <summary>
        /// Waits 100 ms and then, on the UI thread, starts a drag only if the left button is still
        /// down, so a quick click on a label is not turned into a window drag. After DragMove
        /// returns on release, a synthetic MouseLeftButtonUp built from the original event is
        /// raised on this window.
        /// </summary>
        private void SafeDragMoveCall(MouseEventArgs e)
        {
            Task.Delay(100).ContinueWith(_ =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (Mouse.LeftButton == MouseButtonState.Pressed)
                    {
                        DragMove();
                        var fake_args = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left);
                        fake_args.RoutedEvent = MouseLeftButtonUpEvent;
                        RaiseEvent(fake_args);
                    }
                }));
            });
        }

        /// <summary>
        /// Task.Run only hops off the UI thread; the work is marshalled straight back through the
        /// Dispatcher. With no selection, a pointer outside the MainBorder bounds releases the
        /// hover preview.
        /// </summary>
        private void MoveMouseAction(MouseEventArgs e)
        {
            Task.Run(() =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (selected_path is null)
                    {
                        Point p = e.GetPosition(this);
                        if (p.X < main_left || p.X >= main_right || p.Y < main_top || p.Y >= main_down)
                        {
                            // 画像の解放
                            ReleaseImage();
                        }
                    }
                }));
            });
        }

        // データの一貫性のためのメソッド
        private void SharePaths()
        {
            // Makes the listing, favorites and usual paths share ObjectPath instances matched by
            // Path, so a Favorite, Selected or Anchor change on one row shows in every grid.
            // Favorites whose path matches a usual entry are first replaced by that usual object
            // and marked Favorite.
            int favorite_count = favorite_paths.Count;
            int path_count = paths.Count;
            // Usual entries not yet claimed by a favorite. A matched usual object is removed here,
            // so it is not handed to a second favorite entry.
            List<ObjectPath> usuals = new List<ObjectPath>(usual_paths);
            // Pool of shared objects for the listing pass. It starts with the usual paths and
            // gains each favorite not already in it.
            List<ObjectPath> all = new List<ObjectPath>(usual_paths);
            // お気に入りフォルダー
            for (int i = 0; i < favorite_count; i++)
            {
                foreach (ObjectPath up in usuals)
                {
                    if (favorite_paths[i].Path == up.Path)
                    {
                        favorite_paths[i] = up;
                        break;
                    }
                }
                favorite_paths[i].Favorite = true;
                usuals.Remove(favorite_paths[i]);
                if (!all.Contains(favorite_paths[i]))
                {
                    all.Add(favorite_paths[i]);
                }
            }
            // 現在のフォルダー
            for (int i = 0; i < path_count; i++)
            {
                // アンカー
                foreach (ObjectPath ap in anchor_paths)
                {
                    if (paths[i].Path == ap.Path)
                    {
                        paths[i] = ap;
                        break;
                    }
                }
                // お気に入りと恒常
                foreach (ObjectPath op in all)
                {
                    if (paths[i].Path == op.Path)
                    {
                        paths[i] = op;
                        break;
                    }
                }
                // Removes the object substituted into this row from the pool, so later rows scan a
                // shorter list. If the row kept its own object, nothing is removed.
                all.Remove(paths[i]);
            }
        }

        // お気に入りと恒常フォルダーをマージするメソッド
        private List<ObjectPath> MergePaths()
        {
            // Unions the listing, favorites and usual paths, skipping any object already in the
            // result. For example, after SharePaths a folder that is both listed and a favorite
            // shares one instance and appears once. Callers use the result to set or clear
            // Selected across all grids.
            List<ObjectPath> ans = new List<ObjectPath>(paths);
            foreach (ObjectPath x in favorite_paths)
            {
                if (!ans.Contains(x))
                {
                    ans.Add(x);
                }
            }
            foreach (ObjectPath x in usual_paths)
            {
                if (!ans.Contains(x))
                {
                    ans.Add(x);
                }
            }
            return ans;
        }

        /// <summary>
        /// Hooks the whole window: a left-button press may start a delayed drag, and any mouse move
        /// may release the hover preview.
        /// </summary>
        public FileDialog()
        {
            InitializeComponent();
            MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                SafeDragMoveCall(e);
            };
            MouseMove += (object sender, MouseEventArgs e) =>
            {
                MoveMouseAction(e);
            };
        }

        /// <summary>
        /// Mode-only overload. Colors stay as defined by the window's resources, which the child
        /// dialog builders read as Brush3 and Brush2.
        /// </summary>
        public FileDialog(FileDialogMode fm) : this()
        {
            this.fm = fm;
        }

        /// <summary>
        /// Resource names and colors cross over: Brush3 is solid color1, Brush1 is color1 with the
        /// given alpha, and Brush2 is color2. For example, opacity 128 gives a background of color1
        /// at about half alpha while the title bar stays fully opaque color1.
        /// </summary>
        public FileDialog(Color color1, Color color2, byte opacity = 255) : this()
        {
            SolidColorBrush brush1 = new SolidColorBrush(color1);
            SolidColorBrush brush2 = new SolidColorBrush(color2);
            SolidColorBrush brush3 = new SolidColorBrush(Color.FromArgb(opacity, color1.R, color1.G, color1.B));
            Resources["Brush3"] = brush1;
            Resources["Brush2"] = brush2;
            Resources["Brush1"] = brush3;
            this.Background = brush3;
            this.opacity = opacity;
            this.BorderBrush = brush2;
            this.WindowTop.Background = brush1;
            this.TitleLabel.Foreground = brush2;
            this.CloseButton.Foreground = brush2;
        }

        /// <summary>
        /// Applies the colors through the chained constructor, then the mode.
        /// </summary>
        public FileDialog(FileDialogMode fm, Color color1, Color color2, byte opacity = 255) : this(color1, color2, opacity)
        {
            this.fm = fm;
        }

        /// <summary>
        /// Item1 becomes the key shown in the combo and Item2 the extension value.
        /// SortedDictionary.Add throws ArgumentException on a duplicate key, including a repeat of
        /// the built-in "( * )".
        /// </summary>
        public void AddExtensions(params (string, string)[] extensions)
        {
            foreach ((string, string) extension in extensions)
            {
                this.extensions.Add(extension.Item1, extension.Item2);
            }
        }
        
        public void FilterExtension()
        {
            // If SetExtensions has not yet filled the combo, or it yields no string, file modes
            // filter nothing. control_Loaded calls SettingDataGrid again after filling the combo.
            // Each call narrows the current paths further; only the CurrentDirectory setter
            // rebuilds it from disk.
            string? extension = ExtensionsCombo.SelectedValue as string;
            if (fm == FileDialogMode.FolderMode || fm == FileDialogMode.MultiFolderMode)
            {
                // Folder modes drop every file row whatever the combo shows.
                paths = new ObservableCollection<ObjectPath>(paths.Where(x => !x.IsFile));
            }
            else if (extension != null)
            {
                // Only the built-in entry exists, so there is nothing to filter by.
                if (extensions.Count == 1)
                {
                    return;
                }
                // The wildcard keeps folders plus files whose extension equals any dictionary
                // value. Folders stay so the user can still navigate.
                if (extension == wild_card)
                {
                    List<string> exs = new List<string>(extensions.Values);
                    List<ObjectPath> tmp = new List<ObjectPath>();
                    foreach (ObjectPath path in paths)
                    {
                        if (!path.IsFile)
                        {
                            tmp.Add(path);
                        }
                        else if (exs.Any(x => x == path.Extension))
                        {
                            tmp.Add(path);
                        }
                    }
                    paths = new ObservableCollection<ObjectPath>(tmp);
                    return;
                }
                // A concrete choice keeps folders plus files with exactly that extension.
                paths = new ObservableCollection<ObjectPath>(paths.Where(x => x.Extension == extension || !x.IsFile));
            }
        }

        // DataGrid用
        public void SettingDataGrid()
        {
            // The order matters: filtering first lets SharePaths relink only the rows that stay,
            // and SetDataGridData must then bind the new paths collection that filtering produced.
            FilterExtension();
            SharePaths();
            SetDataGridData();
        }

        private void control_Loaded(object sender, RoutedEventArgs e)
        {

            TitleLabel.Content = window_title;
            // Mouse placement centers the dialog on the pointer. For example, with the owner's
            // Left at 100, pointer X at 250 and Width 400, Left becomes 100 + 250 − 200 = 150.
            if (FOwnerWindow != null && set_mouse_position)
            {
                Point p = Mouse.GetPosition(FOwnerWindow);
                Left = FOwnerWindow.Left + FLeftOffset + p.X - (Width / 2);
                Top = FOwnerWindow.Top + FTopOffset + p.Y - (Height / 2);
            }
            else if (FOwnerWindow != null)
            {
                // Owner placement centers on the owner. For example, with the owner at Left 100
                // and Width 800 and the dialog Width 400, Left becomes (800 − 400) / 2 + 100 =
                // 300, plus any offset.
                Left = (FOwnerWindow.Width - Width) / 2 + FLeftOffset + FOwnerWindow.Left;
                Top = (FOwnerWindow.Height - Height) / 2 + FTopOffset + FOwnerWindow.Top;
            }
            else
            {
                Left = (SystemParameters.WorkArea.Width - Width)/2 + FLeftOffset;
                Top = (SystemParameters.WorkArea.Height - Height) / 2 + FTopOffset;
            }
            // Clamps only the right and bottom edges against the work-area size. A negative Left
            // or Top is left as computed.
            Left = Left > SystemParameters.WorkArea.Width - Width ? SystemParameters.WorkArea.Width - Width : Left;
            Top = Top > SystemParameters.WorkArea.Height - Height ? SystemParameters.WorkArea.Height - Height : Top;
            // Measured here, after layout, because ActualWidth and ActualHeight are zero before
            // the window has been laid out.
            Point main_pos = MainBorder.TranslatePoint(new System.Windows.Point(0, 0), this);
            main_left = main_pos.X;
            main_top = main_pos.Y;
            main_right = main_left + MainBorder.ActualWidth;
            main_down = main_top + MainBorder.ActualHeight;

            // The combo must be filled before SettingDataGrid, so the filter sees a selected
            // extension.
            SetExtensions();

            SettingDataGrid();
            if (safe_mode)
            {
                EditButtonArea.Visibility = Visibility.Hidden;
                MoveButtonArea.Visibility = Visibility.Hidden;
            }
            // The combo is hidden when only the wildcard exists or when a folder mode ignores
            // extensions anyway.
            if (extensions.Count == 1 || FileDialogMode.FolderMode == fm || FileDialogMode.MultiFolderMode == fm)
            {
                ExtensionsCombo.Visibility = Visibility.Hidden;
            }
            // Shows the one input area the mode uses: a read-only name label, the editable save
            // name, or the multi-select label together with the anchor column.
            if (fm == FileDialogMode.SingleOpenMode || FileDialogMode.FolderMode == fm)
            {
                FileNameText.Visibility = Visibility.Visible;
            }
            else if (FileDialogMode.WriteMode == fm)
            {
                InputBorder.Visibility = Visibility.Visible;
            }
            else if (FileDialogMode.MultiOpenMode == fm || FileDialogMode.MultiFolderMode == fm)
            {
                MultiBorder.Visibility = Visibility.Visible;
                AnchorColumn.Visibility = Visibility.Visible;
            }
            if(fm == FileDialogMode.MultiFolderMode)
            {
                // In multi-folder mode, all three grids are made read-only so their cells cannot
                // be edited.
                MainDataGrid.IsReadOnly = true;
                SubDataGrid1.IsReadOnly = true;
                SubDataGrid2.IsReadOnly = true;
            }
        }

        // 拡張子の設定
        private void SetExtensions()
        {
            // Only the file modes bind the combo. The folder modes leave it empty, which also
            // keeps FilterExtension's file branch unused there.
            if (fm == FileDialogMode.SingleOpenMode || FileDialogMode.MultiOpenMode == fm || FileDialogMode.WriteMode == fm)
            {
                ExtensionsCombo.ItemsSource = extensions;
                if (extensions.Count > 1 && FileDialogMode.WriteMode == fm)
                {
                    // In write mode with more than one entry, the second sorted key is
                    // preselected, so saving proposes a concrete extension rather than the first
                    // entry.
                    ExtensionsCombo.SelectedIndex = 1;
                }
                else
                {
                    ExtensionsCombo.SelectedIndex = 0;
                }
            }
        }

        // DataGrid用
        private void SetDataGridData()
        {
            // Rebinding is needed because FilterExtension replaces paths with a new collection.
            // The side lists are the same instances each time.
            MainDataGrid.ItemsSource = paths;
            SubDataGrid1.ItemsSource = this.usual_paths;
            SubDataGrid2.ItemsSource = this.favorite_paths;
            AnchorDataGrid.ItemsSource = this.anchor_paths;

            // フォルダーのお気に入り状態の設定
            foreach (ObjectPath path in favorite_paths)
            {
                // Compares with current_directory stored without a trailing separator, so a
                // favorite matches only when its stored Path has the same form.
                if (path.Path == this.current_directory)
                {
                    // お気に入り
                    CurrentFavoriteButton.Content = "★";
                    return;
                }
            }
            // お気に入り外
            CurrentFavoriteButton.Content = "・";
        }

        // ウィンドウを閉じる
        private void Close_Window(object? sender, RoutedEventArgs e)
        {
            Close();
        }

        // タグ選択【Click】
        private void ClickAnchor(object sender, RoutedEventArgs e)
        {

            // Anchored items form the multi-selection that btnOK_Click returns in the multi modes.
            // Items of the wrong kind for the mode are refused with a notice.
            if (sender is Button button && button.DataContext is ObjectPath obj && obj is not null)
            {
                // 複数フォルダー選択ではディレクトリ以外分ではじく
                if (fm == FileDialogMode.MultiFolderMode && obj.IsFile)
                {
                    ShowMessage("注意", "複数フォルダー選択モードではファイルを選択できません");
                    return;
                }
                // 複数ファイル選択ではファイル以外分ではじく
                if (fm == FileDialogMode.MultiOpenMode && !obj.IsFile)
                {
                    ShowMessage("注意", "複数ファイル選択モードではフォルダーを選択できません");
                    return;
                }
                // Every listing row with the same path is toggled, because the loop does not stop
                // at the first match. A row that was not anchored is added to anchor_paths before
                // its flag flips, and one that was is removed.
                foreach (ObjectPath o in paths)
                {
                    if (o.Path == obj.Path)
                    {
                        if (!o.Anchor)
                        {
                            anchor_paths.Add(o);
                        }
                        else
                        {
                            anchor_paths.Remove(o);
                        }
                        o.Anchor = !o.Anchor;
                    }
                }
                // Also updates the anchor count shown on ShowAnchorButton.
                RefreshDataGrid();
            }
        }

        // 現在のファイル一覧のお気に入り登録【Click】
        private void MainStarClick(object sender, RoutedEventArgs e)
        {
            // Toggles the favorite flag of the clicked listing row and adds the row to or removes
            // it from favorite_paths.
            if (!(sender is Button) || !(((Button)sender).DataContext is ObjectPath))
            {
                return;
            }
            ObjectPath obj = (ObjectPath)((Button)sender).DataContext;
            int count = paths.Count();
            for (int i = 0; i < count; i++)
            {
                if (paths[i].Path == obj.Path)
                {
                    paths[i].Favorite = !paths[i].Favorite;
                    if (paths[i].Favorite)
                    {
                        // At the cap, the toggle is undone and the user is told the limit.
                        if (favorite_paths.Count >= favorite_max)
                        {
                            ShowFavoriteCount();
                            paths[i].Favorite = false;
                        }
                        else
                        {
                            favorite_paths.Add(paths[i]);
                            break;
                        }
                    }
                    else
                    {
                        favorite_paths.Remove(paths[i]);
                        break;
                    }
                }
            }
            // Ends any pending row edit first, because DataGrid's Items.Refresh throws while an
            // edit transaction is open.
            MainDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
            MainDataGrid.Items.Refresh();
        }

        // お気に入りのフォルダー登録の削除【Click】
        private void SubStarClick(object sender, RoutedEventArgs e)
        {
            // Removes a favorite from the side list only after the user confirms.
            if (!(sender is Button) || !(((Button)sender).DataContext is ObjectPath))
            {
                return;
            }
            ObjectPath obj = (ObjectPath)((Button)sender).DataContext;
            int count = favorite_paths.Count();
            for (int i = 0; i < count; i++)
            {
                if (favorite_paths[i].Path == obj.Path)
                {
                    if (ConfirmationRemoveFavorite(obj))
                    {
                        // If the removed favorite is the folder being shown, its star button
                        // switches to the not-favorite mark.
                        if (favorite_paths[i].Path == current_directory)
                        {
                            CurrentFavoriteButton.Content = "・";
                        }
                        favorite_paths[i].Favorite = false;
                        // Removes by index and then breaks, so the loop never reads an index that
                        // shifted.
                        favorite_paths.RemoveAt(i);
                        break;
                    }
                }
            }
            MainDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
            MainDataGrid.Items.Refresh();
        }

        // お気に入り数制限表示
        private void ShowFavoriteCount()
        {
            ShowMessage("注意", $"お気に入りに登録できるのは{favorite_max}件までです");
        }

        // アクセス権エラー
        private void ShowAccessError(string path)
        {
            if (path is null)
            {
                return;
            }
            ShowMessage("警告", $"\"{path}\"にアクセスできません");
        }

        private void ShowDirectoryError(string path)
        {
            if (path is null)
            {
                return;
            }
            ShowMessage("警告", $"\"{path}\"のフォルダーが存在しません");
        }
        private void ShowFileError(string path)
        {
            if (path is null)
            {
                return;
            }
            ShowMessage("警告", $"\"{path}\"のファイルが存在しません");
        }

        // 現在のディレクトリ表示
        private void ShowCurrentDirectory(object sender, MouseButtonEventArgs e)
        {
            if (current_directory is null)
            {
                return;
            }
            ShowMessage("現在のディレクトリ", current_directory);
        }

        // お気に入り削除の是非
        private bool ConfirmationRemoveFavorite(ObjectPath op)
        {
            // 返り値
            bool ans = false;
            var yesno_dialog = CreateYesNoDialog("確認", $" \"{op.Name}\"を\nお気に入りから外しますか？");
            bool? result = yesno_dialog.ShowDialog();
            // Returns true only when the dialog closes with DialogResult true and the user chose
            // Yes. Closing it any other way counts as No.
            if (result == true && yesno_dialog.Result == WindowResult.Yes)
            {
                ans = true;
            }
            return ans;
        }

        // ラベルを選択
        private void SelectDataClick(object? sender, MouseButtonEventArgs e)
        {
            if (!(sender is Label) || !(((Label)sender).DataContext is ObjectPath))
            {
                return;
            }
            ObjectPath obj = (ObjectPath)((Label)sender).DataContext;
            // Clicking the already selected label clears the selection and every listing Selected
            // flag. Otherwise the clicked row is selected and all other rows in the merged lists
            // are unselected.
            if (!(selected_path is null) && selected_path.Path == obj.Path)
            {
                SelectedPath = null;
                foreach(var item in paths)
                {
                    item.Selected = false;
                }
                RefreshDataGrid();
            }
            else
            {
                PutInSelectedState(obj, new List<ObjectPath>(paths));
                LeaveUnselected(obj);
                RefreshDataGrid();
            }
            // For a folder the preview area is collapsed. The SelectedPath setter has already
            // tried to load it as an image.
            if (!obj.IsFile)
            {
                PreviewArea.Visibility = Visibility.Collapsed;
            }
        }
        private void ShowSelectedPath()
        {
            if (selected_path is null)
            {
                // Writes the name into whichever control the mode uses. In write mode this is the
                // editable save box, so picking an existing file proposes its name.
                if (fm == FileDialogMode.SingleOpenMode || fm == FileDialogMode.FolderMode)
                {
                    FileNameText.Content = "";
                }
                else if (fm == FileDialogMode.WriteMode)
                {
                    InputFileText.Text = "";
                }
                else if (fm == FileDialogMode.MultiOpenMode || fm == FileDialogMode.MultiFolderMode)
                {
                    MultiSelectText.Content = "";
                }
            }
            else
            {
                if (fm == FileDialogMode.SingleOpenMode || fm == FileDialogMode.FolderMode)
                {
                    FileNameText.Content = selected_path.Name;
                }
                else if (fm == FileDialogMode.WriteMode)
                {
                    InputFileText.Text = selected_path.Name;
                }
                else if (fm == FileDialogMode.MultiOpenMode || fm == FileDialogMode.MultiFolderMode)
                {
                    MultiSelectText.Content = selected_path.Name;
                }
                // Attempts an image preview of the new selection. A failure only hides the preview
                // area.
                ShowPreview(selected_path);
            }
        }

        // OKボタン
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // A fresh list on every click, so an OK that fails validation leaves SelectedPaths
            // empty rather than stale.
            selected_paths = new List<string>();
            if (fm == FileDialogMode.SingleOpenMode)
            {
                if (selected_path is null)
                {
                    ShowMessage("注意", "ファイルが選択されていません");
                    return;
                }
                else if (!selected_path.IsFile)
                {
                    ShowMessage("注意", "フォルダーが選択されています");
                    return;
                }
                else if (!ObjectPath.FileExists(selected_path.Path))
                {
                    ShowFileError(selected_path.Path);
                    return;
                }
                selected_paths.Add(selected_path.Path);
            }
            else if (FileDialogMode.FolderMode == fm)
            {
                if (selected_path is null)
                {
                    ShowMessage("注意", "フォルダーが選択されていません");
                    return;
                }
                else if (selected_path.IsFile)
                {
                    ShowMessage("注意", "ファイルが選択されています");
                    return;
                }
                else if (!ObjectPath.DirectoryExists(selected_path.Path))
                {
                    ShowDirectoryError(selected_path.Path);
                    return;
                }
                selected_paths.Add(selected_path.Path);

            }
            else if (FileDialogMode.WriteMode == fm)
            {
                // An empty current_directory means no folder has ever been set successfully.
                if (string.IsNullOrEmpty(current_directory))
                {
                    ShowMessage("注意", "ディレクトリを選択されていません");
                    return;
                }
                else
                {
                    string txt = InputFileText.Text;
                    if (string.IsNullOrEmpty(txt) || string.IsNullOrWhiteSpace(txt))
                    {
                        ShowMessage("注意", "ファイル名が空です");
                        return;
                    }
                    // If the chosen value differs from the extension GetExtension reports for the
                    // typed name, the value is appended. With the wildcard and more than one
                    // entry, the typed extension must instead equal one of the dictionary values.
                    string? ex_selected = ExtensionsCombo.SelectedValue as string;
                    if (!(ex_selected is null))
                    {
                        string ex_txt = ObjectPath.GetExtension(txt);
                        if (ex_selected == wild_card)
                        {
                            List<string> exs = new List<string>(extensions.Values);
                            if (extensions.Count > 1 && !exs.Contains(ex_txt))
                            {
                                ShowMessage("注意", "拡張子が違います");
                                return;
                            }
                        }
                        else if (!(ex_selected == ex_txt))
                        {
                            txt += ex_selected;
                        }
                    }
                    // The target is always inside the folder currently shown, whatever selected
                    // item supplied the name.
                    string write_path = $"{current_directory}{System.IO.Path.DirectorySeparatorChar}{txt}";
                    // An existing target needs an explicit Yes. Any other answer keeps the dialog
                    // open.
                    if (ObjectPath.ObjectExists(write_path))
                    {
                        var yesno_dialog = CreateYesNoDialog("確認", "ファイルがすでに存在します 上書きしますか？");
                        bool? ans = yesno_dialog.ShowDialog();
                        if (ans != true || yesno_dialog.Result != WindowResult.Yes)
                        {
                            return;
                        }
                    }
                    selected_paths.Add(write_path);
                }
            }
            else if (FileDialogMode.MultiOpenMode == fm)
            {
                // With no anchors, the focused item is used if it still exists as a file;
                // otherwise the list stays empty. With anchors, each anchored path is checked. A
                // missing one shows its own error and aborts the OK once the loop ends.
                if (anchor_paths.Count == 0)
                {
                    if (!(selected_path is null) && !string.IsNullOrEmpty(selected_path.Path) && ObjectPath.FileExists(selected_path.Path))
                    {
                        selected_paths.Add(selected_path.Path);
                    }
                }
                else
                {
                    bool for_all = true;
                    foreach (ObjectPath op in anchor_paths)
                    {
                        if (op.Anchor)
                        {
                            if (!ObjectPath.FileExists(op.Path))
                            {
                                ShowFileError(op.Path);
                                for_all = false;
                            }
                            else
                            {
                                selected_paths.Add(op.Path);
                            }
                        }
                    }
                    if(!for_all)
                    {
                        return;
                    }
                }
            }
            else if (FileDialogMode.MultiFolderMode == fm)
            {
                // Same rules as the multi-file branch, but checking for folders.
                if (anchor_paths.Count == 0)
                {
                    if (!(selected_path is null) && !string.IsNullOrEmpty(selected_path.Path) && ObjectPath.DirectoryExists(selected_path.Path))
                    {
                        selected_paths.Add(selected_path.Path);
                    }
                }
                else
                {
                    bool for_all = true;
                    foreach (ObjectPath op in anchor_paths)
                    {
                        if (op.Anchor)
                        {
                            if (!ObjectPath.DirectoryExists(op.Path))
                            {
                                ShowDirectoryError(op.Path);
                                for_all = false;
                            }
                            else
                            {
                                selected_paths.Add(op.Path);
                            }
                        }
                    }
                    if(!for_all)
                    {
                        return;
                    }
                }
            }
            // An empty result asks whether to finish anyway. Yes closes the dialog with
            // DialogResult true and an empty SelectedPaths.
            if (selected_paths.Count == 0)
            {
                string message = "";

                if (FileDialogMode.WriteMode == fm)
                {
                    message = "ファイル名が空です";
                }
                else if (FileDialogMode.FolderMode == fm || FileDialogMode.MultiFolderMode == fm)
                {
                    message = "フォルダーが選択されていません";
                }
                else
                {
                    message = "ファイルが選択されていません";
                }
                var finish_dialog = CreateYesNoDialog("確認",$"{message} 選択を終了しますか？");
                bool? result = finish_dialog.ShowDialog();
                if (result != true || finish_dialog.Result != WindowResult.Yes)
                {
                    return;
                }
            }
            // Setting DialogResult on a window shown with ShowDialog closes it and makes
            // ShowDialog return true.
            DialogResult = true;
        }

        // 選択したファイル名の表示
        private void ShowSelectedFileName(object sender, MouseButtonEventArgs e)
        {
            if (selected_path is null)
            {
                return;
            }
            if (selected_path.IsFile)
            {
                ShowMessage("選択ファイルのpath", selected_path.Path);
            }
            else
            {
                ShowMessage("選択フォルダーのpath", selected_path.Path);
            }
        }

      // ディレクトリをさかのぼる
        private void UpDirectory(object sender, RoutedEventArgs e)
        {
            // A value with no separator is a root such as "C:" after trimming, so there is nothing
            // above it.
            if (!current_directory.Contains(System.IO.Path.DirectorySeparatorChar))
            {
                return;
            }
            DirectoryInfo? parent = System.IO.Directory.GetParent(current_directory);
            if (parent is null)
            {
                return;
            }
            // The setter runs first, so the history records the normalized directory, or the old
            // one if the parent could not be listed.
            CurrentDirectory = parent.FullName;
            AddMovementLog(current_directory);
        }

        // ディレクトリを降りる
        private void DownDirectory(object sender, RoutedEventArgs e)
        {
            // A file row leaves the directory unchanged. AddMovementLog then sees the current
            // entry and records nothing.
            if (sender != null && sender is Button && ((Button)sender).DataContext is ObjectPath)
            {
                ObjectPath path = (ObjectPath)((Button)sender).DataContext;
                if (!path.IsFile)
                {
                    CurrentDirectory = path.Path;
                }
                AddMovementLog(current_directory);
            }
        }

        // デフォルトのファイルの選択
        private void SelectSubDataClick(object sender, MouseButtonEventArgs e)
        {
            // Jumps to the favorite's parent folder and selects the favorite. The favorite is then
            // moved to the top of the favorites list, and that grid is scrolled to the top.
            if (!(sender is Label) || !(((Label)sender).DataContext is ObjectPath))
            {
                return;
            }
            ObjectPath obj = (ObjectPath)((Label)sender).DataContext;
            // GetDirectoryName returns null for a root path, so no jump happens for a root.
            string? dir = System.IO.Path.GetDirectoryName(obj.Path);
            if (!(dir is null)) CurrentDirectory = dir;
            // Searches a copy of the list, so favorite_paths can be reordered below without
            // disturbing the search.
            ObjectPath? path = PutInSelectedState(obj, new List<ObjectPath>(favorite_paths));
            if (!(path is null))
            {
                favorite_paths.Remove(path);
                favorite_paths.Insert(0, path);
                // Relies on the grid's template having a Decorator as its first visual child, with
                // a ScrollViewer as that decorator's child.
                var border = VisualTreeHelper.GetChild(SubDataGrid2, 0) as Decorator;
                if (border != null)
                {
                    var scrollViewer = border.Child as ScrollViewer;
                    scrollViewer.ScrollToTop();
                }
            }
            LeaveUnselected(obj);
            RefreshDataGrid();
        }
        private void SelectUsualDataClick(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is Label) || !(((Label)sender).DataContext is ObjectPath))
            {
                return;
            }
            // Same as the favorites handler but for usual paths. The list order is left unchanged.
            ObjectPath obj = (ObjectPath)((Label)sender).DataContext;
            string? dir = System.IO.Path.GetDirectoryName(obj.Path);
            if (!(dir is null)) CurrentDirectory = dir;
            PutInSelectedState(obj, new List<ObjectPath>(usual_paths));
            LeaveUnselected(obj);
            RefreshDataGrid();
        }

        // 選択した時の状態を構築
        private ObjectPath? PutInSelectedState(ObjectPath op, List<ObjectPath> tmp_paths)
        {
            // The first entry whose Path matches becomes SelectedPath and is marked Selected, and
            // that entry is returned. Returns null when nothing matches.
            int cnt = tmp_paths.Count();
            for (int i = 0; i < cnt; i++)
            {
                if (tmp_paths[i].Path == op.Path)
                {
                    SelectedPath = tmp_paths[i];
                    tmp_paths[i].Selected = true;
                    return tmp_paths[i];
                }
            }
            return null;
        }

        private void LeaveUnselected(ObjectPath op)
        {
            // Clears Selected on every merged entry except those sharing op's path.
            foreach (ObjectPath path in MergePaths())
            {
                if (path.Path != op.Path)
                {
                    path.Selected = false;
                }
            }
        }

        // ディレクトリを変更すると選択解除
        private void ChangeUnselectAll()
        {
            // Only the single-choice modes reset the flags. In the multi modes, clearing
            // SelectedPath leaves any Selected flags in place.
            if (fm == FileDialogMode.SingleOpenMode || FileDialogMode.FolderMode == fm || FileDialogMode.WriteMode == fm)
            {
                foreach (ObjectPath op in MergePaths())
                {
                    op.Selected = false;
                }
                RefreshDataGrid();
            }
        }

        private void RefreshDataGrid()
        {
            // Items.Refresh re-reads each row's bindings, so flag changes made in code become
            // visible. The anchor count button is updated at the same time.
            ShowAnchorButton.Content = anchor_paths.Count;
            MainDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
            MainDataGrid.Items.Refresh();
            SubDataGrid1.CommitEdit(DataGridEditingUnit.Row, true);
            SubDataGrid1.Items.Refresh();
            SubDataGrid2.CommitEdit(DataGridEditingUnit.Row, true);
            SubDataGrid2.Items.Refresh();
        }

        // バック用のログ追加
        private void AddMovementLog(string directory)
        {
            // Keeps browser-style history. A directory different from the entry at movement_index
            // drops all later entries and is appended. For example, with log [A, B, C] at index 1
            // after a Back, moving to D gives [A, B, D] at index 2. Moving to the same directory
            // adds nothing.
            if (movement_log[movement_index] != directory)
            {
                movement_log = movement_log.GetRange(0, movement_index + 1);
                movement_log.Add(directory);
                movement_index++;
            }
        }

        /// <summary>
        /// Position of the shown directory in movement_log. Back and Next move it; AddMovementLog
        /// advances it.
        /// </summary>
        private int movement_index = 0;

        private void BackDirectory(object sender, RoutedEventArgs e)
        {
            // Index 0 means there is no earlier entry.
            if (movement_index == 0 || movement_log.Count == 0)
            {
                return;
            }
            movement_index--;
            string dir = movement_log[movement_index];
            if (!ObjectPath.DirectoryExists(dir))
            {
                ShowDirectoryError(dir);
                // A vanished folder is dropped from the log. For example, with [A, B, C] at index
                // 2, pressing Back moves to index 1. If B is missing, the log becomes [A, C] at
                // index 1, which is C, the folder still shown.
                if (movement_log.Count > 1)
                {
                    movement_log.RemoveAt(movement_index);
                }
            }
            else
            {
                CurrentDirectory = dir;
            }
        }
        private void NextDirectory(object sender, RoutedEventArgs e)
        {
            // The last index means there is no later entry.
            if (movement_index == movement_log.Count - 1 || movement_log.Count == 0)
            {
                return;
            }
            movement_index++;
            string dir = movement_log[movement_index];
            if (!ObjectPath.DirectoryExists(dir))
            {
                ShowDirectoryError(dir);
                if (movement_log.Count > 1)
                {
                    // With [A, B, C] at index 0 and B missing, the log becomes [A, C] and the
                    // index returns to 0, which is A, still shown.
                    movement_log.RemoveAt(movement_index);
                    movement_index--;
                }
            }
            else
            {
                CurrentDirectory = dir;
            }
        }

        // 再読み込み
        private void ClickReloadDirectory(object sender, RoutedEventArgs e)
        {
            ReloadDirectory();
        }

        private void ReloadDirectory()
        {
            // Reads the path text box, so a typed path navigates. An invalid path shows an error
            // and the previous folder is redrawn.
            CurrentDirectory = CurrentPathText.Text;
            AddMovementLog(current_directory);
        }

        private void ChangedExtension(object sender, SelectionChangedEventArgs e)
        {
            // An empty log means CurrentDirectory has never been set, so there is no listing to
            // refilter.
            if (movement_log.Count == 0)
            {
                return;
            }
            // Re-setting the same directory reloads the folder from disk with the new extension
            // filter. That clears the selection, which in write mode empties InputFileText, so the
            // typed name is saved and then restored.
            string filename = InputFileText.Text;
            CurrentDirectory = current_directory;
            InputFileText.Text = filename;
        }

        // 現在のフォルダーをお気に入りに登録
        private void ClickFavoriteCurrentDirectory(object sender, RoutedEventArgs e)
        {
            // Toggles the shown folder as a favorite, first reloading from the text box so the
            // listing and the stored directory are current.
            if (!ObjectPath.DirectoryExists(current_directory))
            {
                ShowDirectoryError(current_directory);
                return;
            }
            ReloadDirectory();
            foreach (ObjectPath op in favorite_paths)
            {
                if (current_directory == op.Path)
                {
                    op.Favorite = false;
                    favorite_paths.Remove(op);
                    CurrentFavoriteButton.Content = "・";
                    return;
                }
            }
            // Reuses the matching usual-path object when one exists, so both side grids share one
            // instance and its flags.
            ObjectPath path = new ObjectPath(current_directory, false);
            foreach (ObjectPath item in this.usual_paths)
            {
                if (path.Path == item.Path)
                {
                    path = item;
                    break;
                }
            }
            path.Favorite = true;
            favorite_paths.Add(path);
            CurrentFavoriteButton.Content = path.Star;
            RefreshDataGrid();
        }

        // フォルダーの作成
        private void CreateFolder(object sender, RoutedEventArgs e)
        {
            // Asks for a name, then for confirmation, and creates the folder inside the shown
            // directory.
            if (current_directory is null)
            {
                return;
            }
            var input_dialog = CreateInputDialog("新規フォルダー名を入力");
            
            if(input_dialog.ShowDialog() == true && input_dialog .Result == WindowResult.OK)
            {
                string folder_name = input_dialog.ContentText;
                string path = $"{current_directory}{System.IO.Path.DirectorySeparatorChar}{folder_name}";
                if (!CheckCreate(path))
                {
                    return;
                }
                var result_dialog = CreateYesNoDialog("確認", $"\"{path}\"を作成します");
                if(result_dialog.ShowDialog() == true && result_dialog.Result == WindowResult.Yes)
                {
                    // Checked again after the confirmation, because the directory or the target
                    // may have changed while the dialog was open.
                    if (!CheckCreate(path))
                    {
                        return;
                    }
                    try
                    {
                        System.IO.Directory.CreateDirectory(path);
                    }
                    catch{
                        ShowMessage("エラー", "フォルダーの作成に失敗しました");
                        return;
                    }
                    ShowMessage("通知", $"\"{path}\"を出力しました");
                    // Reloads the listing so the new folder appears.
                    CurrentDirectory = current_directory;
                    return;
                }
            }
        }

        // 作成できるか判断
        private bool CheckCreate(string path)
        {
            // Fails when the shown directory has vanished or the target path already exists,
            // showing the matching message in either case.
            if (!ObjectPath.ObjectExists(current_directory))
            {
                ShowMessage("警告", "現在のディレクトリが存在しません");
                return false;
            }
            else if (ObjectPath.ObjectExists(path))
            {
                ShowMessage("注意", $"\"{path}\"はすでに存在します");
                return false;
            }
            return true;
        }

        // ミニダイアログ表示
        private bool? ShowMessage(string title, string content)
        {
            // 乱暴
            SolidColorBrush? color1 = Resources["Brush3"] as SolidColorBrush;
            // Rebuilds the color scheme from the Brush3 and Brush2 resources and this window's
            // opacity. Returns the dialog's ShowDialog result, which PasteFile checks for false to
            // cancel.
            SolidColorBrush? color2 = Resources["Brush2"] as SolidColorBrush;
            MessageDialog dialog = new MessageDialog(ButtonType.OK, color1.Color, color2.Color, opacity);
            {
                dialog.WindowTitle = title;
                dialog.ContentText = content;
                dialog.OwnerWindow = this;
                dialog.Relative = true;

            }
            return dialog.ShowDialog();
        }

        // 指定用ミニダイアログ表示
        private bool ShowMessage2(string title, string content)
        {
            // Returns true only when the dialog closes with DialogResult true and the OK result.
            bool ans = false;
            SolidColorBrush? color1 = Resources["Brush3"] as SolidColorBrush;
            SolidColorBrush? color2 = Resources["Brush2"] as SolidColorBrush;
            MessageDialog dialog = new MessageDialog(ButtonType.OK, color1.Color, color2.Color, opacity);
            {
                dialog.WindowTitle = title;
                dialog.ContentText = content;
                dialog.OwnerWindow = this;
                dialog.Relative = true;
            }
            bool? result = dialog.ShowDialog();
            if (result == true && dialog.Result == WindowResult.OK)
            {
                ans = true;
            }
            return ans;
        }

        // 入力ダイアログ構築
        // 乱暴
        private InputDialog CreateInputDialog(string title, string content = "")
        {

            // Returned without being shown, so the caller reads Result and ContentText after
            // calling ShowDialog itself.
            SolidColorBrush? color1 = Resources["Brush3"] as SolidColorBrush;
            SolidColorBrush? color2 = Resources["Brush2"] as SolidColorBrush;
            InputDialog input_dialog = new InputDialog(color1.Color, color2.Color, this.opacity);
            {
                input_dialog.WindowTitle = title;
                input_dialog.ContentText = content;
                input_dialog.OwnerWindow = this;
            }
            return input_dialog;
        }

        // YesNoダイアログ構築
        private MessageDialog CreateYesNoDialog(string title, string content)
        {
            // Returned without being shown. Callers check both ShowDialog being true and Result
            // being Yes.
            SolidColorBrush? color1 = Resources["Brush3"] as SolidColorBrush;
            SolidColorBrush? color2 = Resources["Brush2"] as SolidColorBrush;
            MessageDialog message_yesno_dialog = new MessageDialog(ButtonType.YesNo, color1.Color, color2.Color, opacity);
            {
                message_yesno_dialog.WindowTitle = title;
                message_yesno_dialog.ContentText = content;
                message_yesno_dialog.OwnerWindow = this;
                message_yesno_dialog.Relative = true;
            }
            return message_yesno_dialog;
            
        }

        private void DeleteFile(object sender, RoutedEventArgs e)
        {
            // Usual items and favorites cannot be deleted. The item's existence is checked before
            // the confirmation and again after it.
            if (selected_path is null)
            {
                ShowMessage("注意","ファイル（フォルダー）が選択されていません");
                return;
            }
            if (!CheckExistSelectedPath())
            {
                return;
            }
            if (usual_paths.Any(x => x.Path == selected_path.Path))
            {
                if (selected_path.IsFile)
                {
                    ShowMessage("注意", "恒常ファイルは削除できません");
                }
                else
                {
                    ShowMessage("注意", "恒常フォルダーは削除できません");
                }
                return;
            }
            if (selected_path.Favorite)
            {
                if (selected_path.IsFile)
                {
                    ShowMessage("注意", "お気に入りファイルは削除できません");
                }
                else
                {
                    ShowMessage("注意", "お気に入りフォルダーは削除できません");
                }
                return;
            }
            var yesno_dialog = CreateYesNoDialog("確認", $"\"{selected_path.Path}\"を削除しますか？");
            bool? result = yesno_dialog.ShowDialog();
            if (result == true && yesno_dialog.Result == WindowResult.Yes)
            {
                if (!CheckExistSelectedPath())
                {
                    return;
                }
                // Clears the preview before the file is touched, so the preview no longer
                // references it.
                ReleaseImage();
                // ここで削除
                if (selected_path.IsFile)
                {
                    try
                    {
                        // ゴミ箱へ移動
                        FileSystem.DeleteFile(selected_path.Path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                    }
                    catch
                    {
                        ShowMessage("エラー", "ファイルの削除に失敗しました");
                        return;
                    }
                }
                else
                {
                    try
                    {
                        // ゴミ箱へ移動
                        FileSystem.DeleteDirectory(selected_path.Path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                    }
                    catch
                    {
                        ShowMessage("エラー", "フォルダーの削除に失敗しました");
                        return;
                    }
                }
                // アンカーリストにある場合は除外
                anchor_paths.Remove(selected_path);
                ShowMessage("通知", $"\"{selected_path.Path}\"を削除しました");
                CurrentDirectory = current_directory;
                RefreshDataGrid();
            }
        }

        // 削除用の存在チェック
        private bool CheckExistSelectedPath()
        {
            // Reads selected_path without a null check. Both callers return earlier when nothing
            // is selected.
            if (!ObjectPath.ObjectExists(selected_path.Path))
            {
                ShowMessage("警告", $"選択ファイル\"{selected_path.Path}\"が存在しません");
                return false;
            }
            return true;
        }

        // 名前の変更
        private void ChangeName(object sender, RoutedEventArgs e)
        {
            // Only items listed in the shown folder can be renamed, and usual items never.
            if (selected_path is null)
            {
                ShowMessage("注意", "ファイル（フォルダー）が選択されていません");
                return;
            }
            if (!CheckExistSelectedPath())
            {
                return;
            }
            if (usual_paths.Any(x => x.Path == selected_path.Path))
            {
                if (selected_path.IsFile)
                {
                    ShowMessage("注意", "恒常ファイルの名前は変更できません");
                }
                else
                {
                    ShowMessage("注意", "恒常フォルダーの名前は変更できません");
                }
                return;
            }
            if (!paths.Any(x => x.Path == selected_path.Path))
            {
                if (selected_path.IsFile)
                {
                    ShowMessage("注意", "現在のディレクトリに存在しないファイルは名前を変更できません");
                }
                else
                {
                    ShowMessage("注意", "現在のディレクトリに存在しないフォルダーは名前を変更できません");
                }
                return;
            }
            string title = "入力";
            if (selected_path.IsFile)
            {
                title = "新しいファイル名を入力";
            }
            else
            {
                title = "新しいフォルダー名を入力";
            }
            var input_dialog = CreateInputDialog(title, selected_path.Name);

            if (input_dialog.ShowDialog() == true && input_dialog.Result == WindowResult.OK)
            {
                string new_name = input_dialog.ContentText;
                // Keeps the old extension. If GetExtension of the typed name differs from that of
                // the old path, the old extension is appended. A name with none gains it, and a
                // name ending in another extension keeps that and gains the old one after it.
                string old_extension = ObjectPath.GetExtension(selected_path.Path);
                string new_extension = ObjectPath.GetExtension(new_name);
                if (old_extension != new_extension)
                {
                    new_name += old_extension;
                }
                // Built from the item's Parent rather than current_directory.
                string new_path = $"{selected_path.Parent}{System.IO.Path.DirectorySeparatorChar}{new_name}";
                if (!CheckCreate(new_path))
                {
                    return;
                }
                string message = "";
                if (selected_path.IsFile)
                {
                    message = "\"ファイル名{0}\"を\"{1}\"にを変更します";
                }
                else
                {
                    message = "\"フォルダー名{0}\"を\"{1}\"にを変更します";
                }
                var yes_or_no_dialog = CreateYesNoDialog("確認", string.Format(message, selected_path.Name, new_name));
                if (yes_or_no_dialog.ShowDialog() == true && yes_or_no_dialog.Result == WindowResult.Yes)
                {
                    // Checked again after the confirmation, because the target may have appeared
                    // while the dialog was open.
                    if (!CheckCreate(new_path))
                    {
                        return;
                    }
                    ReleaseImage();
                    if (selected_path.IsFile)
                    {
                        try
                        {
                            System.IO.File.Move(selected_path.Path, new_path);
                        }
                        catch
                        {
                            ShowMessage("エラー", "ファイルの名前変更に失敗しました");
                            return;
                        }
                    }
                    else
                    {
                        try
                        {
                            System.IO.Directory.Move(selected_path.Path, new_path);
                        }
                        catch
                        {
                            ShowMessage("エラー", "フォルダーの名前変更に失敗しました");
                            return;
                        }
                    }
                    ShowMessage("通知", $"\"{new_path}\"を出力しました");
                    // Updating Path on the shared object lets favorites and anchors that hold the
                    // same instance follow the rename.
                    selected_path.Path = new_path;
                    CurrentDirectory = current_directory;
                    return;
                }
            }
        }

        // コピー
        private void CopyFile(object sender, RoutedEventArgs e)
        {
            if (selected_path is null)
            {
                ShowMessage("注意", "ファイル（フォルダー）が選択されていません");
                return;
            }
            // Stores the object itself, so a later change to its Path changes the source of the
            // next paste.
            copy_path = selected_path;
            copy_mode = true;
            ShowMessage("通知", $"\"{copy_path.Path}\"をコピーしました");
        }

        // 切り取り
        private void CopyFileX(object sender, RoutedEventArgs e)
        {
            if (selected_path is null)
            {
                ShowMessage("注意", "ファイル（フォルダー）が選択されていません");
                return;
            }
            // Same as copy, but clearing copy_mode turns the next paste into a move.
            copy_path = selected_path;
            copy_mode = false;
            ShowMessage("通知", $"\"{copy_path.Path}\"を切り取りました");
        }

        // 貼り付け
        private void PasteFile(object sender, RoutedEventArgs e)
        {
            // The source must still exist before a target name is worked out.
            if (copy_mode)
            {
                if (copy_path is null)
                {
                    ShowMessage("注意", "コピー元のファイル（フォルダー）が選択されていません");
                    return;
                }
                if (!ObjectPath.ObjectExists(copy_path.Path))
                {
                    string message = copy_path.IsFile ? $"コピー元のファイル\"{copy_path.Path}\"が存在しません": $"コピー元のフォルダー\"{copy_path.Path}\"が存在しません" ;
                    ShowMessage("警告", message);
                    return;
                }
            }
            else
            {
                if (copy_path is null)
                {
                    ShowMessage("注意", "切り取り元のファイル（フォルダー）が選択されていません");
                    return;
                }
                if (!ObjectPath.ObjectExists(copy_path.Path))
                {
                    string message = copy_path.IsFile ? $"切り取り元のファイル\"{copy_path.Path}\"が存在しません" : $"切り取り元のフォルダー\"{copy_path.Path}\"が存在しません";
                    ShowMessage("警告", message);
                    return;
                }
            }
            // The default target is the shown folder plus the source's name.
            string paste_path = $"{current_directory}{System.IO.Path.DirectorySeparatorChar}{copy_path.Name}";
            string extension = copy_path.Extension;
            // コピーした時と名前の変更を取得した時で拡張子を吸収
            if (copy_path.IsFile && extension != ObjectPath.GetExtension(paste_path))
            {
                paste_path += extension;
            }
            // 切り取った時はフォルダーが違うだけなので何もしない
            if (paste_path == copy_path.Path && !copy_mode)
            {
                return;
            }
            bool over_write = false;
            // 存在チェック
            bool is_first = true;
            // Each collision shows a notice, and a false result from it cancels. The first round
            // goes straight to a new-name prompt. Later rounds, for files only, first offer to
            // overwrite. For example, pasting "a" where "a" exists prompts for a name; typing "a"
            // again shows the notice, and Yes then sets over_write and leaves the loop.
            while (ObjectPath.ObjectExists(paste_path))
            {
                bool? r = ShowMessage("注意", $"\"{paste_path}\"はすでに存在します");
                // 機能中止
                if (r == false)
                {
                    return;
                }
                // 初めての時はスキップ
                if (!is_first && copy_path.IsFile)
                {
                    var yes_or_no_dialog = CreateYesNoDialog("確認", "ファイル（フォルダー）がすでに存在します 上書きしますか？");
                    r = yes_or_no_dialog.ShowDialog();
                    // 上書き確認
                    if (r == true && yes_or_no_dialog.Result == WindowResult.Yes)
                    {
                        over_write = true;
                        break;
                    }
                }
                string title = copy_path.IsFile ? "新しいファイル名を入力" : "新しいフォルダー名を入力";
                InputDialog input_dialog = CreateInputDialog(title, copy_path.Name);
                r = input_dialog.ShowDialog();
                if (r != true || input_dialog.Result != WindowResult.OK)
                {
                    return;
                }
                // The typed name is placed in the shown folder, and the source's extension is
                // appended again if it is missing.
                paste_path = $"{current_directory}{System.IO.Path.DirectorySeparatorChar}{input_dialog.ContentText}";
                if (copy_path.IsFile && extension != ObjectPath.GetExtension(paste_path))
                {
                    paste_path += extension;
                }
                is_first = false;
            }

            if (copy_mode)
            {
                // コピー処理 
                if (!ObjectPath.ObjectExists(copy_path.Path))
                {
                    string message = copy_path.IsFile ? $"コピー元のファイル\"{copy_path.Path}\"が存在しません" : $"コピー元のフォルダー\"{copy_path.Path}\"が存在しません";
                    ShowMessage("警告", message);
                    return;
                }
                ReleaseImage();
                if (copy_path.IsFile)
                {
                    try
                    {
                        // over_write is true only after an explicit Yes in the loop above.
                        System.IO.File.Copy(copy_path.Path, paste_path, over_write);
                    }
                    catch
                    {
                        ShowMessage("エラー", "ファイルのコピーに失敗しました");
                        return;
                    }
                }
                else
                {
                    try
                    {
                        // 上書きは非対応
                        FileSystem.CopyDirectory(copy_path.Path, paste_path);
                    }
                    catch
                    {
                        ShowMessage("エラー", "フォルダーのコピーに失敗しました");
                        return;
                    }
                }
            }
            else
            {
                // 切り取り処理
                if (!ObjectPath.ObjectExists(copy_path.Path))
                {
                    string message = copy_path.IsFile ? $"切り取り元のファイル\"{copy_path.Path}\"が存在しません" : $"切り取り元のフォルダー\"{copy_path.Path}\"が存在しません";
                    ShowMessage("警告", message);
                    return;
                }
                ReleaseImage();
                if (copy_path.IsFile)
                {
                    try
                    {
                        // Uses the File.Move overload that takes an overwrite flag.
                        System.IO.File.Move(copy_path.Path, paste_path, over_write);
                    }
                    catch
                    {
                        ShowMessage("エラー", "ファイルの移動に失敗しました");
                        return;
                    }
                }
                else
                {
                    try
                    {
                        // 上書きは非対応
                        System.IO.Directory.Move(copy_path.Path, paste_path);
                    }
                    catch
                    {
                        ShowMessage("エラー", "フォルダーの移動に失敗しました");
                        return;
                    }
                    // After a folder move, the object's path is updated and the clipboard cleared,
                    // so a second paste reports that no source is selected. After a file move,
                    // copy_path is kept, and the next paste finds the old path missing.
                    copy_path.Path = paste_path;
                    copy_path = null;
                }
            }
            ShowMessage("通知", $"\"{paste_path}\"を出力しました");
            // Reloads so the pasted item appears in the shown folder.
            CurrentDirectory = current_directory;
        }

        private void ShowAnchorClick(object sender, RoutedEventArgs e)
        {
            // Switches between the folder view and the anchor list.
            if (AnchorArea.Visibility == Visibility.Visible)
            {
                CloseAnchor();
            }
            else
            {
                ShowAnchor();
            }
            RefreshDataGrid();
        }
        private void CloseAnchorClick(object sender, RoutedEventArgs e)
        {
            CloseAnchor();
            RefreshDataGrid();
        }
        private void ShowAnchor()
        {
            AnchorDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
            AnchorDataGrid.Items.Refresh();
            CurrentArea.Visibility = Visibility.Hidden;
            AnchorArea.Visibility = Visibility.Visible;
        }
        private void CloseAnchor()
        {
            // Does nothing when the anchor panel is not showing.
            if (AnchorArea.Visibility != Visibility.Visible)
            {
                return;
            }
            // Anchors unchecked in the panel need a decision. Yes removes them from the list, and
            // No re-checks them all. Closing the dialog any other way leaves the flags as they
            // are.
            if (anchor_paths.Any(x => !x.Anchor))
            {
                var yesNoDialog = CreateYesNoDialog("確認", "選択が解除されているデータがありますが変更を反映させますか？");
                bool? result = yesNoDialog.ShowDialog();
                if (result == true)
                {
                    if (yesNoDialog.Result == WindowResult.Yes)
                    {
                        List<ObjectPath> all = new List<ObjectPath>(from x in anchor_paths where !x.Anchor select x);
                        foreach (ObjectPath item in all)
                        {
                            anchor_paths.Remove(item);
                        }
                        // Updates the button count at once, because anchor_paths just shrank.
                        ShowAnchorButton.Content = anchor_paths.Count;
                    }
                    else
                    {
                        foreach (ObjectPath op in anchor_paths)
                        {
                            op.Anchor = true;
                        }
                    }
                }
            }
            CurrentArea.Visibility = Visibility.Visible;
            AnchorArea.Visibility = Visibility.Hidden;
        }
        private void ShowAnchorPath(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is Label) || !(((Label)sender).DataContext is ObjectPath))
            {
                return;
            }
            ObjectPath obj = (ObjectPath)((Label)sender).DataContext;
            if (obj.IsFile)
            {
                ShowMessage("選択ファイルのpath", obj.Path);
            }
            else
            {
                ShowMessage("選択フォルダーのpath", obj.Path);
            }
        }
        private void ClickAnchorIcon(object sender, RoutedEventArgs e)
        {
            // Flips Anchor only inside the anchor list without removing the item. Removal waits
            // for CloseAnchor.
            if (!(sender is Button) || !(((Button)sender).DataContext is ObjectPath))
            {
                return;
            }
            ObjectPath obj = (ObjectPath)((Button)sender).DataContext;
            foreach (ObjectPath op in anchor_paths)
            {
                if (op.Path == obj.Path)
                {
                    op.Anchor = !op.Anchor;
                }
            }
            AnchorDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
            AnchorDataGrid.Items.Refresh();
        }

        private void CurrentTextChanged(object sender, TextChangedEventArgs e)
        {
            // Keeps the end of the path visible while the user types.
            CurrentPathText.CaretIndex = CurrentPathText.Text.Length;
            System.Windows.Rect rect = CurrentPathText.GetRectFromCharacterIndex(CurrentPathText.CaretIndex);
            CurrentPathText.ScrollToHorizontalOffset(rect.Right);
        }
        // プレビュー
        private void CursorLabel(object sender, QueryCursorEventArgs e)
        {
            // Previews on hover only when nothing is selected, so the selected item's preview is
            // not replaced.
            if (!(sender is Label) || !(((Label)sender).DataContext is ObjectPath))
            {
                return;
            }
            ObjectPath obj = (ObjectPath)((Label)sender).DataContext;
            if (!(selected_path is null))
            {
                return;
            }
            ShowPreview(obj);
        }
        private void ShowPreview(ObjectPath op)
        {
            // Any exception from SetImage hides the preview. That covers a folder path, which
            // File.OpenRead rejects, and a file that does not decode as an image.
            try
            {

                SetImage(op.Path);
                PreviewArea.Visibility = Visibility.Visible;
            }
            catch
            {
                PreviewImage.Source = null;
                PreviewArea.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 画像ファイルから画像情報をつくる
        /// </summary>
        private void SetImage(string path)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();                          // 初期化の開始
            // OnLoad decodes the whole image at EndInit, so the file is not held open afterwards.
            image.CacheOption = BitmapCacheOption.OnLoad;            // メモリへのキャッシュ方法
            image.CreateOptions = BitmapCreateOptions.DelayCreation;  // 分割読み込み
            image.UriSource = new Uri(path, UriKind.Absolute);        //イメージファイルの場所を指定
            // Must run between BeginInit and EndInit, because BitmapImage accepts Rotation only
            // during initialization.
            checkExif(ref image, path);
            image.EndInit();                            //初期化の完了
            PreviewImage.Source = image;                 //画像をセットする
        }

        private void checkExif(ref BitmapImage bi, string path)
        {
            using FileStream fs = File.OpenRead(path);
            // Decodes the first frame from a separate stream just to read its metadata. The stream
            // is disposed when the method ends.
            BitmapMetadata? md = (BitmapMetadata?)BitmapFrame.Create(fs).Metadata;
            fs.Position = 0;
            //タグ274 = Orientation
            string orientationQuery = "/app1/ifd/exif:{uint=274}";
            if (md != null && md.ContainsQuery(orientationQuery))
            {
                // Value 3 rotates by 180 degrees, 6 by 90 and 8 by 270. Any other value leaves
                // Rotation at its default.
                switch (Convert.ToUInt32(md.GetQuery(orientationQuery)))
                {
                    case 3: bi.Rotation = Rotation.Rotate180; break;
                    case 6: bi.Rotation = Rotation.Rotate90; break;
                    case 8: bi.Rotation = Rotation.Rotate270; break;
                }
            }
            fs.Close();
        }

        // プレビュー解除
        private void LeaveLabel(object sender, MouseEventArgs e)
        {
            // Leaving a label drops the preview, even for the selected item.
            DoHidden();
        }

        // 表示している画像を解放
        private void ReleaseImage()
        {
            // Does nothing when no image is shown. Otherwise it clears the preview and blocks the
            // UI thread for 500 ms before the caller changes the file.
            if (PreviewImage.Source is null)
            {
                return;
            }
            DoHidden();
            Thread.Sleep(500);
        }

        private void DoHidden()
        {
            // Collapses the area and drops the image source, so the grid layout reclaims the
            // space.
            PreviewArea.Visibility = Visibility.Collapsed;
            PreviewImage.Source = null;
        }
    }
}
