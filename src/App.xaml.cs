/*
 * Picks the startup window: NewWindow when credentials.json already exists in the temp folder,
 * otherwise the login MainWindow.
 */
using System.IO;
using System.Windows;

namespace LoginApp
{
    public partial class App : Application
    {
        // Пока есть credentials.json, пользователь вошёл: сразу главное окно, иначе окно входа
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Must match the path MainWindow writes after login, or a saved login is never found.
            string filePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "credentials.json");
            if (File.Exists(filePath))
            {
                NewWindow newWindow = new NewWindow();
                newWindow.Show();
            }
            else
            {
                MainWindow mainWindow = new MainWindow();
                mainWindow.Show();
            }
        }
    }
}
