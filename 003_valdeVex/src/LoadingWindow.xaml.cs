using System.Windows;

namespace valdeVex
{
    /// <summary>
    /// Splash window shown by App while MainWindow loads.
    /// </summary>
    public partial class LoadingWindow : Window
    {
        public LoadingWindow()
        {
            InitializeComponent();
        }
    }
}
