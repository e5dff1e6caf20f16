/*
 * Keeps only one copy of the app running by holding a named system mutex from startup to exit, and
 * sets up log4net only in the copy that got the mutex. An unhandled exception on the UI
 * dispatcher, while EltimaService reports a created pair, is logged and the pair in
 * EltimaService.BundleToDelete is deleted.
 */
using log4net;
using BranoTix.Services;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace BranoTix
{
    public partial class App : Application
    {
        private static Mutex mutex = null;
        private static bool ownsMutex = false;
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Without a created pair, nothing is logged or cleaned up here.
            if (EltimaService.IsPairCreated)
            {
                log.Info("Error Occurred App_DispatcherUnhandledException" + e.Exception.ToString());
                EltimaService.DeletePair(ref EltimaService.BundleToDelete);
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            bool result;
            string GUID = "BranoTix"; // Unique identifier
            // Passing true asks for initial ownership; result is true only when this call created
            // the mutex, so a second launch gets false and shuts down.
            mutex = new Mutex(true, GUID, out result);
            ownsMutex = result;

            if (!result)
            {
                MessageBox.Show("Another instance of the application is already running.", "BranoTix", MessageBoxButton.OK, MessageBoxImage.Information);
                // Shutdown is only requested here, so base.OnStartup below still runs for the
                // duplicate copy.
                System.Windows.Application.Current.Shutdown();
            }
            else
            {
                log4net.Config.XmlConfigurator.Configure();
                log.Info("        =============  Started Logging  =============        ");
            }
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // ReleaseMutex throws unless the calling thread owns the mutex, so only the copy that
            // created it releases it; every copy disposes its handle.
            if (ownsMutex)
            {
                mutex.ReleaseMutex();
            }
            mutex.Dispose();
            base.OnExit(e);
        }

        private static readonly log4net.ILog log = LogManager.GetLogger(typeof(App));
    }
}
