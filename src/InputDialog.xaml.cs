/*
 * Shows a WPF input dialog: the user types into TextArea, and pressing OK sets DialogResult and
 * Result to OK before closing, while the close button closes it with Result left at None. Callers
 * set WindowTitle, OwnerWindow, the offsets and SetMousePosition before showing it, because
 * control_Loaded reads them to fill the title and place the window. The color constructor, or
 * SetColorBrush followed by SetColor, builds three brushes and paints the named elements with
 * them; without SetColorBrush, SetColor does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;


namespace DialogForWPF
{
    /// <summary>
    /// InputDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class InputDialog : Window
    {
        //返り値用enum値
        private WindowResult result = WindowResult.None;
        /// <summary>
        /// Stays None unless OK was clicked, so reading it after ShowDialog returns tells a
        /// confirmed dialog from one that was just closed.
        /// </summary>
        public WindowResult Result { get => result; }

        //タイトル
        private string window_title = "InputDialog";
        /// <summary>
        /// Copied into TitleLabel only in control_Loaded; a change made after that is not shown.
        /// </summary>
        public string WindowTitle { get => window_title; set => window_title = value; }

        //本文文字
        public string ContentText { get => TextArea.Text; set => TextArea.Text = value; }

        //Windowの親Window
        private Window FOwnerWindow;
        /// <summary>
        /// Used only to place the dialog; it is a separate field and does not set Window.Owner.
        /// </summary>
        public Window OwnerWindow
        {
            get { return FOwnerWindow; }
            set { FOwnerWindow = value; }
        }
        //表示位置のオフセット
        private int FLeftOffset;
        /// <summary>
        /// Added to Left in every placement branch, in device-independent units.
        /// </summary>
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
        /// Set by SetColorBrush; while it is false, SetColor returns at once and the colors from
        /// XAML stay.
        /// </summary>
        public bool color_flag;
        private SolidColorBrush brush1;
        private SolidColorBrush brush2;
        private SolidColorBrush op_brush;

        private bool set_mouse_position;
        public bool SetMousePosition
        {
            get { return set_mouse_position; }
            set { set_mouse_position = value; }
        }

        public InputDialog()
        {
            InitializeComponent();
            // DragMove needs the left button held, which this event ensures, so pressing anywhere
            // not handled by a child element moves the window.
            this.MouseLeftButtonDown += (sender, e) => { this.DragMove(); };//ドラッグ移動
        }

        public InputDialog(Color color1, Color color2, byte opacity = 255) : this()
        {
            // The brushes must exist before SetColor reads them, hence this order; this() has
            // already run InitializeComponent, so the named elements exist.
            this.SetColorBrush(color1, color2, opacity);
            this.SetColor();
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
            // Same RGB as color1 with alpha set to opacity; e.g. opacity 128 gives the window
            // background an alpha of 128 out of 255, while WindowTop keeps color1 fully opaque.
            op_brush = new SolidColorBrush(Color.FromArgb(opacity, color1.R, color1.G, color1.B));
        }

        /// <summary>
        /// PanelのColorを変更
        /// </summary>
        public void SetColor()
        {
            if (!this.color_flag) { return; }
            this.BorderBrush = brush2;
            this.Background = op_brush;
            this.WindowTop.Background = brush1;
            this.TitleLabel.Foreground = brush2;
            this.CloseButton.Foreground = brush2;
            this.TextAreaBorder.BorderBrush = brush2;
            this.OKBorder.BorderBrush = brush2;
            this.btnOK.Background = brush1;
            this.btnOK.Foreground = brush2;
        }

        private void control_Loaded(object sender, RoutedEventArgs e)
        {
            this.TitleLabel.Content = this.window_title;

            if (this.FOwnerWindow != null && this.set_mouse_position)
            {
                // Centers the dialog on the cursor: e.g. owner Left 100, cursor X 200 relative to
                // the owner and dialog Width 300 give Left 100+200-150 = 150.
                Point point = Mouse.GetPosition(FOwnerWindow);
                this.Left = FOwnerWindow.Left + FLeftOffset + point.X - this.Width / 2;
                this.Top = FOwnerWindow.Top + FTopOffset + point.Y - this.Height / 2;
            }
            else if (this.FOwnerWindow != null)
            {
                //オーナーウィンドウが指定されていたら中央に表示
                this.Left = (FOwnerWindow.Width - this.Width) / 2 + FLeftOffset + FOwnerWindow.Left;
                // e.g. owner Width 800 at Left 50, dialog Width 300 and no offset give Left
                // (800-300)/2+50 = 300.
                this.Top = (FOwnerWindow.Height - this.Height) / 2 + FTopOffset + FOwnerWindow.Top;
            }            
            else
            {
                //オーナーウィンドウが指定されていなければ中央に表示
                this.Left = (SystemParameters.WorkArea.Width - this.Width) / 2 + FLeftOffset;
                this.Top = (SystemParameters.WorkArea.Height - this.Height) / 2 + FTopOffset;
            }
            // Pulls the window back if it would run past the right or bottom edge of the work
            // area; e.g. work area width 1920, Width 300 and Left 1800 give Left 1620. The left
            // and top edges are not checked.
            this.Left = this.Left > SystemParameters.WorkArea.Width - this.Width ? SystemParameters.WorkArea.Width - this.Width : this.Left;
            this.Top = this.Top > SystemParameters.WorkArea.Height - this.Height ? SystemParameters.WorkArea.Height - this.Height : this.Top;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult can only be set when the window was opened with ShowDialog; after Show,
            // setting it throws InvalidOperationException.
            this.DialogResult = true;
            result = WindowResult.OK;
            this.Close();
        }

        private void Close_Window(object sender, RoutedEventArgs e)
        {
            // Leaves Result at None and DialogResult unset, so ShowDialog returns false.
            this.Close();
        }
    }
}
