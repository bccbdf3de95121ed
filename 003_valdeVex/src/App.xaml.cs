/*
 * Shows a loading window with the version text, builds the main window, closes the loading window
 * once the main window reports it is loaded, then shows the main window modally and ends the
 * process when it closes.
 */
using System;
using System.Windows;

namespace valdeVex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        void Application_Startup(object sender, StartupEventArgs e)
        {
            LoadingWindow window = new LoadingWindow();
            window.textBlockWersja.Text = "Wersja: " + UstawieniaGlobalne.Wersja;
            window.Show();

            MainWindow mw = new MainWindow();
            
            while (!mw.Zaladowany) { }

            window.Close();

            mw.ShowDialog();

            Environment.Exit(0);
        }
    }

}
