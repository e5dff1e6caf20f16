/*
 * Lets the user enter an activation key, checks it with a GraphQL query and stores the result in
 * MainWindow's shared dev or production account, chosen by MainWindow.IsDevMode. The constructor
 * loads the two status icons, then Initializer reads the current account to show a masked key and
 * a coloured renewal date. The Activate click passes non-placeholder input to ActivateAccount,
 * which queries ValidateLocalUrl and either writes Key, Inactive and RenewalDate to the shared
 * account and closes, or shows the failure icon. The focus handlers manage the placeholder text,
 * and Remove Activation only sets a flag on MainWindow and closes.
 */
using GraphQL.Client;
using GraphQL.Common.Request;
using BranoTix.Models;
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace BranoTix
{
    /// <summary>
    /// Interaction logic for AccountActivation.xaml
    /// </summary>
    public partial class AccountActivation : Window
    {
        /// <summary>
        /// Replaced in Initializer by the shared MainWindow account for the current mode.
        /// </summary>
        Account LocalAccount = new Account();
        /// <summary>
        /// Must be set before Activate is clicked, because ActivateAccount builds its client from
        /// this URL on each attempt.
        /// </summary>
        public string ValidateLocalUrl { get; set; }

        /// <summary>
        /// InitializeComponent must run first because both following steps use named XAML controls.
        /// </summary>
        public AccountActivation()
        {
            InitializeComponent();
            SetImageSource();
            Initializer();
        }

        #region Initializer

        /// <summary>
        /// Initial method that set the image source for status panel
        /// </summary>
        void SetImageSource()
        {
            // Both icons are read as files from the application's base directory and decoded at
            // 200 pixels wide.
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(AppDomain.CurrentDomain.BaseDirectory + "green-tick.ico");
            bitmap.DecodePixelWidth = 200;
            bitmap.EndInit();

            imgSuccessStauts.Source = bitmap;

            bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(AppDomain.CurrentDomain.BaseDirectory + "red-cross.ico");
            bitmap.DecodePixelWidth = 200;
            bitmap.EndInit();
            imgFailedStauts.Source = bitmap;
        }

        /// <summary>
        /// Setup UI according to the environment mode
        /// </summary>
        void Initializer()
        {
            if (MainWindow.IsDevMode)
                LocalAccount = MainWindow.DevAccount;
            else
                LocalAccount = MainWindow.ProductionAccount;

            // A stored key other than this placeholder counts as activated: the box is locked and
            // shows a fixed mask plus the four characters at index 28, i.e. characters 29 to 32 of
            // the key.
            if (!string.IsNullOrWhiteSpace(LocalAccount.Key) && !LocalAccount.Key.Equals("Enter api key here..."))
            {
                txtApiKey.Text = "****************************" + LocalAccount.Key.Substring(28, 4);
                txtApiKey.IsEnabled = false;
                lblReneualDate.Content = "Renewal Date: " + LocalAccount.RenewalDate?.ToString("yyyy-MM-dd");

                // RenewalDate is nullable, so if it is null the lifted comparison is false and the
                // label turns red.
                if (DateTime.Now.Ticks <= LocalAccount.RenewalDate?.Ticks)
                {
                    lblReneualDate.Foreground = System.Windows.Media.Brushes.Green;
                }
                else
                {
                    lblReneualDate.Foreground = System.Windows.Media.Brushes.Red;
                }

                btnRemoveActivation.Margin = new Thickness(225, 93, 0, 0);
            }
            else
            {
                // With no stored key the remove button is hidden.
                btnRemoveActivation.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        private void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            // Ignores blank input and the placeholder text restored by txtApiKey_LostFocus.
            if (!string.IsNullOrWhiteSpace(txtApiKey.Text) && !txtApiKey.Text.Equals("Enter Activation Key..."))
            {
                ActivateAccount();
            }
        }

        private async void ActivateAccount()
        {
            // The typed key is sent both as the loginId variable and as the apiToken header.
            var graphQLClient = new GraphQLClient(ValidateLocalUrl);
            var requestQuery = new GraphQLRequest
            {
                Query = @"
            query validateLocal($loginId: String) {
                validateLocal(loginId: $loginId) {
                    inactive
                    date
                }
            }
        ",
                Variables = new
                {
                    loginId = txtApiKey.Text
                }
            };

            graphQLClient.DefaultRequestHeaders.Add("apiToken", txtApiKey.Text);
            try
            {
                var queryResponse = await graphQLClient.GetAsync(requestQuery);

                if (queryResponse != null && queryResponse.Data != null)
                {
                    // These are static objects shared with MainWindow, so Initializer sees the new
                    // values the next time this window opens.
                    if (MainWindow.IsDevMode)
                    {
                        MainWindow.DevAccount.Key = txtApiKey.Text;
                        // Calling .Value on a null field throws, and that exception is caught
                        // below and shown as the connection warning.
                        MainWindow.DevAccount.Inactive = queryResponse.Data.validateLocal.inactive.Value;
                        MainWindow.DevAccount.RenewalDate = queryResponse.Data.validateLocal.date.Value;
                    }
                    else
                    {
                        MainWindow.ProductionAccount.Key = txtApiKey.Text;
                        MainWindow.ProductionAccount.Inactive = queryResponse.Data.validateLocal.inactive.Value;
                        MainWindow.ProductionAccount.RenewalDate = queryResponse.Data.validateLocal.date.Value;
                    }

                    Dispatcher.Invoke(() =>
                    {
                        imgSuccessStauts.Visibility = Visibility.Visible;
                        imgFailedStauts.Visibility = Visibility.Hidden;
                    });

                    // On success the window closes right after the tick is shown.
                    Close();
                }
                else
                {
                    Dispatcher.Invoke(() =>
                    {
                        imgSuccessStauts.Visibility = Visibility.Hidden;
                        imgFailedStauts.Visibility = Visibility.Visible;
                    });

                    // On failure the window stays open, its width set to 408, with the cross icon
                    // showing.
                    this.Width = 408;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Failed to validate. Please check your internet connection.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void AccountActivation_Closing(object sender, CancelEventArgs e)
        {

        }
        
        private void txtApiKey_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clears the placeholder on click so the user types into an empty box.
            if (txtApiKey.Text == "Enter Activation Key...")
            {
                txtApiKey.Text = string.Empty;
            }
        }

        private void txtApiKey_LostFocus(object sender, RoutedEventArgs e)
        {
            // Restores the placeholder when the box is left blank, which btnActivate_Click then
            // ignores.
            if (string.IsNullOrWhiteSpace(txtApiKey.Text))
            {
                txtApiKey.Text = "Enter Activation Key...";
            }
        }

        private void btnRemoveActivation_Click(object sender, RoutedEventArgs e)
        {
            // Only records the request on MainWindow and closes; the stored account is not changed
            // here.
            MainWindow.IsActivationRemoved = true;
            Close();
        }
    }
}
