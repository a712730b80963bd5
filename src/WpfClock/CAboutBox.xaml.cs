using System.Windows;

namespace WpfClock
{
    /// <summary>
    /// Interaction logic for AboutBox.xaml
    /// </summary>
    public partial class CAboutBox : Window
    {
        public CAboutBox()
        {
            InitializeComponent();
        }
    }
}
