/*
 * Builds the main window: account keys from AccountInfo.xml beside the executable, the machine's
 * IPv4 address and Windows name, and the previous session, file type and local session in that
 * order. StartLocalSession either restores the saved session or draws a new random session id that
 * differs from the saved one. Raw stream bytes are appended to a per-meeting log file only while
 * that log is switched on. Account activation clears the current mode's key when the dialog
 * removed it, then rewrites the whole account file.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using BranoTix.Models;
using BranoTix.MVVM.ViewModel;

namespace BranoTix
{
    public partial class MainWindow
    {
        /// <summary>
        /// BaseDirectory already ends with a path separator, so the file name is appended directly.
        /// </summary>
        private string AccountInfoPath => $"{AppDomain.CurrentDomain.BaseDirectory}AccountInfo.xml";

        public MainWindow()
        {
            InitializeComponent();

            _attendeeViewModel = new AttendeeViewModel();
            DataContext = _attendeeViewModel;

            LoadAccountInfo();

            lblIpAddress.Content = GetIpAddress();
            windowsName = GetWindowsName();

            RestorePreviousSession();
            // Any protocol other than exactly "CaseView", including null, selects Bridge
            // streaming.
            SetFileType();
            StartLocalSession();
        }

        /// <summary>
        /// Offers the saved session: Continue Session restores it, otherwise a new session starts.
        /// </summary>
        private void StartLocalSession()
        {
            int savedSessionId = 0;

            if (File.Exists(SessionFilePath))
            {
                var confirmSessionDialogue = new ConfirmSessionDialogue();
                confirmSessionDialogue.ShowDialog();

                // Continue Session restores the saved state and returns before any new id is drawn
                // or any variables are reset.
                if (!confirmSessionDialogue.IsNewSession)
                {
                    RestoreLocalSession();
                    return;
                }

                try
                {
                    // The saved id is read only so that it is not reused; if the read fails, it
                    // stays 0, which no drawn id can equal anyway.
                    savedSessionId = FromXML<RtdLocalVariables>(File.ReadAllText(SessionFilePath)).SessionId;
                }
                catch (Exception ex)
                {
                    log.Info($"Exception occurred when reading session xml file : {ex}");
                }
            }

            ResetVariables();
            var random = new Random();
            // random.Next(1, int.MaxValue) gives 1 to int.MaxValue - 1, so an id is never 0; if
            // the saved id was 42 and 42 is drawn, the loop draws again.
            do
            {
                LocalSessionId = random.Next(1, int.MaxValue);
            } while (LocalSessionId == savedSessionId);
            log.Info("New local session : " + LocalSessionId);
        }

        private string GetUrl(string name)
        {
            return ConfigurationManager.AppSettings[name];
        }

        private string GetIpAddress()
        {
            var address = Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(x => x.AddressFamily == AddressFamily.InterNetwork);
            return (address ?? IPAddress.Loopback).ToString();
        }

        private string GetWindowsName()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem"))
                {
                    // The WMI Caption is used when it is present; a blank caption or an exception
                    // falls back to Environment.OSVersion.
                    var name = searcher.Get().Cast<ManagementObject>().Select(x => x["Caption"]?.ToString()).FirstOrDefault();
                    if (!string.IsNullOrWhiteSpace(name))
                        return name;
                }
            }
            catch (Exception ex)
            {
                log.Info($"Windows name not read : {ex.Message}");
            }
            return Environment.OSVersion.ToString();
        }

        private void SetFileType()
        {
            isBridgeFile = _transcriptionProtocol != "CaseView";
            IsBridgeStreaming = isBridgeFile;
            isFileTypeSet = true;
        }

        private void ResetBytesLabel()
        {
            _totalBytes = 0;
            Dispatcher.Invoke(() =>
            {
                ReceivedInPutOutPutData.Content = _totalBytes.ToString() + " bytes";
            });
        }

        /// <summary>
        /// Appends the raw bytes received to the stream log of the meeting while the remote event is on.
        /// </summary>
        private void StoreDataInLogFile(byte[] data)
        {
            // Nothing is written unless isStreamLogFileCreate is set.
            if (!isStreamLogFileCreate) return;

            try
            {
                // The directory is created and the path fixed only once, while streamLogFilePath
                // is still empty; later calls reuse that path.
                if (string.IsNullOrEmpty(streamLogFilePath))
                {
                    Directory.CreateDirectory(getDirectoryPath());
                    streamLogFilePath = getDirectoryPath() + "\\stream_log.txt";
                }
                // FileMode.Append creates the file if it is missing, and the file is opened and
                // closed on each call; write errors are logged, not rethrown.
                using (var stream = new FileStream(streamLogFilePath, FileMode.Append))
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            catch (Exception ex)
            {
                log.Info($"Error occurred while writing stream log : {ex}");
            }
        }

        private void AddDeleteBundle_Click(object sender, RoutedEventArgs e)
        {
            OpenComPoart();
        }

        private void btnRefreshIpAddress_Click(object sender, RoutedEventArgs e)
        {
            lblIpAddress.Content = GetIpAddress();
        }

        #region Account

        private void LoadAccountInfo()
        {
            // If the file is missing or cannot be read, both accounts stay as they were; a missing
            // section becomes an empty Account.
            if (!File.Exists(AccountInfoPath)) return;

            try
            {
                var accountInfo = FromXML<AccountInfo>(File.ReadAllText(AccountInfoPath));
                DevAccount = accountInfo.DevAccount ?? new Account();
                ProductionAccount = accountInfo.ProductionAccount ?? new Account();
            }
            catch (Exception ex)
            {
                log.Info($"Exception occurred when reading account info : {ex}");
            }
        }

        private void SaveAccountInfo()
        {
            // The whole file is overwritten, and an exception here is not caught.
            File.WriteAllText(AccountInfoPath, ToXML(new AccountInfo { DevAccount = DevAccount, ProductionAccount = ProductionAccount }));
        }

        private void btnAccountActivation_Click(object sender, RoutedEventArgs e)
        {
            var accountActivation = new AccountActivation { ValidateLocalUrl = GetGraphqlUrl() };
            accountActivation.ShowDialog();

            // Only the account of the current mode loses its key and renewal date; the flag is
            // reset, and the file is saved whether or not the activation was removed.
            if (IsActivationRemoved)
            {
                var account = _isDevMode ? DevAccount : ProductionAccount;
                account.Key = null;
                account.RenewalDate = null;
                IsActivationRemoved = false;
            }
            SaveAccountInfo();
        }

        #endregion
    }
}
