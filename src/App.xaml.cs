/*
 * Starts the client: turns on logging, lets Core load its components, then sets the first state,
 * which shows the main window. Any failure during startup is logged and ends the application.
 */
using System.Windows;
using ARSS.Client;
using System;
using System.Security;

namespace ARSS
{
    public partial class App : Application
    {
        public App()
        {
            // MainWindow is created below and needs the theme resources loaded now.
            InitializeComponent();
            Current.Exit += new ExitEventHandler(Current_Exit);
            // With explicit shutdown, closing a window does not end the process. Core ends it
            // through IsAlive when the main window closes.
            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            Logger.Instance.DirectoryName = "ClientLog";
            Logger.Instance.IsActivated   = true;
            try
            {
                Core.Instance.Init();
                Logger.Instance.Log("System initialized.");

                Core.Instance.CurrentState = Core.emSTATE.emINIT;

            }
            catch (Exception e)
            {
                Logger.Instance.Log(e.Message);
                App.Current.Shutdown();
            }
        }

        void Current_Exit(object sender, ExitEventArgs e)
        {
            Logger.Instance.Log("System shut down.");
        }
    }
}
