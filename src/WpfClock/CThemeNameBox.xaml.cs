/*
 * Dialog that asks for a theme name. Focus moves to the text box once the content has rendered. OK
 * stores the typed text and sets DialogResult to true, and Cancel sets it to false. ThemeName
 * stays null unless OK was pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WpfClock
{
    /// <summary>
    /// Interaction logic for ThemeNameBox.xaml
    /// </summary>
    public partial class CThemeNameBox : Window
    {
        private string m_strThemeName;

        public CThemeNameBox(string strThemeName)
        {
            InitializeComponent();
            // Focus is requested only after rendering, so the text box is already shown when it
            // takes focus.
            ContentRendered += new EventHandler(OnContentRendered);
        }

        void OnContentRendered(object sender, EventArgs e)
        {
            x_txbxThemeName.Focus();
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            m_strThemeName = x_txbxThemeName.Text;
        }
        public string ThemeName { get { return m_strThemeName; } }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
