/*
 * The login screen requires both fields, saves them as JSON in the temp folder, then opens
 * NewWindow and closes itself.
 */
using Newtonsoft.Json;
using System.IO;
using System.Windows;

namespace LoginApp
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        // Обработчик нажатия кнопки "Войти"
        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            string login = LoginTextBox.Text;
            string password = PasswordInput.Password;

            if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password))
            {
                MessageBox.Show("Введите логин и пароль.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Warning);
                // Returning here keeps the window open so the user can try again.
                return;
            }

            // Сохраняем данные входа: пока файл есть, пользователь считается вошедшим
            string filePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "credentials.json");
            // Produces an object with Login and Password properties; WriteAllText replaces any
            // earlier file.
            File.WriteAllText(filePath, JsonConvert.SerializeObject(new { Login = login, Password = password }));

            // This is the same window App opens directly when the credentials file already exists.
            NewWindow newWindow = new NewWindow();
            newWindow.Show();
            this.Close();
        }
    }
}
