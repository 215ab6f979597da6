/*
 * Manages eight files kept in a "bin" subfolder of the temp directory. CheckFilesExist reports
 * whether all of them are present, and DownloadFiles fetches each one from a fixed base address
 * into that folder. Both use the same name list, so adding a name makes it both required and
 * downloaded. The two remaining methods only write banner text into a TextBox.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace LoginApp
{
    public class BypassRU
    {
        /// <summary>
        /// The folder is not created until DownloadFiles runs, so CheckFilesExist returns false
        /// before the first download.
        /// </summary>
        private readonly string folderPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "bin");
        private readonly string downloadUrl = "https://updates.example/obhod/main/bin/";

        // Файлы, которые проверяет VerifyFilesExist, и те, что нужны winws.exe рядом с ним
        private readonly string[] files =
        {
            "winws.exe", "list-general.txt", "quic_initial_www_google_com.bin", "ipset-discord.txt", "tls_clienthello_www_google_com.bin",
            "WinDivert.dll", "WinDivert64.sys", "cygwin1.dll"
        };

        // Проверка наличия всех файлов обхода
        public bool CheckFilesExist()
        {
            foreach (var file in files)
            {
                if (!File.Exists(System.IO.Path.Combine(folderPath, file)))
                {
                    // Returns at the first missing file, so a single absence is enough to report
                    // false.
                    return false;
                }
            }
            return true;
        }

        // Загрузка файлов обхода в папку
        public async Task DownloadFiles()
        {
            Directory.CreateDirectory(folderPath);
            using (WebClient client = new WebClient())
            {
                foreach (var file in files)
                {
                    // Files download one at a time; an exception stops the loop and leaves the
                    // earlier files on disk.
                    await client.DownloadFileTaskAsync(new Uri(downloadUrl + file), System.IO.Path.Combine(folderPath, file));
                }
            }
        }

        // Начало установки: саму установку выполняет InstallBypassAsync
        public void InstallBypass(TextBox cmdWindow)
        {
            cmdWindow.AppendText("=====================================================\n");
            cmdWindow.AppendText("Начинается установка обхода...\n");
            cmdWindow.AppendText("=====================================================\n");
        }

        // Начало удаления: само удаление выполняет DeleteBypassAsync
        public void DeleteBypass(TextBox cmdWindow)
        {
            cmdWindow.AppendText("=====================================================\n");
            cmdWindow.AppendText("Начинается удаление обхода...\n");
            cmdWindow.AppendText("=====================================================\n");
        }
    }
}
