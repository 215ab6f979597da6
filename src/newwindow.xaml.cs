using Firebase.Database;
using Firebase.Database.Query;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;  

namespace LoginApp
{
    public partial class NewWindow : Window
    {
        private BypassRU _bypassRU;
        private System.Windows.Threading.DispatcherTimer _youtubeCheckTimer;
        private string currentVersion = "1.1.0";
        /// <summary>
        /// Cleared by StopScanning. Loops check this flag together with scanNumber.
        /// </summary>
        private bool isScanning = false;  // Флаг для остановки сканирования
        /// <summary>
        /// Incremented on each Scan click so that older loops can tell they are stale.
        /// </summary>
        private int scanNumber = 0;  // Номер текущего сканирования


        public NewWindow()
        {
            InitializeComponent();
            _bypassRU = new BypassRU();

            // Устанавливаем интерфейс в зависимости от наличия файлов
            SetDefaultView();

            // Таймер для периодической проверки состояния YouTube
            _youtubeCheckTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(30)
            };
            // DispatcherTimer ticks on the UI thread. Each tick runs the two checks one after the
            // other, taking up to about 10 s with the 5 s timeouts. That is well within the 30 s
            // interval.
            _youtubeCheckTimer.Tick += async (s, e) =>
            {
                await CheckYouTubeAccess();
                await CheckDiscordAccess(); // Проверка доступности Discord каждые 30 секунд
            };
            _youtubeCheckTimer.Start();

            // Первоначальная проверка доступности YouTube и Discord
            CheckYouTubeAccess();
            CheckDiscordAccess();
        }

        // Метод для установки начального состояния интерфейса
        private void SetDefaultView()
        {
            // Проверка наличия файлов обхода
            bool filesExist = _bypassRU.CheckFilesExist();

            // The visible controls depend only on whether the bypass files exist. This method runs
            // again after a download to switch the view.
            if (filesExist)
            {
                // Если файлы есть, видны кнопки для установки и удаления обхода
                CmdWindow.Visibility = Visibility.Visible;
                BypassButtonPanel.Visibility = Visibility.Visible;
                AddSiteButton.Visibility = Visibility.Visible;
                SiteInputTextBox.Visibility = Visibility.Visible;
                YouTubeStatusIndicator.Visibility = Visibility.Visible;
                DiscordStatusIndicator.Visibility = Visibility.Visible;
                ScanButton.Visibility = Visibility.Visible;  // Показываем кнопку сканирования

                // Кнопка загрузки и остановки сканирования скрыты
                DownloadButton.Visibility = Visibility.Collapsed;
                StopScanButton.Visibility = Visibility.Collapsed;  // Кнопка остановки скрыта
            }
            else
            {
                // Если файлы отсутствуют, видна кнопка загрузки
                CmdWindow.Visibility = Visibility.Collapsed;
                BypassButtonPanel.Visibility = Visibility.Collapsed;
                AddSiteButton.Visibility = Visibility.Collapsed;
                SiteInputTextBox.Visibility = Visibility.Collapsed;
                YouTubeStatusIndicator.Visibility = Visibility.Collapsed;
                DiscordStatusIndicator.Visibility = Visibility.Collapsed;
                DownloadButton.Visibility = Visibility.Visible;

                // Кнопка сканирования и остановки сканирования скрыты
                ScanButton.Visibility = Visibility.Collapsed;
                StopScanButton.Visibility = Visibility.Collapsed;
            }
        }

        // Обработчик нажатия кнопки "Загрузить"
        private async void DownloadButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Удаляем существующий обход перед загрузкой файлов
                await DeleteBypassAsync();

                // Добавляем небольшую задержку перед продолжением
                await Task.Delay(1000);

                // Загружаем новые файлы
                await _bypassRU.DownloadFiles();

                // Обновляем интерфейс с кнопками
                SetDefaultView();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка загрузки файлов: {ex.Message}", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Обработчик нажатия кнопки "Установить обход"
        private async void InstallBypassButton_Click(object sender, RoutedEventArgs e)
        {
            _bypassRU.InstallBypass(CmdWindow);

            await InstallBypassAsync();

            // Ожидаем завершения установки
            await Task.Delay(3000);

            // Проверяем доступность YouTube и Discord после установки
            CmdWindow.AppendText("Проверка доступности сервисов...\n");
            await CheckYouTubeAccess();
            await CheckDiscordAccess();
        }

        // Обработчик нажатия кнопки "Удалить обход"
        private async void DeleteBypassButton_Click(object sender, RoutedEventArgs e)
        {
            _bypassRU.DeleteBypass(CmdWindow);

            await DeleteBypassAsync();

            // Ожидаем завершения удаления
            await Task.Delay(3000);

            // Проверяем доступность YouTube и Discord после удаления
            CmdWindow.AppendText("Проверка доступности сервисов...\n");
            await CheckYouTubeAccess();
            await CheckDiscordAccess();
        }

        // Открыть раздел "Обход РУ"
        private void BypassRuButton_Click(object sender, RoutedEventArgs e)
        {
            ContentArea.Visibility = Visibility.Collapsed;
            BypassContentArea.Visibility = Visibility.Visible;
            SettingsContentArea.Visibility = Visibility.Collapsed;
            AboutContentArea.Visibility = Visibility.Collapsed;

            // Показываем кнопку сканирования
            ScanButton.Visibility = Visibility.Visible;
            StopScanButton.Visibility = Visibility.Collapsed; // Кнопка остановки скрыта
        }

        // Открыть раздел "Настройки"
        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // Скрываем все другие разделы
            BypassContentArea.Visibility = Visibility.Collapsed;
            ContentArea.Visibility = Visibility.Visible; // Показываем основной контентный блок
            AboutContentArea.Visibility = Visibility.Collapsed;

            // Показываем только панель настроек
            SettingsContentArea.Visibility = Visibility.Visible;

            ScanButton.Visibility = Visibility.Collapsed;
            StopScanButton.Visibility = Visibility.Collapsed; // Кнопка остановки скрыта

            // Очищаем и добавляем текст с описанием настроек
            ContentArea.Children.Clear();
            var settingsText = new TextBlock
            {
                Text = "Настройки приложения: здесь вы можете изменить параметры.",
                Foreground = Brushes.White,
                FontSize = 18,
                Margin = new Thickness(20)
            };
            ContentArea.Children.Add(settingsText);
        }

        // Открыть раздел "О программе"
        private void AboutButton_Click(object sender, RoutedEventArgs e)
        {
            // Скрываем все другие разделы
            BypassContentArea.Visibility = Visibility.Collapsed;
            SettingsContentArea.Visibility = Visibility.Collapsed;
            ScanButton.Visibility = Visibility.Collapsed;
            StopScanButton.Visibility = Visibility.Collapsed; // Кнопка остановки скрыта

            // Показываем только панель "О программе"
            ContentArea.Visibility = Visibility.Visible; // Показываем основной контентный блок
            AboutContentArea.Visibility = Visibility.Visible;

            // Очищаем и добавляем динамически отображаемую информацию
            ContentArea.Children.Clear();
            VersionTextBlock.Text = "Версия программы: " + currentVersion;
            // The public IP is fetched synchronously on the UI thread. Any failure shows fallback
            // text instead of throwing.
            IpTextBlock.Text = "Текущий IP-адрес: " + GetCurrentIpAddress();
            SystemTextBlock.Text = "Система: " + GetSystemInfo();
        }

        private string GetCurrentIpAddress()
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    return client.DownloadString("https://api.ipify.org");
                }
            }
            catch
            {
                return "Не удалось получить IP";
            }
        }

        private string GetSystemInfo()
        {
            return $"{Environment.OSVersion} (64-бит: {Environment.Is64BitOperatingSystem})";
        }

        // Выход из программы
        private void LogoutButton_Click(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show("Вы действительно хотите выйти?", "Подтверждение", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // The saved credentials file in the temp folder is removed before MainWindow is
                // shown again.
                string filePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "credentials.json");
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                MainWindow mainWindow = new MainWindow();
                mainWindow.Show();
                this.Close();
            }
        }

        // Открытие папки
        private void OpenFolderButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This is the same temp "bin" folder that the install and add-site code read from.
                // Creating it here means Explorer always opens an existing path.
                string folderPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "bin");
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                System.Diagnostics.Process.Start("explorer.exe", folderPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Не удалось открыть папку: {ex.Message}", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async Task InstallBypassAsync()
        {
            string serviceName = "zapret";
            string folderPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "bin");

            try
            {
                // Проверка прав администратора
                if (!IsAdministrator())
                {
                    throw new InvalidOperationException("Требуются права администратора.");
                }

                // Проверка наличия файлов winws, list-general и ipset-discord
                if (!VerifyFilesExist(folderPath))
                {
                    throw new InvalidOperationException("Отсутствуют необходимые файлы.");
                }

                // Проверка, существует ли уже сервис
                if (ServiceExists(serviceName))
                {
                    CmdWindow.AppendText("Сервис уже существует. Удаляем старый сервис...\n");
                    ExecuteCommand($"net stop {serviceName}");
                    ExecuteCommand($"sc delete {serviceName}");
                }

                // Команда для создания сервиса
                CmdWindow.AppendText("=====================================================\n");
                CmdWindow.AppendText("Создание нового сервиса...\n");
                CmdWindow.AppendText("=====================================================\n");
                // The options are split into profiles by --new, and each profile applies only to
                // its own --filter. Every file path used here must also appear in
                // VerifyFilesExist, so a missing file is caught before the service is created.
                string binaryOptions = $"--wf-tcp=80,443 --wf-udp=443,50000-50100 " +
                                   $"--filter-udp=443 --hostlist=\"{folderPath}\\list-general.txt\" " +
                                   $"--dpi-desync=fake --dpi-desync-repeats=6 --dpi-desync-fake-quic=\"{folderPath}\\quic_initial_www_google_com.bin\" --new " +
                                   $"--filter-udp=50000-50100 --ipset=\"{folderPath}\\ipset-discord.txt\" " +
                                   $"--dpi-desync=fake --dpi-desync-any-protocol --dpi-desync-cutoff=d3 --dpi-desync-repeats=6 --new " +
                                   $"--filter-tcp=80 --hostlist=\"{folderPath}\\list-general.txt\" " +
                                   $"--dpi-desync=fake,split2 --dpi-desync-autottl=2 --dpi-desync-fooling=md5sig --new " +
                                   $"--filter-tcp=443 --hostlist=\"{folderPath}\\list-general.txt\" " +
                                   $"--dpi-desync=fake,split --dpi-desync-autottl=2 --dpi-desync-repeats=6 " +
                                   $"--dpi-desync-fooling=badseq --dpi-desync-fake-tls=\"{folderPath}\\tls_clienthello_www_google_com.bin\"";

                // sc requires a space after "binPath=", "DisplayName=" and "start=". "start= auto"
                // makes the service start on its own at boot.
                string serviceCreationCommand = $"sc create {serviceName} binPath= \"{folderPath}\\winws.exe {binaryOptions}\" DisplayName= \"{serviceName}\" start= auto";

                // Выполняем команду создания сервиса
                var result = await Task.Run(() => ExecuteCommand(serviceCreationCommand));

                // Проверка ошибок при создании сервиса
                if (result.ExitCode != 0)
                {
                    CmdWindow.AppendText($"Ошибка при создании сервиса: {result.Error}\n");
                    throw new InvalidOperationException("Ошибка создания сервиса");
                }

                // Добавляем описание сервиса
                CmdWindow.AppendText("=====================================================\n");
                CmdWindow.AppendText("Добавление описания к сервису...\n");
                CmdWindow.AppendText("=====================================================\n");
                // The exit code is ignored, so a missing description does not stop the install.
                ExecuteCommand($"sc description {serviceName} \"zapret DPI bypass software\"");

                // Запуск сервиса
                CmdWindow.AppendText("=====================================================\n");
                CmdWindow.AppendText("Запуск сервиса...\n");
                CmdWindow.AppendText("=====================================================\n");
                var startResult = ExecuteCommand($"sc start {serviceName}");

                // Проверка ошибок при запуске сервиса
                if (startResult.ExitCode != 0)
                {
                    CmdWindow.AppendText($"Ошибка при запуске сервиса: {startResult.Error}\n");
                    throw new InvalidOperationException("Ошибка запуска сервиса");
                }

                CmdWindow.AppendText("=====================================================\n");
                CmdWindow.AppendText("Сервис успешно создан и запущен.\n");
                CmdWindow.AppendText($"{serviceName}\n");
                CmdWindow.AppendText("=====================================================\n");
            }
            catch (Exception ex)
            {
                CmdWindow.AppendText($"Ошибка: {ex.Message}\n");
            }
        }

        private async Task DeleteBypassAsync()
        {
            string serviceName = "zapret";
            string winDivertService = "WinDivert";
            string winDivertServiceAlt = "WinDivert14";

            try
            {
                // Проверка прав администратора
                if (!IsAdministrator())
                {
                    throw new InvalidOperationException("Требуются права администратора.");
                }

                AppendToConsole("================================");
                AppendToConsole("Выполняем удаление обхода (автозапуска)...");
                await Task.Delay(2000); // Задержка для стабильности

                // Each service is stopped before it is deleted, because sc delete on a running
                // service only marks it for deletion. Results are ignored, so a service that does
                // not exist does not abort the rest of the sequence.
                AppendToConsole($"Остановка сервиса {serviceName}...");
                ExecuteCommand($"net stop {serviceName}");

                AppendToConsole($"Удаление сервиса {serviceName}...");
                ExecuteCommand($"sc delete {serviceName}");

                AppendToConsole($"Остановка сервиса {winDivertService}...");
                ExecuteCommand($"net stop {winDivertService}");

                AppendToConsole($"Удаление сервиса {winDivertService}...");
                ExecuteCommand($"sc delete {winDivertService}");

                AppendToConsole($"Остановка сервиса {winDivertServiceAlt}...");
                ExecuteCommand($"net stop {winDivertServiceAlt}");

                AppendToConsole($"Удаление сервиса {winDivertServiceAlt}...");
                ExecuteCommand($"sc delete {winDivertServiceAlt}");

                AppendToConsole("================================");
                AppendToConsole("Обход (автозапуск) успешно удален.");
            }
            catch (Exception ex)
            {
                AppendToConsole($"Ошибка при удалении обхода: {ex.Message}");
            }
        }

        private void AppendToConsole(string message)
        {
            // Dispatcher.Invoke lets this method be called from any thread. The text box is
            // scrolled to the end so the newest line stays in view.
            this.Dispatcher.Invoke(() =>
            {
                CmdWindow.AppendText(message + "\n");
                CmdWindow.ScrollToEnd();
            });
        }

        /// <summary>
        /// The command is passed to cmd /c, so cmd parses the whole string. If starting the process
        /// throws, the result has ExitCode -1, the exception message as Error, and a null Output.
        /// </summary>
        private CommandResult ExecuteCommand(string command)
        {
            try
            {
                using (var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cmd.exe", $"/c {command}")
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                }))
                {
                    process.WaitForExit();
                    var output = process.StandardOutput.ReadToEnd();
                    var error = process.StandardError.ReadToEnd();

                    return new CommandResult
                    {
                        ExitCode = process.ExitCode,
                        Output = output,
                        Error = error
                    };
                }
            }
            catch (Exception ex)
            {
                return new CommandResult { ExitCode = -1, Error = ex.Message };
            }
        }

        // Проверка существования сервиса
        private bool ServiceExists(string serviceName)
        {
            var result = ExecuteCommand($"sc query {serviceName}");
            // The exit code is checked first. When ExecuteCommand failed, Output is null, and
            // short-circuiting avoids dereferencing it.
            return result.ExitCode == 0 && result.Output.Contains("SERVICE_NAME");
        }

        // Проверка наличия необходимых файлов winws, list-general и ipset-discord
        private bool VerifyFilesExist(string path)
        {
            // The check stops at the first missing file and reports only that one. Keep this list
            // in step with the paths in binaryOptions.
            string[] requiredFiles = { "winws.exe", "list-general.txt", "quic_initial_www_google_com.bin", "ipset-discord.txt", "tls_clienthello_www_google_com.bin" };
            foreach (var file in requiredFiles)
            {
                if (!File.Exists(System.IO.Path.Combine(path, file)))
                {
                    CmdWindow.AppendText($"Файл отсутствует: {file}\n");
                    return false;
                }
            }
            return true;
        }

        // Проверка прав администратора
        private bool IsAdministrator()
        {
            var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        private async Task CheckYouTubeAccess()
        {
            // The indicator is reset to yellow first, so a check that is still running shows as
            // pending rather than as the previous result.
            this.Dispatcher.Invoke(() =>
            {
                // Сбрасываем индикатор на желтый перед новой проверкой
                YouTubeStatusIndicator.Fill = Brushes.Yellow;
                YouTubeStatusText.Text = "Проверка...";
            });

            try
            {
                // With the 5 second timeout, a slow answer throws and is treated as unavailable,
                // the same as any non-success status code.
                using (HttpClient client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(5);
                    var response = await client.GetAsync("https://www.youtube.com/");
                    if (response.IsSuccessStatusCode)
                    {
                        UpdateYouTubeStatus(true);
                    }
                    else
                    {
                        UpdateYouTubeStatus(false);
                    }
                }
            }
            catch
            {
                UpdateYouTubeStatus(false);
            }
        }

        private void UpdateYouTubeStatus(bool isAvailable)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (isAvailable)
                {
                    YouTubeStatusIndicator.Fill = Brushes.Green;
                    YouTubeStatusText.Text = "Доступен";
                }
                else
                {
                    YouTubeStatusIndicator.Fill = Brushes.Red;
                    YouTubeStatusText.Text = "Недоступен";
                }
            });
        }

        private async Task CheckDiscordAccess()
        {
            this.Dispatcher.Invoke(() =>
            {
                // Сбрасываем индикатор на желтый перед новой проверкой
                DiscordStatusIndicator.Fill = Brushes.Yellow;
                DiscordStatusText.Text = "Проверка...";
            });

            try
            {
                // Same rules as the YouTube check: a 5 second timeout, and any failure or
                // non-success status shows red.
                using (HttpClient client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(5);
                    var response = await client.GetAsync("https://discord.com/");
                    if (response.IsSuccessStatusCode)
                    {
                        UpdateDiscordStatus(true);
                    }
                    else
                    {
                        UpdateDiscordStatus(false);
                    }
                }
            }
            catch
            {
                UpdateDiscordStatus(false);
            }
        }

        private void UpdateDiscordStatus(bool isAvailable)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (isAvailable)
                {
                    DiscordStatusIndicator.Fill = Brushes.Green;
                    DiscordStatusText.Text = "Доступен";
                }
                else
                {
                    DiscordStatusIndicator.Fill = Brushes.Red;
                    DiscordStatusText.Text = "Недоступен";
                }
            });
        }

        // Обработчик кнопки "Проверить обновления"
        private async void CheckUpdatesButton_Click(object sender, RoutedEventArgs e)
        {
            ShowMessage("Проверка обновлений началась...");

            try
            {
                string latestVersion = await GetLatestVersionFromFirebaseAsync();

                // Сравнение версий
                if (new Version(latestVersion) > new Version(currentVersion))
                {
                    ShowMessage($"Доступна новая версия {latestVersion}!");
                    this.Dispatcher.Invoke(() =>
                    {
                        CheckUpdatesButton.Visibility = Visibility.Collapsed;
                        DownloadUpdateButton.Visibility = Visibility.Visible;
                    });
                }
                else
                {
                    ShowMessage("Вы используете последнюю версию.");
                }
            }
            catch (Exception ex)
            {
                ShowMessage($"Ошибка при проверке обновлений: {ex.Message}");
            }
        }

        // Отображение сообщения и скрытие через 5 секунд
        private async void ShowMessage(string message)
        {
            this.Dispatcher.Invoke(() =>
            {
                UpdateMessageText.Text = message;
                UpdateMessageText.Visibility = Visibility.Visible;
            });

            await Task.Delay(5000);

            this.Dispatcher.Invoke(() =>
            {
                // A message is hidden only if no newer one has replaced it. For example, A is
                // shown at 0 s and B at 2 s. A's timer fires at 5 s, finds B and leaves it alone.
                // B's own timer hides it at 7 s.
                if (UpdateMessageText.Text == message)
                {
                    UpdateMessageText.Visibility = Visibility.Collapsed;
                    UpdateMessageText.Text = "";
                }
            });
        }

        private async Task<string> GetLatestVersionFromFirebaseAsync()
        {
            var firebaseClient = new FirebaseClient("https://your-project-id-default-rtdb.firebaseio.com/");
            var latestVersion = await firebaseClient.Child("updates").Child("latest_version").OnceSingleAsync<string>();
            // Trim removes stray whitespace or a trailing newline that would make the Version
            // parse fail. A null value throws, and the caller reports it as an update error.
            return latestVersion.Trim();
        }

        private async void DownloadUpdateButton_Click(object sender, RoutedEventArgs e)
        {
            ShowMessage("Загрузка обновления...");

            try
            {
                string downloadUrl = "https://updates.example/obhod/main/TelleTra.exe";
                string currentFilePath = Assembly.GetExecutingAssembly().Location; // Путь к текущему исполняемому файлу
                string tempFilePath = currentFilePath + ".tmp";
                string oldFilePath = currentFilePath + ".old";

                // Скачиваем новый файл во временный файл
                using (WebClient client = new WebClient())
                {
                    // The download goes to a .tmp file first. If it fails, the running executable
                    // has not been touched yet.
                    await client.DownloadFileTaskAsync(new Uri(downloadUrl), tempFilePath);
                }

                ShowMessage("Файл загружен. Замена текущей версии...");

                // Запущенный файл нельзя удалить, поэтому переименовываем его
                if (File.Exists(oldFilePath))
                {
                    File.Delete(oldFilePath);
                }
                // Windows lets a running executable be renamed but not deleted. Moving it aside
                // frees its path for the new file.
                if (File.Exists(currentFilePath))
                {
                    File.Move(currentFilePath, oldFilePath);
                }

                // Перемещаем временный файл на место старого
                File.Move(tempFilePath, currentFilePath);

                ShowMessage("Обновление успешно завершено. Перезапуск приложения...");

                // Перезапускаем приложение
                System.Diagnostics.Process.Start(currentFilePath);
                // The new process is started before this one shuts down, so for a moment both are
                // running.
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                ShowMessage($"Ошибка при обновлении: {ex.Message}");
            }
        }

        private void AddSiteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string folderPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "bin");
                string txtFilePath = System.IO.Path.Combine(folderPath, "list-general.txt");

                // Убедимся, что папка существует
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                // Получаем URL из текстового поля
                string siteUrl = SiteInputTextBox.Text.Trim();

                // Проверяем, что URL не пустой и не является заглушкой
                if (string.IsNullOrEmpty(siteUrl) || siteUrl == "Добавить сайт в обход (Пример:googlevideo.com)")
                {
                    CmdWindow.AppendText("=====================================================\n");
                    CmdWindow.AppendText("Введите корректный сайт или ссылку перед добавлением.\n");
                    CmdWindow.AppendText("=====================================================\n");
                    return; // Прерываем выполнение, если URL некорректен
                }

                // Добавляем сайт в файл list-general.txt
                File.AppendAllText(txtFilePath, siteUrl + Environment.NewLine);

                // Очищаем текстовое поле после добавления
                SiteInputTextBox.Text = "Добавить сайт в обход (Пример:googlevideo.com)";
                SiteInputTextBox.Foreground = new SolidColorBrush(Colors.Gray);

                // Сообщение об успешном добавлении сайта

                CmdWindow.AppendText("=====================================================\n");
                CmdWindow.AppendText($"Сайт \"{siteUrl}\" успешно добавлен в обход.\n");
                CmdWindow.AppendText("=====================================================\n");

                CmdWindow.AppendText("=====================================================\n");
                CmdWindow.AppendText("Переустановите обход.\n");
                CmdWindow.AppendText("=====================================================\n");
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка при добавлении сайта: {ex.Message}", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The field is cleared only while it still shows the placeholder, so real input is never
        /// wiped on focus.
        /// </summary>
        private void SiteInputTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Если текст является заглушкой, очищаем его при фокусе
            if (SiteInputTextBox.Text == "Добавить сайт в обход (Пример:googlevideo.com)")
            {
                SiteInputTextBox.Text = string.Empty; // Очищаем текст
                SiteInputTextBox.Foreground = new SolidColorBrush(Colors.Black); // Меняем цвет текста на черный
            }
        }

        /// <summary>
        /// Whitespace-only input counts as empty and brings the placeholder back.
        /// </summary>
        private void SiteInputTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Если текстовое поле пустое, возвращаем заглушку
            if (string.IsNullOrWhiteSpace(SiteInputTextBox.Text))
            {
                SiteInputTextBox.Text = "Добавить сайт в обход (Пример:googlevideo.com)";
                SiteInputTextBox.Foreground = new SolidColorBrush(Colors.Gray); // Цвет текста заглушки
            }
        }

        private async void ReinstallBypassButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Проверяем права администратора
                if (!IsAdministrator())
                {
                    throw new InvalidOperationException("Требуются права администратора.");
                }

                CmdWindow.AppendText("=====================================================\n");
                CmdWindow.AppendText("Начинается переустановка обхода...\n");
                CmdWindow.AppendText("=====================================================\n");

                // Сначала удаляем старый обход
                await DeleteBypassAsync();

                // Задержка для гарантии завершения операции удаления
                await Task.Delay(1000);

                // Устанавливаем новый обход
                await InstallBypassAsync();

                CmdWindow.AppendText("=====================================================\n");
                CmdWindow.AppendText("Переустановка обхода завершена успешно.\n");
                CmdWindow.AppendText("=====================================================\n");
            }
            catch (Exception ex)
            {
                CmdWindow.AppendText("=====================================================\n");
                CmdWindow.AppendText($"Ошибка при переустановке обхода: {ex.Message}\n");
                CmdWindow.AppendText("=====================================================\n");
            }
        }

        private async void ScanButton_Click(object sender, RoutedEventArgs e)
        {
            // Показываем кнопку "Остановить сканирование"
            isScanning = true;
            // Each click takes a new scan number. A loop from an earlier click sees that
            // scanNumber has moved on and exits at its next check, so two scan loops never keep
            // running together.
            int scan = ++scanNumber;
            ScanButton.Visibility = Visibility.Collapsed;
            StopScanButton.Visibility = Visibility.Visible;

            // Запускаем сканирование
            try
            {
                CmdWindow.AppendText("=====================================================\n");
                CmdWindow.AppendText("Начало сканирования для проверки доступности YouTube и Discord...\n");

                // Both conditions are needed. isScanning alone would let an older loop continue
                // after Stop was pressed and Scan was clicked again, because the new click sets
                // the flag back to true.
                while (isScanning && scan == scanNumber)  // Проверяем флаг, чтобы продолжить или остановить сканирование
                {
                    // Проверяем, что флаг сканирования не сброшен
                    if (!isScanning || scan != scanNumber) break;

                    // Проверка доступности YouTube
                    await CheckYouTubeAccess();

                    // The check reads its result back from the indicator. This works because
                    // UpdateYouTubeStatus assigns the shared Brushes.Green instance through a
                    // synchronous Dispatcher.Invoke before CheckYouTubeAccess returns. Setting the
                    // fill any other way would make this comparison false.
                    bool isYouTubeAccessible = YouTubeStatusIndicator.Fill == Brushes.Green;

                    // Проверка доступности Discord
                    if (!isScanning || scan != scanNumber) break;
                    await CheckDiscordAccess();

                    // Same rule as for YouTube: this relies on UpdateDiscordStatus assigning the
                    // shared Brushes.Green instance.
                    bool isDiscordAccessible = DiscordStatusIndicator.Fill == Brushes.Green;

                    // Если доступны и YouTube, и Discord, завершаем процесс
                    if (isYouTubeAccessible && isDiscordAccessible)
                    {
                        CmdWindow.AppendText("YouTube и Discord успешно доступны! Сканирование завершено.\n");
                        break;
                    }
                    else
                    {
                        CmdWindow.AppendText("YouTube или Discord недоступны. Переустановка обхода...\n");

                        // Проверяем флаг перед действиями
                        if (!isScanning || scan != scanNumber) break;

                        // Переустановка обхода
                        await DeleteBypassAsync();
                        // The pause gives the delete a moment to finish before the install starts.
                        await Task.Delay(1000);

                        if (!isScanning || scan != scanNumber) break;
                        await InstallBypassAsync();
                    }

                    // Задержка между попытками сканирования
                    await Task.Delay(10000);
                }

                CmdWindow.AppendText("=====================================================\n");
            }
            catch (Exception ex)
            {
                CmdWindow.AppendText($"Ошибка при сканировании: {ex.Message}\n");
            }
            finally
            {
                // Only the current scan resets the buttons. A stale loop that finishes later must
                // not hide the Stop button that belongs to a newer scan.
                if (scan == scanNumber)
                {
                    StopScanning();  // Автоматически останавливаем сканирование в конце
                }
            }
        }

        private void StopScanButton_Click(object sender, RoutedEventArgs e)
        {
            // Останавливаем сканирование
            StopScanning();
        }

        private void StopScanning()
        {
            // Сбрасываем флаг сканирования
            isScanning = false;

            // Убираем кнопку "Остановить", вернем кнопку "Сканировать"
            ScanButton.Visibility = Visibility.Visible;
            StopScanButton.Visibility = Visibility.Collapsed;

            // Выводим сообщение в консоль
            CmdWindow.AppendText("Сканирование остановлено пользователем.\n");
        }

        // Результат выполнения команды
        private class CommandResult
        {
            public int ExitCode { get; set; }
            public string Output { get; set; }
            public string Error { get; set; }
        }
    }
}
