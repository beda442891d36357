/*
 * Shows a WPF message dialog whose buttons, chosen by a ButtonType in the constructor, are made
 * visible when the window loads. Any shown result button sets DialogResult to true, stores its own
 * WindowResult in Result and closes the window, so callers tell the choices apart through Result
 * and not through the return value of ShowDialog. WindowTitle, ContentText, OwnerWindow, the
 * offsets, Relative and SetMousePosition are kept in fields and read only in control_Loaded, which
 * places the window and fills the title and text, so they must be set before the window loads.
 * SetColorBrush builds the brushes and also replaces three window resources, and SetColor paints
 * the named elements with them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Media.Effects;

namespace DialogForWPF
{
    /// <summary>
    /// MessageDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class MessageDialog : Window
    {
        //返り値用enum値
        private WindowResult result = WindowResult.None;
        /// <summary>
        /// Stays None if the window is closed by CloseButton or in any other way than a result
        /// button.
        /// </summary>
        public WindowResult Result { get => result; }

        //ボタンの種類（デフォルトはボタン無し）
        private ButtonType buttontype;

        //タイトル
        private string window_title = "MessageDialog";

        /// <summary>
        /// Copied into TitleLabel only during control_Loaded.
        /// </summary>
        public string WindowTitle
        {
            get { return window_title; }
            set { window_title = value; }
        }

        //本文文字
        private string content = "";

        /// <summary>
        /// Write-only: the text is kept in content and put into TextArea during control_Loaded, so
        /// a value set after loading does not appear.
        /// </summary>
        public string ContentText
        {
            set { content = value; }
        }

        //Windowの親Window
        private Window FOwnerWindow;
        /// <summary>
        /// Used only for placement; it does not set Window.Owner.
        /// </summary>
        public Window OwnerWindow
        {
            get { return FOwnerWindow; }
            set { FOwnerWindow = value; }
        }
        //表示位置のオフセット
        private int FLeftOffset;
        public int LeftOffset
        {
            get { return FLeftOffset; }
            set { FLeftOffset = value; }
        }
        //表示位置のオフセット
        private int FTopOffset;
        public int TopOffset
        {
            get { return FTopOffset; }
            set { FTopOffset = value; }
        }
        /// <summary>
        /// Set by SetColorBrush; while it is false, SetColor keeps the colors from XAML.
        /// </summary>
        public bool color_flag;
        private SolidColorBrush brush1;
        private SolidColorBrush brush2;
        private SolidColorBrush op_brush;

        private bool relative;
        /// <summary>
        /// Write-only and false by default. When an owner is set and mouse placement is off, false
        /// puts the dialog at the owner's top-left corner plus the offsets, and true centers it on
        /// the owner.
        /// </summary>
        public bool Relative
        {
            set { relative = value; }
        }

        private bool set_mouse_position;
        /// <summary>
        /// Takes effect only when OwnerWindow is set, and then it wins over Relative.
        /// </summary>
        public bool SetMousePosition
        {
            get { return set_mouse_position; }
            set { set_mouse_position = value; }
        }

        public MessageDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The buttons are not shown here; VisibleButton applies the type when the window loads.
        /// </summary>
        public MessageDialog(ButtonType type) : this()
        {
            this.buttontype = type;
        }

        /// <summary>
        /// Leaves buttontype at the enum's default value, so the buttons shown are those of
        /// whichever ButtonType member has that value.
        /// </summary>
        public MessageDialog(Color color1, Color color2, byte opacity = 255) : this()
        {
            this.SetColorBrush(color1, color2, opacity);
            this.SetColor();
        }

        /// <summary>
        /// Chains through this(type) to this(), so InitializeComponent runs and the named elements
        /// exist before SetColor paints them.
        /// </summary>
        public MessageDialog(ButtonType type, Color color1, Color color2, byte opacity = 255) : this(type)
        {
            this.SetColorBrush(color1, color2, opacity);
            this.SetColor();
        }

        /// <summary>
        /// Only switches elements to Visible and never hides any, so buttons not listed for a type
        /// keep whatever visibility the XAML gives them.
        /// </summary>
        private void VisibleButton()
        {
            switch (this.buttontype)
            {
                case ButtonType.NONE:
                    break;
                // OK is the only type that also reveals CloseButton; the other types leave it as
                // it is.
                case ButtonType.OK:
                    this.CloseButton.Visibility = Visibility.Visible;
                    this.OKBorder.Visibility = Visibility.Visible;
                    break;
                case ButtonType.OKCancel:
                    this.OKBorder.Visibility = Visibility.Visible;
                    this.CancelBorder.Visibility = Visibility.Visible;
                    break;
                case ButtonType.YesNo:
                    this.YesBorder.Visibility = Visibility.Visible;
                    this.NoBorder.Visibility = Visibility.Visible;
                    break;
                case ButtonType.YesNoCancel:
                    this.YesBorder.Visibility = Visibility.Visible;
                    this.NoBorder.Visibility = Visibility.Visible;
                    this.CancelBorder.Visibility = Visibility.Visible;
                    break;
                case ButtonType.RetryCancel:
                    this.RetryBorder.Visibility = Visibility.Visible;
                    this.CancelBorder.Visibility = Visibility.Visible;
                    break;
                case ButtonType.AbortRetryIgnore:
                    this.AbortBorder.Visibility = Visibility.Visible;
                    this.RetryBorder.Visibility = Visibility.Visible;
                    this.IgnoreBorder.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// ColorをSolidColorBrushに代入 opacityでOpacityを変更
        /// </summary>
        /// <param name="color1">Brush1(Brush3は同色でOpacity変更後)への代入値</param>
        /// <param name="color2">Brush2への代入値</param>
        /// <param name="opacity">Opacityの値</param>
        public void SetColorBrush(Color color1, Color color2, byte opacity = 255)
        {
            color_flag = true;

            brush1 = new SolidColorBrush(color1);
            brush2 = new SolidColorBrush(color2);
            SolidColorBrush brush3 = new SolidColorBrush(Color.FromArgb(opacity, color1.R, color1.G, color1.B));
            
            // The keys get the brushes in this mapping: "Brush3" holds the full color1, "Brush2"
            // holds color2 and "Brush1" holds color1 with the given opacity. Elements that look
            // these keys up dynamically switch to the new brushes.
            this.Resources["Brush3"] = brush1;
            this.Resources["Brush2"] = brush2;
            this.Resources["Brush1"] = brush3;
            // Same color as the "Brush1" resource but a separate instance; SetColor uses it for
            // the window background.
            op_brush = new SolidColorBrush(Color.FromArgb(opacity, color1.R, color1.G, color1.B));
        }

        /// <summary>
        /// PanelとボタンのColorを変更
        /// </summary>
        public void SetColor()
        {
            // Paints every button, shown or not, so any button that VisibleButton later reveals
            // already has the colors.
            if (!this.color_flag) { return; }
            this.BorderBrush = brush2;
            this.Background = op_brush;
            this.WindowTop.Background = brush1;
            this.TitleLabel.Foreground = brush2;
            this.CloseButton.Foreground = brush2;
            this.TextArea.Foreground = brush2;
            this.TextArea.Background = brush1;
            this.TextGrid.Background = brush1;
            this.OKBorder.BorderBrush = brush2;
            this.btnOK.Background = brush1;
            this.btnOK.Foreground = brush2;
            this.CancelBorder.BorderBrush = brush2;
            this.btnCancel.Background = brush1;
            this.btnCancel.Foreground = brush2;
            this.YesBorder.BorderBrush = brush2;
            this.btnYes.Background = brush1;
            this.btnYes.Foreground = brush2;
            this.NoBorder.BorderBrush = brush2;
            this.btnNo.Background = brush1;
            this.btnNo.Foreground = brush2;
            this.AbortBorder.BorderBrush = brush2;
            this.btnAbort.Background = brush1;
            this.btnAbort.Foreground = brush2;
            this.RetryBorder.BorderBrush = brush2;
            this.btnRetry.Background = brush1;
            this.btnRetry.Foreground = brush2;
            this.IgnoreBorder.BorderBrush = brush2;
            this.btnIgnore.Background = brush1;
            this.btnIgnore.Foreground = brush2;
        }

        private void control_Loaded(object sender, RoutedEventArgs e)
        {
            this.VisibleButton();
            // Only a dialog without buttons gets this drag handler, so it can be moved by pressing
            // anywhere in it; the handler is added on each Loaded event.
            if (this.buttontype == ButtonType.NONE)
            {
                this.MouseLeftButtonDown += (_, _) => { this.DragMove(); };//ドラッグ移動
            }

            // Placement is tried in this order: centered on the cursor, then at the owner's
            // top-left when Relative is false, then centered on the owner, then centered in the
            // work area. The offsets apply in all four cases.
            if (this.FOwnerWindow != null && this.set_mouse_position)
            {
                Point point = Mouse.GetPosition(FOwnerWindow);
                this.Left = FOwnerWindow.Left + FLeftOffset + point.X - this.Width / 2;
                this.Top = FOwnerWindow.Top + FTopOffset + point.Y - this.Height / 2;
            }
            else if (this.FOwnerWindow != null && !this.relative)
            {
                // e.g. owner Left 100 and LeftOffset 20 give Left 120, whatever the size of either
                // window.
                this.Left = FOwnerWindow.Left + FLeftOffset;
                this.Top = FOwnerWindow.Top + FTopOffset;
            }
            else if (this.FOwnerWindow != null)
            {
                //オーナーウィンドウが指定されていたら中央に表示
                this.Left = (FOwnerWindow.Width - this.Width) / 2 + FLeftOffset + FOwnerWindow.Left;
                // e.g. owner Height 600 at Top 40, dialog Height 200 and TopOffset 0 give Top
                // (600-200)/2+40 = 240.
                this.Top = (FOwnerWindow.Height - this.Height) / 2 + FTopOffset + FOwnerWindow.Top;
            }
            else
            {
                //オーナーウィンドウが指定されていなければ中央に表示
                this.Left = (SystemParameters.WorkArea.Width - this.Width) / 2 + FLeftOffset;
                this.Top = (SystemParameters.WorkArea.Height - this.Height) / 2 + FTopOffset;
            }
            // Clamps only the right and bottom edges against the work area size; e.g. work area
            // height 1040, Height 200 and Top 900 give Top 840.
            this.Left = this.Left > SystemParameters.WorkArea.Width - this.Width ? SystemParameters.WorkArea.Width - this.Width : this.Left;
            this.Top = this.Top > SystemParameters.WorkArea.Height - this.Height ? SystemParameters.WorkArea.Height - this.Height : this.Top;


            // Fills the title and body from the stored fields; this is the only place where
            // content reaches TextArea.
            this.TitleLabel.Content = this.window_title;
            this.TextArea.Text = this.content;
        }

        /// <summary>
        /// Moves the window while the left button is held; DragMove throws if the left button is
        /// not down, so it belongs on a left-button-down event.
        /// </summary>
        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Close_Window(object sender, RoutedEventArgs e)
        {
            // Closes with Result still None and DialogResult unset, so ShowDialog returns false.
            this.Close();
        }
        
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Every result button sets DialogResult to true, Cancel and No included, so only
            // Result shows which one was pressed. Setting DialogResult requires the window to have
            // been opened with ShowDialog.
            this.DialogResult = true;
            result = WindowResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel also makes ShowDialog return true; callers must compare Result with
            // WindowResult.Cancel.
            this.DialogResult = true;
            result = WindowResult.Cancel;
            this.Close();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            result = WindowResult.Yes;
            this.Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            result = WindowResult.No;
            this.Close();
        }

        private void btnAbort_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            result = WindowResult.Abort;
            this.Close();
        }

        private void btnRetry_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            result = WindowResult.Retry;
            this.Close();
        }

        private void btnIgnore_Click(object sender, RoutedEventArgs e)
        {
            // Ignore is shown only for AbortRetryIgnore; like the other buttons, it reports the
            // choice through Result.
            this.DialogResult = true;
            result = WindowResult.Ignore;
            this.Close();
        }
    }
}
