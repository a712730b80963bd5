/*
 * Runs a desktop clock window that shows the time and an optional date, redraws them from a 50 ms
 * dispatcher timer whenever the second changes, and lets a context menu and keyboard shortcuts
 * change the time format, date format, opacity, border and topmost behaviour. The window has two
 * modes, fixed by SetShowTitleBar before Initialize: a framed window whose border style comes from
 * the menu, or a borderless window with adjustable background opacity and drawn border thickness.
 * The menu check states are the shared state. Handlers check one item of a group and clear the
 * rest, then SetAppearance, DetermineWindowSize and ShowTime read those checks to restyle, resize
 * and redraw. Settings are read from the current user's registry during Initialize and written on
 * close or on request, and they can be purged before closing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Media.Effects;

namespace WpfClock
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class CMainWindow
    {
        /// <summary>
        /// Window caption text, returned by GetAppTitle and shown as the application name in the
        /// About window.
        /// </summary>
        private const string CAPTION_STRING                 = "Wpf Clock App v0.2";
        private const string SOFTWARE_STRING                = "Software";
        private const string ELVOVO_STRING                  = "ElvoVo";
        private const string WPF_CLOCK_STRING               = "WpfClock";
        /// <summary>
        /// Registry path, relative to HKEY_CURRENT_USER, under which every setting value below is
        /// read and written. DeleteKey removes its last segment and, if that empties it, the
        /// segment before.
        /// </summary>
        private const string WPF_CLOCK_PATH_STRING          = SOFTWARE_STRING + "\\" + ELVOVO_STRING + "\\" + WPF_CLOCK_STRING;
        private const string WINDOW_POS_TOP_STRING          = "WindowPosTop";
        private const string WINDOW_POS_LEFT_STRING         = "WindowPosLeft";
        private const string BORDER_THICKNESS_STRING        = "BorderThickness";
        private const string BORDER_TYPE_STRING             = "BorderType";
        private const string ALWAYS_ON_TOP_STRING           = "AlwaysOnTop";
        private const string DRAGGABLE_STRING               = "Draggable";
        private const string SHOW_TITLE_BAR_STRING          = "ShowTitleBar";
        private const string DISPLAY_MODE_STRING            = "DisplayMode";
        /// <summary>
        /// The value stored under this name is a boolean, where true means the 24-hour format.
        /// </summary>
        private const string TIME_FORMAT_STRING             = "24Hour";
        private const string DATE_FORMAT_STRING             = "DateFormat";
        /// <summary>
        /// Prompt for the Yes/No/Cancel dialog that OnCloseClearRegistryApp shows before it purges
        /// the stored settings.
        /// </summary>
        private const string CONFIRM_REGISTRY_PURGE_STRING  = "Do you wish to remove all settings stored in the registry?";
        private const string GREGS_WPF_CLOCK_STRING         = "Seldenor's WPF Clock";

        private const double INNER_MARGIN = 15.0;
        /// <summary>
        /// Extra padding that DetermineWindowSize adds once to both the computed width and the
        /// computed height.
        /// </summary>
        private const double OUTER_MARGIN =  8.0;

        /// <summary>
        /// Opacity choices for the borderless mode, saved to the registry as their int values. The
        /// member order therefore fixes the meaning of values already stored, and 0 is written when
        /// no opacity item is checked.
        /// </summary>
        private enum EOpacity
        {
            OPACITY_UNDEFINED    = 0,
            OPACITY_CLICK_THROUGH,
            OPACITY_TRANSPARENT,
            OPACITY_TRANSLUCENT,
            OPACITY_25_PERCENT    ,
            OPACITY_50_PERCENT    ,
            OPACITY_75_PERCENT    ,
            OPACITY_100_PERCENT
        }

        /// <summary>
        /// Frame styles for the title-bar mode, saved as ints under BorderType. Reordering the
        /// members would remap saved values, and 0 is written when no style item is checked.
        /// </summary>
        private enum EBorder
        {
            BORDER_UNDEFINED = 0,
            BORDER_SINGLEBORDER,
            BORDER_3DBORDER,
            BORDER_TOOLWINDOW
        }

        /// <summary>
        /// Date display choices saved as ints under DateFormat. SaveStateSettings never writes
        /// DATE_UNDEFINED because it falls back to DATE_NONE, and LoadStateSettings ignores 0 and
        /// any value above 4.
        /// </summary>
        private enum EDateFormat : int
        {
            DATE_UNDEFINED = 0,
            DATE_NONE,
            DATE_LONG,
            DATE_SHORT,
            DATE_ISO
        };

        /// <summary>
        /// Background brushes for the borderless mode, all white and differing only in alpha. Alpha
        /// 0 lets mouse clicks fall through the transparent window to whatever lies beneath it.
        /// Alpha 1 looks the same but still receives clicks. Alpha 64, 128 and 192 out of 255 give
        /// roughly 25, 50 and 75 percent.
        /// </summary>
        private readonly System.Windows.Media.Brush  m_brushClickThrough = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
        private readonly System.Windows.Media.Brush  m_brushTransparent  = new SolidColorBrush(Color.FromArgb(1, 255, 255, 255));
        private readonly System.Windows.Media.Brush  m_brush25Percent    = new SolidColorBrush(Color.FromArgb(64, 255, 255, 255));
        private readonly System.Windows.Media.Brush  m_brush50Percent    = new SolidColorBrush(Color.FromArgb(128, 255, 255, 255));
        private readonly System.Windows.Media.Brush  m_brush75Percent    = new SolidColorBrush(Color.FromArgb(192, 255, 255, 255));
        private readonly System.Windows.Media.Brush  m_brushOpaque       = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        /// <summary>
        /// Rendered text sizes, measured once in InitializeAppearance from sample strings, plus the
        /// last computed window size. DetermineWindowSize combines them.
        /// </summary>
        private System.Windows.Size                  m_sizeDate          = new Size(0, 0);
        private System.Windows.Size                  m_sizeTime12        = new Size(0, 0);
        private System.Windows.Size                  m_sizeTime24        = new Size(0, 0);
        private System.Windows.Size                  m_sizeWindow        = new Size(0, 0);
        /// <summary>
        /// Short day names indexed by (int)DayOfWeek, which runs from Sunday as 0 to Saturday as 6.
        /// The array must stay in Sunday-first order.
        /// </summary>
        private readonly System.String[]             m_straDaysOfWeek    = { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };

        /// <summary>
        /// Last date and time text shown. The copy handlers use these cached values so that what
        /// goes on the clipboard matches the screen.
        /// </summary>
        private System.String                        m_strDate           = "";
        private System.String                        m_strTime           = "";
        /// <summary>
        /// Drawn border width on every side in the borderless mode. The thicker and thinner steps
        /// keep it between 0 and 10.
        /// </summary>
        private double                               m_dBorderThickness;
        /// <summary>
        /// Hour at which the date text was last rebuilt. No real hour reaches 24, so the first
        /// ShowTime, and the first one after each activation, always rebuilds the date.
        /// </summary>
        private int                                  m_iLastHour         = 24;
        /// <summary>
        /// Second shown last. No real second is -1, so the first timer tick always redraws.
        /// </summary>
        private int                                  m_iLastSecond       = -1;
        /// <summary>
        /// Cleared only after the registry purge, so that the Closing handler does not write the
        /// settings back.
        /// </summary>
        private bool                                 m_bSaveSettingsOnExit = true;
        /// <summary>
        /// Set by SetShowTitleBar before Initialize. It selects framed mode for the rest of the
        /// window's life.
        /// </summary>
        private bool                                 m_bShowTitleBar     = false;
        /// <summary>
        /// True only when the OS reports version 6.0 or 6.1. In that case DWM blur-behind backs the
        /// translucent mode and its menu item is offered.
        /// </summary>
        private bool                                 m_bOkForGlass       = false;

        /// <summary>
        /// Fires every 50 ms once Initialize starts it. OnTimerTick redraws only when the second
        /// has changed.
        /// </summary>
        private readonly DispatcherTimer             SystemTimer         = new DispatcherTimer();

        public CMainWindow()
        {
            // Only major version 6 with minor 0 or 1 qualifies. Any earlier or later version
            // leaves glass off, so ApplyGlass does nothing and the translucent item stays hidden.
            System.Version v = System.Environment.OSVersion.Version;
            if (( v.Major == 6 ) && (v.Minor >= 0 ) && ( v.Minor <= 1 ))
            {
                m_bOkForGlass = true;
            }
            else
            {
                m_bOkForGlass = false;
            }
        }

        public System.String GetAppTitle()
        {
            return CAPTION_STRING;
        }

        /// <summary>
        /// Must be called before Initialize. InitializeAppearance reads the flag at that point, and
        /// WPF refuses to change AllowsTransparency once the window has been shown.
        /// </summary>
        public void SetShowTitleBar()
        {
            m_bShowTitleBar = true;
        }

        /// <summary>
        /// The order matters. InitializeComponent runs first because every later step touches named
        /// menu items and labels. Settings load before the appearance setup so that the border
        /// thickness and check states are already in place. The timer starts last, so the first
        /// tick sees a finished window.
        /// </summary>
        public void Initialize()
        {
            InitializeComponent();
            LoadStateSettings();
            ManageSubscriptions();
            InitializeAppearance();
            SetAppearance();
            // Polling every 50 ms keeps the shown second within about a twentieth of a second of
            // the real change. It does not redraw twenty times a second, because OnTimerTick
            // compares seconds first.
            SystemTimer.Interval = new System.TimeSpan(0, 0, 0, 0, 50);
            SystemTimer.Start();
        }

        /// <summary>
        /// A single method attaches and detaches the same handlers, which keeps the two lists in
        /// step. OnWindowClosing calls it with false, and that also stops timer ticks from reaching
        /// the window after close.
        /// </summary>
        private void ManageSubscriptions( bool bSubscribe = true )
        {
            if (bSubscribe == true)
            {
                this.MouseDown += OnWindowMouseDown;
                this.Activated += OnWindowActivated;
                this.Deactivated += OnWindowDeactivated;
                this.Closing += OnWindowClosing;
                this.KeyDown += OnKeyDown;
                this.SystemTimer.Tick += OnTimerTick;
            }
            else
            {
                this.MouseDown -= OnWindowMouseDown;
                this.Activated -= OnWindowActivated;
                this.Deactivated -= OnWindowDeactivated;
                this.Closing -= OnWindowClosing;
                this.KeyDown -= OnKeyDown;
                this.SystemTimer.Tick -= OnTimerTick;
            }
        }

        /// <summary>
        /// Sets mode-specific window properties and menu visibility, then measures the sample
        /// strings. It must run after LoadStateSettings because it reads m_dBorderThickness.
        /// </summary>
        private void InitializeAppearance()
        {
            if (m_bShowTitleBar == true)
            {
                // A visible WindowStyle frame cannot be combined with AllowsTransparency.
                // Transparency is therefore turned off before the style is set, and the grid gets
                // an opaque white fill.
                this.AllowsTransparency = false;
                this.WindowStyle = WindowStyle.SingleBorderWindow;
                gridMain.Background = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            }

            // Framed mode hides the border-width and opacity items, which apply only to the
            // borderless window. Borderless mode instead hides the frame-style items and checks
            // Single Border as a neutral value.
            if ( m_bShowTitleBar == true )
            {
                menuBorderSeparator.Visibility = System.Windows.Visibility.Hidden;
                menuBorderThicker.Visibility   = System.Windows.Visibility.Hidden;
                menuBorderThinner.Visibility   = System.Windows.Visibility.Hidden;
                menuClickThrough.Visibility    = System.Windows.Visibility.Hidden;
                menuTransparent.Visibility     = System.Windows.Visibility.Hidden;
                menuTranslucent.Visibility     = System.Windows.Visibility.Hidden;
                menu25Percent.Visibility       = System.Windows.Visibility.Hidden;
                menu50Percent.Visibility       = System.Windows.Visibility.Hidden;
                menu75Percent.Visibility       = System.Windows.Visibility.Hidden;
                menuOpaque.Visibility          = System.Windows.Visibility.Hidden;
            }
            else
            {
                // Translucent mode depends on DWM blur, so its item is visible only where
                // m_bOkForGlass holds.
                if (m_bOkForGlass == true)
                {
                    menuTranslucent.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    menuTranslucent.Visibility = System.Windows.Visibility.Hidden;
                }
                menuSingleBorder.Visibility    = System.Windows.Visibility.Hidden;
                menu3DBorder.Visibility        = System.Windows.Visibility.Hidden;
                menuToolWindow.Visibility      = System.Windows.Visibility.Hidden;
                menuSingleBorder.IsChecked     = true;
                menu3DBorder.IsChecked         = false;
                menuToolWindow.IsChecked       = false;
                // At thickness 0 there is nothing left to thin, so the Thinner item starts
                // disabled.
                menuBorderThinner.IsEnabled    = (m_dBorderThickness > 0.0);
            }
            // The samples use wide digits and a long weekday and month, so they give upper bounds.
            // The window is sized once and does not jitter as the digits change. The 12-hour
            // sample includes the AM/PM suffix, so it is wider than the 24-hour one.
            m_sizeDate   = MeasureString("Wednesday, September 99, 2099", lblDate);
            m_sizeTime12 = MeasureString("99:99:99 AM",                   lblTime);
            m_sizeTime24 = MeasureString("99:99:99",                      lblTime);
        }

        /// <summary>
        /// Measures the string as it would render with the label's font family, style, weight,
        /// stretch and size. It returns a 0 by 0 size when no label is given.
        /// </summary>
        private System.Windows.Size MeasureString( System.String strCandidate, System.Windows.Controls.Label lblTest )
        {
            if ( lblTest == null )
            {
                return new Size( 0, 0 );
            }
            // FormattedText lays the string out without a width limit, so Width is the single-line
            // width of the whole string.
            var formattedText = new FormattedText(
                strCandidate,
                System.Globalization.CultureInfo.CurrentUICulture,
                System.Windows.FlowDirection.LeftToRight,
                new Typeface(lblTest.FontFamily, lblTest.FontStyle, lblTest.FontWeight, lblTest.FontStretch ),
                lblTest.FontSize,
                System.Windows.Media.Brushes.Black );
            System.Windows.Size size = new Size();
            size.Width  = formattedText.Width;
            size.Height = formattedText.Height;
            return size;
        }

        /// <summary>
        /// Applies the check states of the opacity and border groups to the window. It is called
        /// once from Initialize and after every opacity, border-style, time-format and date-format
        /// change.
        /// </summary>
        private void SetAppearance()
        {
            // Passing the translucent check turns blur on when that item is checked and off for
            // every other mode. The call has no effect unless glass is allowed and the window
            // already has a handle.
            ApplyGlass(menuTranslucent.IsChecked);
         
            // Translucent mode runs without a drawn border. Any existing thickness drops to 0, the
            // window moves down by the old thickness, and both thickness items are disabled.
            // IncreaseBorderThickness and DecreaseBorderThickness test the same check, so the
            // keyboard steps are blocked as well.
            if (menuTranslucent.IsChecked == true)
            {
                if (m_dBorderThickness > 0)
                {
                    Top += m_dBorderThickness;
                    m_dBorderThickness = 0;
                    brdrMain.BorderThickness = new Thickness(m_dBorderThickness, m_dBorderThickness, m_dBorderThickness, m_dBorderThickness);
                }
                menuBorderThinner.IsEnabled = false;
                menuBorderThicker.IsEnabled = false;
            }
            else
            {
                // Outside translucent mode the items follow the 0 to 10 range. At 0 only Thicker
                // is enabled, and at 10 only Thinner is enabled.
                menuBorderThinner.IsEnabled = (m_dBorderThickness > 0.0);
                menuBorderThicker.IsEnabled = (m_dBorderThickness < 10.0);
            }

            // Framed mode maps the checked style item to a WindowStyle. If no item is checked, the
            // current style is kept.
            if ( m_bShowTitleBar == true )
            {
                if (menuSingleBorder.IsChecked == true)
                {
                    this.WindowStyle = WindowStyle.SingleBorderWindow;
                }
                else if (menu3DBorder.IsChecked == true)
                {
                    this.WindowStyle = WindowStyle.ThreeDBorderWindow;
                }
                else if (menuToolWindow.IsChecked == true)
                {
                    this.WindowStyle = WindowStyle.ToolWindow;
                }
            }
            else
            {
                // Items are tested in menu order and the first checked one wins. Translucent uses
                // the alpha-1 brush so the blur behind shows through. With nothing checked, the
                // background falls back to opaque.
                if (menuClickThrough.IsChecked == true)
                {
                    brdrMain.Background = m_brushClickThrough;
                }
                else if (menuTransparent.IsChecked == true)
                {
                    brdrMain.Background = m_brushTransparent ;
                }
                else if (menuTranslucent.IsChecked == true)
                {
                    brdrMain.Background = m_brushTransparent;
                }
                else if (menu25Percent.IsChecked == true)
                {
                    brdrMain.Background = m_brush25Percent ;
                }
                else if (menu50Percent.IsChecked == true)
                {
                    brdrMain.Background = m_brush50Percent ;
                }
                else if (menu75Percent.IsChecked == true)
                {
                    brdrMain.Background = m_brush75Percent ;
                }
                else if (menuOpaque.IsChecked == true)
                {
                    brdrMain.Background = m_brushOpaque ;
                }
                else
                {
                    brdrMain.Background = m_brushOpaque ;
                }
            }
        }

        /// <summary>
        /// Rebuilds the time text on every call. The date text is rebuilt only when the current
        /// hour is lower than m_iLastHour or when bNewDateFormat forces it, so the date normally
        /// refreshes after midnight rather than every second.
        /// </summary>
        private void ShowTime( bool bNewDateFormat = false )
        {
            System.DateTime dttmNow = System.DateTime.Now;
            if (menu24Hour.IsChecked == true)
            {
                // The 24-hour form pads every field to two digits, so 7:05:09 becomes 07:05:09.
                m_strTime      = string.Format("{0:D2}:{1:D2}:{2:D2}", dttmNow.Hour, dttmNow.Minute, dttmNow.Second);
                this.lblTime.Content = m_strTime;
                this.m_iLastSecond   = dttmNow.Second;
            }
            else
            {
                // The PM flag is set from the raw hour (12 to 23) before the hour is reduced. Hour
                // 0 shows as 12 AM, 12 as 12 PM, 13 as 1 PM and 23 as 11 PM. The hour is not
                // padded, so 9:05:09 AM is narrower than the measured sample.
                int hour = dttmNow.Hour;
                bool bAfternoon = (hour > 11);
                if (hour == 0)
                {
                    hour = 12;
                }
                else if (hour > 12)
                {
                    hour -= 12;
                }

                m_strTime      = string.Format("{0}:{1:D2}:{2:D2} {3}", hour, dttmNow.Minute, dttmNow.Second, ((bAfternoon == true) ? "PM" : "AM"));
                this.lblTime.Content = m_strTime;
                this.m_iLastSecond   = dttmNow.Second;
            }

            // Example: started at 10:00, the date is built and 10 is stored. From 11:00 onward the
            // test 11 < 10 fails, so nothing is rebuilt. At 0:00 the test 0 < 10 passes and the
            // new day's date appears. Date-format handlers bypass this test by passing true.
            if ((dttmNow.Hour < m_iLastHour) || (bNewDateFormat == true))
            {
                if (menuIsoDate.IsChecked == true)
                {
                    // The ISO form is the short day name followed by a four-digit year, a
                    // two-digit month and a two-digit day joined by hyphens.
                    m_strDate            = string.Format("{0} {1:D4}-{2:D2}-{3:D2}", m_straDaysOfWeek[(int)dttmNow.DayOfWeek], dttmNow.Year, dttmNow.Month, dttmNow.Day);
                    this.lblDate.Content = m_strDate ;
                }
                else
                {
                    // The short form joins the short day name with the culture's short date. The
                    // long form is the culture's long date on its own. With No Date checked this
                    // branch still runs and fills the hidden label with the long form, so Copy
                    // Date still has text.
                    m_strDate = (menuShortDate.IsChecked == true ? m_straDaysOfWeek[(int)dttmNow.DayOfWeek] + " " + dttmNow.ToShortDateString() : dttmNow.ToLongDateString() );
                    this.lblDate.Content = m_strDate ;
                }
                m_iLastHour = dttmNow.Hour;
            }
        }

        /// <summary>
        /// Grows the drawn border by 1 on each side, up to 10, and only in borderless mode outside
        /// translucent. The window grows by 2 in each dimension and moves up and left by 1, which
        /// keeps the text in place on screen. At a top or left edge where Top or Left is 0 or less,
        /// it only grows downward or rightward.
        /// </summary>
        private void IncreaseBorderThickness()
        {
            if ((m_bShowTitleBar == false) && (menuTranslucent.IsChecked == false) && (m_dBorderThickness < 10))
            {
                m_dBorderThickness += 1;
                brdrMain.BorderThickness = new Thickness(m_dBorderThickness, m_dBorderThickness, m_dBorderThickness, m_dBorderThickness);
                menuBorderThinner.IsEnabled = true;
                Height += 2;
                Width += 2;
                if (Top > 0)
                {
                    Top -= 1;
                }
                if (Left > 0)
                {
                    Left -= 1;
                }
            }
            // Evaluated even when no step was taken, so the Thicker item always matches the limit,
            // for example disabled at 10.
            menuBorderThicker.IsEnabled = (m_dBorderThickness < 10.0);
        }

        /// <summary>
        /// Reverses IncreaseBorderThickness. The thickness drops by 1 to a floor of 0, the window
        /// shrinks by 2 each way, and it moves down and right by 1 so the text stays in place.
        /// </summary>
        private void DecreaseBorderThickness()
        {
            if ((m_bShowTitleBar == false) && (menuTranslucent.IsChecked == false) && (m_dBorderThickness > 0.0))
            {
                m_dBorderThickness -= 1;
                brdrMain.BorderThickness = new Thickness(m_dBorderThickness, m_dBorderThickness, m_dBorderThickness, m_dBorderThickness);
                Height -= 2;
                Width  -= 2;
                Top    += 1;
                Left   += 1;
                menuBorderThicker.IsEnabled = true;
           }
            // Evaluated even when no step was taken, so the Thinner item is disabled once the
            // thickness reaches 0.
            menuBorderThinner.IsEnabled = (m_dBorderThickness > 0.0);
        }

        /// <summary>
        /// Computes the window size needed for the current time and date formats. Unless
        /// bResizeWindow is false, it applies that size while keeping the horizontal centre.
        /// </summary>
        private void DetermineWindowSize(bool bResizeWindow = true)
        {
            // The frame is whatever the window measures beyond gridMain's rendered size, such as
            // the title bar and edges in framed mode. The same formula therefore works in both
            // modes.
            double frameHeight = this.Height - gridMain.RenderSize.Height;
            double frameWidth  = this.Width  - gridMain.RenderSize.Width;
            // Height always uses the 12-hour measurement, which has the same font as the 24-hour
            // one. The date line and 8 units of spacing are added unless No Date is checked.
            double height      = m_sizeTime12.Height + (menuNoDate.IsChecked == true ? 0 : m_sizeDate.Height + 8);
            double width       = (menu24Hour.IsChecked == true ? m_sizeTime24.Width : m_sizeTime12.Width);
            // Width is the wider of the selected time sample and the date sample, even when the
            // date is hidden.
            if (width < m_sizeDate.Width)
            {
                width = m_sizeDate.Width;
            }
            // Worked example: time 40 high and 200 wide, date 20 high and 260 wide, frame 16 by
            // 16. Height is 40 + 20 + 8 + 8 + 16 = 92, and width is 260 + 8 + 16 = 284.
            height += (OUTER_MARGIN + frameHeight);
            width  += (OUTER_MARGIN + frameWidth);
            m_sizeWindow.Height = height;
            m_sizeWindow.Width  = width;
            if (bResizeWindow == true)
            {
                // Half the width change is added to Left, so the window resizes around its centre.
                // Going from 300 to 260 wide gives a delta of 20, which moves Left right by 20.
                // Left is then clamped at 0 so the window stays on the left screen edge.
                double delta = ((this.Width - width) / 2.0);
                this.Height = height;
                this.Width  = width;
                this.Left  += delta;
                if (this.Left < 0)
                {
                    this.Left = 0;
                }
            }
        }

        /// <summary>
        /// Turns DWM blur-behind on or off for the whole window. It returns without change when
        /// composition is off or the window has no handle yet, as happens before the window is
        /// first shown. OnWindowActivated repeats the call once a handle exists.
        /// </summary>
        private void ApplyGlass(bool bUseGlass)
        {
            // Vista and Win 7 ...
            if (m_bOkForGlass == true)
            {
                if (CNativeMethods.DwmIsCompositionEnabled() == false)
                {
                    return;
                }

                IntPtr hWnd = new WindowInteropHelper(this).Handle;

                if (hWnd == IntPtr.Zero)
                {
                    return;
                }

                HwndSource hwndSource = HwndSource.FromHwnd(hWnd);

                // Both the WPF background and the HWND composition background must be transparent.
                // Otherwise the window's own fill would paint over the blur.
                this.Background = Brushes.Transparent;

                hwndSource.CompositionTarget.BackgroundColor = Colors.Transparent;

                CNativeMethods.DWM_BLURBEHIND dwmbb = new CNativeMethods.DWM_BLURBEHIND();
                // A zero hRgnBlur, with the blur-region flag set, applies the blur to the whole
                // client area. fEnable carries the on or off choice.
                dwmbb.dwFlags                       = (CNativeMethods.DWM_BB.DWM_BB_ENABLE | CNativeMethods.DWM_BB.DWM_BB_BLURREGION | CNativeMethods.DWM_BB.DWM_BB_TRANSITIONONMAXIMIZED);
                dwmbb.fEnable                       = bUseGlass;
                dwmbb.hRgnBlur                      = IntPtr.Zero;
                dwmbb.fTransitionOnMaximized        = true;

                CNativeMethods.DwmEnableBlurBehindWindow(hWnd, ref dwmbb);
            }
       }

        /// <summary>
        /// Writes one value under Software, then the group key, then the app key, creating the
        /// group and app keys as needed.
        /// </summary>
        private void SaveSetting(System.String strGroupName, System.String strAppName, System.String strValueName, object value)
        {
            Microsoft.Win32.RegistryKey rkSoftware = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(SOFTWARE_STRING, true);
            Microsoft.Win32.RegistryKey rkGroup    = rkSoftware.CreateSubKey(strGroupName);
            Microsoft.Win32.RegistryKey rkApp      = rkGroup   .CreateSubKey(strAppName);
            rkApp.SetValue(strValueName, value);
        }

        /// <summary>
        /// Writes a value to a path given relative to HKEY_CURRENT_USER. CreateSubKey opens the key
        /// if it already exists. SetValue stores an Int32 as a DWORD and stores other types, such
        /// as double and bool, as their string form.
        /// </summary>
        private void SaveSetting(System.String strRegistryPath, System.String strValueName, object value)
        {
            Microsoft.Win32.RegistryKey rkApp = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(strRegistryPath );
            if ( rkApp != null )
            {
                rkApp.SetValue( strValueName, value );
            }
        }

        
        /// <summary>
        /// Reads a value as text under Software, then the group key, then the app key. It returns
        /// an empty string when either key is missing. A missing value makes ToString run on null,
        /// and the catch turns that into the same empty string.
        /// </summary>
        private System.String LoadSetting(System.String strGroupName, System.String strAppName, System.String strValueName)
        {
            Microsoft.Win32.RegistryKey rkSoftware = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(SOFTWARE_STRING, true);
            Microsoft.Win32.RegistryKey rkGroup    = rkSoftware.OpenSubKey ( strGroupName );
            if (rkGroup == null)
            {
                return "";
            }
            Microsoft.Win32.RegistryKey rkApp      = rkGroup.OpenSubKey( strAppName );
            if (rkApp == null)
            {
                return "";
            }
            object value    = rkApp  .GetValue   (strValueName);
            try
            {
                return value.ToString();
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Path-based read used by LoadStateSettings. A missing key or a missing value both give an
        /// empty string, which callers treat as "not stored" and so keep their defaults.
        /// </summary>
        private System.String LoadSetting(System.String strRegistryPath, System.String strValueName)
        {
            Microsoft.Win32.RegistryKey rkApp = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strRegistryPath, true);
            if (rkApp == null)
            {
                return "";
            }
            object value = rkApp.GetValue(strValueName);
            try
            {
                return value.ToString();
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Removes the app key and everything under it. If the group key is left with no subkeys,
        /// it is removed too. The false argument means a missing app key is not an error.
        /// </summary>
        private void DeleteKey(System.String strGroupName, System.String strAppName)
        {
            Microsoft.Win32.RegistryKey rkSoftware = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(SOFTWARE_STRING, true);
            Microsoft.Win32.RegistryKey rkGroup    = rkSoftware.OpenSubKey ( strGroupName, true );
            if (rkGroup != null)
            {
                rkGroup.DeleteSubKeyTree(strAppName, false);
                System.String[] subKeys = rkGroup.GetSubKeyNames();
                if (subKeys.Length == 0)
                {
                    /// If no subkeys remain then delete the group key.
                    rkGroup.Close();
                    // The group key handle is closed before the parent key deletes it.
                    rkSoftware.DeleteSubKey(strGroupName);
                }
            }
        }

        /// <summary>
        /// Writes the position, the topmost and draggable toggles, the time and date formats, and
        /// the appearance values for the current mode. It is called on close and from the Save
        /// Settings menu item.
        /// </summary>
        private void SaveStateSettings()
        {
            if (m_bSaveSettingsOnExit == false)
            {
                return;
            }
            SaveSetting(WPF_CLOCK_PATH_STRING, WINDOW_POS_TOP_STRING, this.Top);
            SaveSetting(WPF_CLOCK_PATH_STRING, WINDOW_POS_LEFT_STRING, this.Left);
            // Menu checks are stored as the text True or False. LoadStateSettings reads any value
            // other than empty, "0" or "false" as checked.
            SaveSetting(WPF_CLOCK_PATH_STRING, ALWAYS_ON_TOP_STRING, this.menuAlwaysOnTop.IsChecked);
            SaveSetting(WPF_CLOCK_PATH_STRING, DRAGGABLE_STRING, this.menuDraggable.IsChecked);
            SaveSetting(WPF_CLOCK_PATH_STRING, TIME_FORMAT_STRING, this.menu24Hour.IsChecked);

            // DATE_NONE is the fallback, so when only No Date is checked the value written is
            // DATE_NONE.
            EDateFormat dateFormat = EDateFormat.DATE_NONE;

            if (this.menuLongDate.IsChecked == true)
            {
                dateFormat = EDateFormat.DATE_LONG;
            }
            else if (this.menuShortDate.IsChecked == true)
            {
                dateFormat = EDateFormat.DATE_SHORT;
            }
            else if (this.menuIsoDate.IsChecked == true)
            {
                dateFormat = EDateFormat.DATE_ISO;
            }

            SaveSetting(WPF_CLOCK_PATH_STRING, DATE_FORMAT_STRING, (int)dateFormat );

            // Each mode saves only its own appearance values. The other mode's stored values stay
            // as they were for the next start in that mode.
            if ( m_bShowTitleBar == true )
            {
                EBorder eBorder = EBorder.BORDER_UNDEFINED;
                if (this.menuSingleBorder.IsChecked == true)
                {
                    eBorder = EBorder.BORDER_SINGLEBORDER;
                }
                else if (this.menu3DBorder.IsChecked == true)
                {
                    eBorder = EBorder.BORDER_3DBORDER;
                }
                else if (this.menuToolWindow.IsChecked == true)
                {
                    eBorder = EBorder.BORDER_TOOLWINDOW;
                }
                SaveSetting(WPF_CLOCK_PATH_STRING, BORDER_TYPE_STRING, (int)eBorder );
            }
            else
            {
                SaveSetting(WPF_CLOCK_PATH_STRING, BORDER_THICKNESS_STRING, m_dBorderThickness );
                EOpacity eOpacity = EOpacity.OPACITY_UNDEFINED;
                if (this.menuClickThrough.IsChecked == true)
                {
                    eOpacity = EOpacity.OPACITY_CLICK_THROUGH;
                }
                else if (this.menuTransparent.IsChecked == true)
                {
                    eOpacity = EOpacity.OPACITY_TRANSPARENT;
                }
                else if (this.menuTranslucent.IsChecked == true)
                {
                    eOpacity = EOpacity.OPACITY_TRANSLUCENT;
                }
                else if (this.menu25Percent.IsChecked == true)
                {
                    eOpacity = EOpacity.OPACITY_25_PERCENT;
                }
                else if (this.menu50Percent.IsChecked == true)
                {
                    eOpacity = EOpacity.OPACITY_50_PERCENT;
                }
                else if (this.menu75Percent.IsChecked == true)
                {
                    eOpacity = EOpacity.OPACITY_75_PERCENT;
                }
                else if (this.menuOpaque.IsChecked == true)
                {
                    eOpacity = EOpacity.OPACITY_100_PERCENT;
                }
                SaveSetting(WPF_CLOCK_PATH_STRING, DISPLAY_MODE_STRING, (int)eOpacity );
            }
        }

        /// <summary>
        /// Restores the values written by SaveStateSettings. Every value is optional: an empty,
        /// missing or unparsable value leaves its item at the default, or falls back to a fixed
        /// choice where one is coded. Initialize calls it after InitializeComponent.
        /// </summary>
        private void LoadStateSettings()
        {
            string strTop = LoadSetting(WPF_CLOCK_PATH_STRING, WINDOW_POS_TOP_STRING);
            string strLeft = LoadSetting(WPF_CLOCK_PATH_STRING, WINDOW_POS_LEFT_STRING);
            // The position is restored only when both coordinates are present and both parse. If
            // either fails, neither is applied, so the window never gets a half-restored position.
            if (strTop != null && strTop.Length > 0 && strLeft != null && strLeft.Length > 0)
            {
                double dTop = 0.0, dLeft = 0.0;
                bool bConversionOkay;
                try
                {
                    dTop = System.Convert.ToDouble(strTop);
                    dLeft = System.Convert.ToDouble(strLeft);
                    bConversionOkay = true;
                }
                catch
                {
                    bConversionOkay = false;
                }
                if (bConversionOkay == true)
                {
                    Top = dTop;
                    Left = dLeft;
                }
            }
            string strAlwaysOnTop = LoadSetting(WPF_CLOCK_PATH_STRING, ALWAYS_ON_TOP_STRING);
            // Checked unless the value is empty, "0" or "false" in any letter case. A stored True
            // therefore checks the item.
            menuAlwaysOnTop.IsChecked = ((strAlwaysOnTop != null) && (strAlwaysOnTop.Length > 0) && (strAlwaysOnTop != "0") && (strAlwaysOnTop.ToLower() != "false"));
            string strDraggable = LoadSetting(WPF_CLOCK_PATH_STRING, DRAGGABLE_STRING);
            menuDraggable.IsChecked = ((strDraggable != null) && (strDraggable.Length > 0) && (strDraggable != "0") && (strDraggable.ToLower() != "false"));

            // Framed mode restores the border style. An unknown number, a parse failure or a
            // missing value all check Single Border.
            if ( m_bShowTitleBar == true )
            {
                string strBorderType = LoadSetting(WPF_CLOCK_PATH_STRING, BORDER_TYPE_STRING);
                if ((strBorderType != null) && (strBorderType.Length > 0))
                {
                    EBorder eBorder = EBorder.BORDER_UNDEFINED;
                    try
                    {
                        eBorder = (EBorder)System.Convert.ToInt32(strBorderType);
                        if (eBorder == EBorder.BORDER_SINGLEBORDER)
                        {
                            menuSingleBorder.IsChecked = true;
                            menu3DBorder.IsChecked = false;
                            menuToolWindow.IsChecked = false;
                        }
                        if (eBorder == EBorder.BORDER_3DBORDER)
                        {
                            menuSingleBorder.IsChecked = false;
                            menu3DBorder.IsChecked = true;
                            menuToolWindow.IsChecked = false;
                        }
                        else if (eBorder == EBorder.BORDER_TOOLWINDOW)
                        {
                            menuSingleBorder.IsChecked = false;
                            menu3DBorder.IsChecked = false;
                            menuToolWindow.IsChecked = true;
                        }
                        else
                        {
                            menuSingleBorder.IsChecked = true;
                            menu3DBorder.IsChecked = false;
                            menuToolWindow.IsChecked = false;
                        }
                    }
                    catch
                    {
                        menuSingleBorder.IsChecked = true;
                        menu3DBorder.IsChecked     = false;
                        menuToolWindow.IsChecked   = false;
                    }
                }
                else
                {
                    menuSingleBorder.IsChecked = true;
                    menu3DBorder.IsChecked = false;
                    menuToolWindow.IsChecked = false;
                }
            }
            else
            {
                // A stored thickness is applied to brdrMain directly. Without one, the top edge of
                // brdrMain's current thickness becomes the starting value. If parsing fails, both
                // the field and the border stay as they were.
                string strBorderThickness   = LoadSetting(WPF_CLOCK_PATH_STRING, BORDER_THICKNESS_STRING);
                if ((strBorderThickness != null) && (strBorderThickness.Length > 0))
                {
                    bool bConversionOkay;
                    try
                    {
                        m_dBorderThickness = System.Convert.ToDouble(strBorderThickness);
                        bConversionOkay = true;
                    }
                    catch
                    {
                        bConversionOkay = false;
                    }
                    if (bConversionOkay == true)
                    {
                        brdrMain.BorderThickness    = new Thickness(m_dBorderThickness, m_dBorderThickness, m_dBorderThickness, m_dBorderThickness);
                    }
                }
                else
                {
                    m_dBorderThickness          = brdrMain.BorderThickness.Top;
                }
                // The stored int checks one opacity item and clears the other six. A 0, an
                // out-of-range number, unparsable text and a missing value all select Opaque.
                string strDisplayMode = LoadSetting(WPF_CLOCK_PATH_STRING, DISPLAY_MODE_STRING);
                if ((strDisplayMode != null) && (strDisplayMode.Length > 0))
                {
                    EOpacity eOpacity = EOpacity.OPACITY_UNDEFINED;
                    try
                    {
                        eOpacity = (EOpacity)System.Convert.ToInt32(strDisplayMode);
                        if ( eOpacity == EOpacity.OPACITY_CLICK_THROUGH )
                        {
                            this.menuClickThrough.IsChecked  = true;
                            this.menuTransparent.IsChecked   = false;
                            this.menuTranslucent.IsChecked   = false;
                            this.menu25Percent.IsChecked     = false;
                            this.menu50Percent.IsChecked     = false;
                            this.menu75Percent.IsChecked     = false;
                            this.menuOpaque.IsChecked        = false;
                        }
                        else if (eOpacity == EOpacity.OPACITY_TRANSPARENT )
                        {
                            this.menuClickThrough.IsChecked  = false;
                            this.menuTransparent.IsChecked   = true;
                            this.menuTranslucent.IsChecked   = false;
                            this.menu25Percent.IsChecked     = false;
                            this.menu50Percent.IsChecked     = false;
                            this.menu75Percent.IsChecked     = false;
                            this.menuOpaque.IsChecked        = false;
                        }
                        else if (eOpacity == EOpacity.OPACITY_TRANSLUCENT )
                        {
                            this.menuClickThrough.IsChecked  = false;
                            this.menuTransparent.IsChecked   = false;
                            this.menuTranslucent.IsChecked   = true;
                            this.menu25Percent.IsChecked     = false;
                            this.menu50Percent.IsChecked     = false;
                            this.menu75Percent.IsChecked     = false;
                            this.menuOpaque.IsChecked        = false;
                        }
                        else if (eOpacity == EOpacity.OPACITY_25_PERCENT )
                        {
                            this.menuClickThrough.IsChecked  = false;
                            this.menuTransparent.IsChecked   = false;
                            this.menuTranslucent.IsChecked   = false;
                            this.menu25Percent.IsChecked     = true;
                            this.menu50Percent.IsChecked     = false;
                            this.menu75Percent.IsChecked     = false;
                            this.menuOpaque.IsChecked        = false;
                        }
                        else if (eOpacity == EOpacity.OPACITY_50_PERCENT )
                        {
                            this.menuClickThrough.IsChecked  = false;
                            this.menuTransparent.IsChecked   = false;
                            this.menuTranslucent.IsChecked   = false;
                            this.menu25Percent.IsChecked     = false;
                            this.menu50Percent.IsChecked     = true;
                            this.menu75Percent.IsChecked     = false;
                            this.menuOpaque.IsChecked        = false;
                        }
                        else if (eOpacity == EOpacity.OPACITY_75_PERCENT )
                        {
                            this.menuClickThrough.IsChecked  = false;
                            this.menuTransparent.IsChecked   = false;
                            this.menuTranslucent.IsChecked   = false;
                            this.menu25Percent.IsChecked     = false;
                            this.menu50Percent.IsChecked     = false;
                            this.menu75Percent.IsChecked     = true;
                            this.menuOpaque.IsChecked        = false;
                        }
                        else if (eOpacity == EOpacity.OPACITY_100_PERCENT )
                        {
                            this.menuClickThrough.IsChecked  = false;
                            this.menuTransparent.IsChecked   = false;
                            this.menuTranslucent.IsChecked   = false;
                            this.menu25Percent.IsChecked     = false;
                            this.menu50Percent.IsChecked     = false;
                            this.menu75Percent.IsChecked     = false;
                            this.menuOpaque.IsChecked        = true;
                        }
                        else
                        {
                            this.menuClickThrough.IsChecked  = false;
                            this.menuTransparent.IsChecked   = false;
                            this.menuTranslucent.IsChecked   = false;
                            this.menu25Percent.IsChecked     = false;
                            this.menu50Percent.IsChecked     = false;
                            this.menu75Percent.IsChecked     = false;
                            this.menuOpaque.IsChecked        = true;
                        }
                    }
                    catch
                    {
                        this.menuClickThrough.IsChecked      = false;
                        this.menuTransparent.IsChecked       = false;
                        this.menuTranslucent.IsChecked       = false;
                        this.menu25Percent.IsChecked         = false;
                        this.menu50Percent.IsChecked         = false;
                        this.menu75Percent.IsChecked         = false;
                        this.menuOpaque.IsChecked            = true;
                    }
                }
                else
                {
                    this.menuClickThrough.IsChecked          = false;
                    this.menuTransparent.IsChecked           = false;
                    this.menuTranslucent.IsChecked           = false;
                    this.menu25Percent.IsChecked             = false;
                    this.menu50Percent.IsChecked             = false;
                    this.menu75Percent.IsChecked             = false;
                    this.menuOpaque.IsChecked                = true;
                }
           }

            // With no stored value, the 24-hour item keeps its initial check state.
            string str24Hour = LoadSetting(WPF_CLOCK_PATH_STRING, TIME_FORMAT_STRING);
            if ((str24Hour != null) && (str24Hour.Length > 0))
            {
                this.menu24Hour.IsChecked = ((str24Hour != "0") && (str24Hour.ToLower() != "false"));
            }

            // A missing value, or a number outside 1 to 4, leaves the date items and label as they
            // are. Unparsable text selects Long. Each chosen format also sets lblDate's visibility
            // to match.
            string strDateFormat = LoadSetting(WPF_CLOCK_PATH_STRING, DATE_FORMAT_STRING);
            if ((strDateFormat != null) && (strDateFormat.Length > 0))
            {
                EDateFormat dateFormat = EDateFormat.DATE_UNDEFINED;
                try
                {
                    dateFormat = (EDateFormat)System.Convert.ToInt32(strDateFormat);
                    if (dateFormat == EDateFormat.DATE_NONE)
                    {
                        menuLongDate.IsChecked   = false;
                        menuShortDate.IsChecked  = false;
                        menuIsoDate.IsChecked    = false;
                        menuNoDate.IsChecked     = true;
                        lblDate.Visibility       = System.Windows.Visibility.Hidden;
                    }
                    else if ( dateFormat == EDateFormat.DATE_LONG)
                    {
                        menuLongDate.IsChecked   = true;
                        menuShortDate.IsChecked  = false;
                        menuIsoDate.IsChecked    = false;
                        menuNoDate.IsChecked     = false;
                        lblDate.Visibility       = System.Windows.Visibility.Visible;
                    }
                    else if (dateFormat == EDateFormat.DATE_SHORT)
                    {
                        menuLongDate.IsChecked   = false;
                        menuShortDate.IsChecked  = true;
                        menuIsoDate.IsChecked    = false;
                        menuNoDate.IsChecked     = false;
                        lblDate.Visibility       = System.Windows.Visibility.Visible;
                    }
                    else if (dateFormat == EDateFormat.DATE_ISO)
                    {
                        menuLongDate.IsChecked   = false;
                        menuShortDate.IsChecked  = false;
                        menuIsoDate.IsChecked    = true;
                        menuNoDate.IsChecked     = false;
                        lblDate.Visibility       = System.Windows.Visibility.Visible;
                   }
                }
                catch
                {
                    menuLongDate.IsChecked       = true;
                    menuShortDate.IsChecked      = false;
                    menuIsoDate.IsChecked        = false;
                    menuNoDate.IsChecked         = false;
                    lblDate.Visibility           = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Resets m_iLastHour so the next ShowTime rebuilds the date. It then re-applies blur now
        /// that the window has a handle, and recomputes the size.
        /// </summary>
        private void OnWindowActivated( object sender, System.EventArgs e)
        {
            m_iLastHour = 24;
            ApplyGlass(menuTranslucent.IsChecked);
            DetermineWindowSize();
        }

        /// <summary>
        /// With Always On Top checked, losing activation sets Topmost again and pulls activation
        /// back to this window.
        /// </summary>
        private void OnWindowDeactivated(object sender, System.EventArgs e)
        {
            if (menuAlwaysOnTop.IsChecked == true)
            {
                Topmost = true;
                Activate();
            }
        }

        /// <summary>
        /// Polls the clock and redraws only when the second differs from the one last shown.
        /// Passing false leaves the date alone unless the hour rule triggers.
        /// </summary>
        private void OnTimerTick( object sender, System.EventArgs e)
        {
            System.DateTime dttmNow = System.DateTime.Now;
            if (m_iLastSecond != dttmNow.Second)
            {
                ShowTime( false );
            }
        }

        /// <summary>
        /// The window moves under a left-button drag only while Draggable is checked. DragMove
        /// needs the left button to be down, which the ChangedButton test ensures.
        /// </summary>
        private void OnWindowMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e )
        {
            if ( (e.ChangedButton == MouseButton.Left) && (menuDraggable.IsChecked == true) )
            {
                DragMove();
            }
        }

        /// <summary>
        /// Reads live key states rather than the event's key, so combinations can be tested. Ctrl+T
        /// toggles Always On Top, minus or keypad minus thins the border, and OemPlus or keypad
        /// plus thickens it. The border steps still apply their own mode and range checks.
        /// </summary>
        private void OnKeyDown(object sender, System.EventArgs e )
        {
            if ((Keyboard.GetKeyStates(Key.T) & KeyStates.Down) > 0)
            {
                if ( ( ( Keyboard.GetKeyStates( Key.LeftCtrl ) & KeyStates.Down ) > 0 ) || 
                     ( ( Keyboard.GetKeyStates( Key.RightCtrl ) & KeyStates.Down) > 0 ))
                {
                    menuAlwaysOnTop.IsChecked = !menuAlwaysOnTop.IsChecked;
                    this.Topmost = menuAlwaysOnTop.IsChecked;
                }
            }
            if ( ( ( Keyboard.GetKeyStates( Key.OemMinus ) & KeyStates.Down ) > 0) ||
                 ( ( Keyboard.GetKeyStates( Key.Subtract ) & KeyStates.Down ) > 0) )
            {
                DecreaseBorderThickness();
            }
            if ( ( ( Keyboard.GetKeyStates( Key.OemPlus ) & KeyStates.Down ) > 0) ||
                 ( ( Keyboard.GetKeyStates( Key.Add ) & KeyStates.Down ) > 0) )
            {
                IncreaseBorderThickness();
            }
        }

        /// <summary>
        /// Saves the settings, unless the purge suppressed that, and detaches every handler that
        /// Initialize attached, including the timer tick. Closing is never cancelled here.
        /// </summary>
        public void OnWindowClosing( object sender, System.ComponentModel.CancelEventArgs e )
        {
            SaveStateSettings();
            ManageSubscriptions( false );
        }

        private void OnToggleTopmost( object sender, System.Windows.RoutedEventArgs e )
        {
            this.Topmost = menuAlwaysOnTop.IsChecked;
        }

        private void OnThickerBorder( object sender, RoutedEventArgs e)
        {
            IncreaseBorderThickness();
        }

        private void OnThinnerBorder(object sender, RoutedEventArgs e)
        {
            DecreaseBorderThickness();
        }

        /// <summary>
        /// Each opacity handler checks its own item and clears the other six, so exactly one stays
        /// checked. It then lets SetAppearance apply the brush and the blur state.
        /// </summary>
        private void OnClickThrough( object sender, System.Windows.RoutedEventArgs e )
        {
            this.menuClickThrough.IsChecked = true;
            this.menuTransparent.IsChecked  = false;
            this.menuTranslucent.IsChecked  = false;
            this.menu25Percent.IsChecked    = false;
            this.menu50Percent.IsChecked    = false;
            this.menu75Percent.IsChecked    = false;
            this.menuOpaque.IsChecked       = false;
            SetAppearance();
        }
        
        private void OnTransparent( object sender, System.Windows.RoutedEventArgs e )
        {
            this.menuClickThrough.IsChecked = false;
            this.menuTransparent.IsChecked = true;
            this.menuTranslucent.IsChecked = false;
            this.menu25Percent.IsChecked = false;
            this.menu50Percent.IsChecked = false;
            this.menu75Percent.IsChecked = false;
            this.menuOpaque.IsChecked = false;
            SetAppearance();
        }
        
        /// <summary>
        /// SetAppearance drops the drawn border to 0 for this mode. Choosing another mode later
        /// re-enables the thickness items but leaves the thickness at 0.
        /// </summary>
        private void OnTranslucent( object sender, System.Windows.RoutedEventArgs e )
        {
            this.menuClickThrough.IsChecked = false;
            this.menuTransparent.IsChecked = false;
            this.menuTranslucent.IsChecked = true;
            this.menu25Percent.IsChecked = false;
            this.menu50Percent.IsChecked = false;
            this.menu75Percent.IsChecked = false;
            this.menuOpaque.IsChecked = false;
            SetAppearance();
        }
        
        private void On25Percent( object sender, System.Windows.RoutedEventArgs e )
        {
            this.menuClickThrough.IsChecked = false;
            this.menuTransparent.IsChecked = false;
            this.menuTranslucent.IsChecked = false;
            this.menu25Percent.IsChecked = true;
            this.menu50Percent.IsChecked = false;
            this.menu75Percent.IsChecked = false;
            this.menuOpaque.IsChecked = false;
            SetAppearance();
        }

        private void On50Percent(object sender, System.Windows.RoutedEventArgs e )
        {
            this.menuClickThrough.IsChecked = false;
            this.menuTransparent.IsChecked = false;
            this.menuTranslucent.IsChecked = false;
            this.menu25Percent.IsChecked = false;
            this.menu50Percent.IsChecked = true;
            this.menu75Percent.IsChecked = false;
            this.menuOpaque.IsChecked = false;
            SetAppearance();
        }

        private void On75Percent(object sender, System.Windows.RoutedEventArgs e )
        {
            this.menuClickThrough.IsChecked = false;
            this.menuTransparent.IsChecked = false;
            this.menuTranslucent.IsChecked = false;
            this.menu25Percent.IsChecked = false;
            this.menu50Percent.IsChecked = false;
            this.menu75Percent.IsChecked = true;
            this.menuOpaque.IsChecked = false;
            SetAppearance();
        }

        private void OnOpaque(object sender, System.Windows.RoutedEventArgs e)
        {
            this.menuClickThrough.IsChecked = false;
            this.menuTransparent.IsChecked = false;
            this.menuTranslucent.IsChecked = false;
            this.menu25Percent.IsChecked = false;
            this.menu50Percent.IsChecked = false;
            this.menu75Percent.IsChecked = false;
            this.menuOpaque.IsChecked = true;
            SetAppearance();
        }

        /// <summary>
        /// Each border-style handler checks one frame style, recomputes the window size, and then
        /// applies the matching WindowStyle through SetAppearance.
        /// </summary>
        private void OnSingleBorder( object sender, System.Windows.RoutedEventArgs e)
        {
            menuSingleBorder.IsChecked = true;
            menu3DBorder.IsChecked     = false;
            menuToolWindow.IsChecked   = false;
            DetermineWindowSize();
            SetAppearance();
        }

        private void OnThreeDBorder(object sender, System.Windows.RoutedEventArgs e)
        {
            menuSingleBorder.IsChecked = false;
            menu3DBorder.IsChecked     = true;
            menuToolWindow.IsChecked   = false;
            DetermineWindowSize();
            SetAppearance();
        }

        private void OnToolWindow( object sender, System.Windows.RoutedEventArgs e )
        {
            menuSingleBorder.IsChecked = false;
            menu3DBorder.IsChecked     = false;
            menuToolWindow.IsChecked   = true;
            DetermineWindowSize();
            SetAppearance();
        }

        /// <summary>
        /// Resizes first because the width depends on the 24-hour check, then redraws the time in
        /// the new format. The date is not forced to rebuild.
        /// </summary>
        private void OnToggle24Hour(object sender, System.Windows.RoutedEventArgs e)
        {
            DetermineWindowSize();
            SetAppearance();
            ShowTime();
        }

        /// <summary>
        /// Each date handler checks one format, sets lblDate's visibility, and resizes for the
        /// presence or absence of the date line. It passes true to ShowTime so the date text is
        /// rebuilt at once instead of waiting for the hour rule.
        /// </summary>
        private void OnDateLong( object sender, System.Windows.RoutedEventArgs e)
        {
            menuLongDate.IsChecked  = true;
            menuShortDate.IsChecked = false;
            menuIsoDate.IsChecked   = false;
            menuNoDate.IsChecked    = false;
            lblDate.Visibility      = System.Windows.Visibility.Visible;
            DetermineWindowSize();
            SetAppearance();
            ShowTime(true);
        }

        private void OnDateShort(object sender, System.Windows.RoutedEventArgs e)
        {
            menuLongDate.IsChecked  = false;
            menuShortDate.IsChecked = true;
            menuIsoDate.IsChecked   = false;
            menuNoDate.IsChecked    = false;
            lblDate.Visibility      = System.Windows.Visibility.Visible;
            DetermineWindowSize();
            SetAppearance();
            ShowTime(true);
        }

        private void OnDateISO( object sender, System.Windows.RoutedEventArgs e)
        {
            menuLongDate.IsChecked  = false;
            menuShortDate.IsChecked = false;
            menuIsoDate.IsChecked   = true;
            menuNoDate.IsChecked    = false;
            lblDate.Visibility      = System.Windows.Visibility.Visible;
            DetermineWindowSize();
            SetAppearance();
            ShowTime(true);
        }

        private void OnDateNone(object sender, System.Windows.RoutedEventArgs e)
        {
            menuLongDate.IsChecked  = false;
            menuShortDate.IsChecked = false;
            menuIsoDate.IsChecked   = false;
            menuNoDate.IsChecked    = true;
            lblDate.Visibility      = System.Windows.Visibility.Hidden;
            DetermineWindowSize();
            SetAppearance();
            ShowTime(true);
        }

        /// <summary>
        /// Copies the cached text, so the clipboard matches the display. Before the first ShowTime
        /// the cached text is empty.
        /// </summary>
        private void OnCopyDate( object sender, System.Windows.RoutedEventArgs e )
        {
            System.Windows.Clipboard.SetText(m_strDate);
        }

        private void OnCopyTime(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Clipboard.SetText(m_strTime);
        }

        private void OnCopyBoth(object sender, System.Windows.RoutedEventArgs e)
        {
            // Date and time are joined with two spaces.
            System.Windows.Clipboard.SetText(m_strDate + "  " + m_strTime);
        }

        /// <summary>
        /// Builds a fresh timestamp from the current clock: short weekday, ISO date and 24-hour
        /// time. It does not depend on the chosen display formats.
        /// </summary>
        private void OnCopyBothISO(object sender, System.Windows.RoutedEventArgs e)
        {
            System.DateTime dttmNow = System.DateTime.Now;
            System.Windows.Clipboard.SetText( string.Format("{0} {1:D4}-{2:D2}-{3:D2} {4:D2}:{5:D2}:{6:D2}", m_straDaysOfWeek[ (int)dttmNow.DayOfWeek ],dttmNow.Year, dttmNow.Month, dttmNow.Day, dttmNow.Hour, dttmNow.Minute, dttmNow.Second));
        }

        private void OnAbout(object sender, System.Windows.RoutedEventArgs e)
        {
            // The About window is opened without blocking this one, with the caption as its
            // application name.
            CAboutBox dlg = new CAboutBox();
            dlg.lblAppName.Content = CAPTION_STRING;
            dlg.Show();
        }

        private void OnSaveSettings(object sender, System.Windows.RoutedEventArgs e)
        {
            SaveStateSettings();
        }

        private void OnCloseApp(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Yes purges the stored settings, blocks the save on close, and closes. No closes
        /// normally, so the Closing handler saves the current settings. Cancel leaves the window
        /// open.
        /// </summary>
        private void OnCloseClearRegistryApp(object sender, System.Windows.RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(CONFIRM_REGISTRY_PURGE_STRING , GREGS_WPF_CLOCK_STRING, MessageBoxButton.YesNoCancel, MessageBoxImage.Question );
            if (result == MessageBoxResult.Yes)
            {
                DeleteKey(ELVOVO_STRING, WPF_CLOCK_STRING);
                m_bSaveSettingsOnExit = false;
            }
            if ( result != MessageBoxResult.Cancel )
            {
                Close();
            }
        }
    }
}
