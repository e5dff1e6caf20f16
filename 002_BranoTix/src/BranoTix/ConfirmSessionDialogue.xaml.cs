/*
 * Window that asks whether to start a new session or continue, and stores the answer in
 * IsNewSession for whoever reads it after the window closes.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace BranoTix
{
    public partial class ConfirmSessionDialogue : Window
    {
        public bool IsNewSession { get; set; } = false;
        /// <summary>
        /// Tells a close by either button apart from a close any other way, such as the title-bar
        /// close.
        /// </summary>
        private bool isButtonClicked = false;

        public ConfirmSessionDialogue()
        {
            InitializeComponent();
        }

        private void btnStartNewSession_Click(object sender, RoutedEventArgs e)
        {
            IsNewSession = true;
            isButtonClicked = true;
            Close();
        }

        private void btnContinueSession_Click(object sender, RoutedEventArgs e)
        {
            IsNewSession = false;
            isButtonClicked = true;
            Close();
        }

        private void ConfirmSessionDialogue_Closing(object sender, CancelEventArgs e)
        {
            // Closing without a button counts as a new session, replacing the false default.
            if (!isButtonClicked)
            {
                IsNewSession = true;
            }
        }

    }
}
