/*
 * Window that asks whether to start a new session or continue, then records the choice in
 * IsNewSession and closes.
 */
using System.Windows;

namespace BranoTix
{
    public partial class frmConfirmSessionDialogue : Window
    {
        /// <summary>
        /// Stays false if the window is closed without either button, so that path reads as
        /// continuing.
        /// </summary>
        public bool IsNewSession { get; set; } = false;

        public frmConfirmSessionDialogue()
        {
            InitializeComponent();
        }

        private void btnStartNewSession_Click(object sender, RoutedEventArgs e)
        {
            IsNewSession = true; 
            Close();
        }

        private void btnContinueSession_Click(object sender, RoutedEventArgs e)
        {
            IsNewSession = false; 
            Close();
        }

    }
}
