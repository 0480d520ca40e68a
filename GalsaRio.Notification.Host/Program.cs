/*
 * Runs a formless WinForms host that shows toast notifications: Main sets up logging, builds a
 * SystemNotification from SettingHub paths and branding, and hands it to a NotificationSubscriber.
 * A hidden control created on the main thread becomes the invoker, so toast calls reach the thread
 * that pumps Application.Run. A ProcessMonitor, when a process to watch is found, ends the host
 * once that process goes down, and the ApplicationExit handler disposes the statically held
 * monitor and subscriber.
 */
using System;
using System.Windows.Forms;
using actions;
using GalsaRio.Infrastructure;
using GalsaRio.Infrastructure.Processors;
using GalsaRio.Notification.Interactions;
using GalsaRio.Notification.Models;
using GalsaRio.Settings;
using Logger = GalsaRio.Infrastructure.Logger;

namespace GalsaRio.Notification.Host
{
    static class Program
    {
        private static ProcessMonitor _monitor;
        private static NotificationSubscriber _subscriber;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // A null value makes SetupParentProcessMonitor look for a process to watch by itself.
            int? parentProcessId = args.ParseArguments()["--parentProcessId"].ToInteger();
            var settings = new SettingHub();

            Logger.Init(new Logger.Options()
            {
                LogsTag = "[notification]",
                LogsPath = settings.Paths.GetLogsFolder()
            });
            Application.EnableVisualStyles();

            Application.ApplicationExit += Application_ApplicationExit;

            _monitor = SetupParentProcessMonitor(parentProcessId);

            var systemNotification = new Providers.SystemNotification(new Providers.SystemNotification.Options
            {
                BaseDirectory = settings.Paths.AppRootPath(),
                DefaultIconFilePath = settings.Paths.GetAppIconFilePath(),
                AvatarsCacheFolder = settings.Paths.GetAvatarsCacheFolder(),
                BrandAppId = settings.Branding.appId,
                ProductName = settings.Branding.brandConfig.appName
            });

            _subscriber = new NotificationSubscriber(settings.Branding.appId, systemNotification);

            // setup Invoker for Notification, toast notifications need run on UI thread

            var uiHost = new UserControl();
            // Creating the control here gives it a handle on the main thread, so Invoke later runs
            // toast calls on the thread that pumps the message loop.
            uiHost.CreateControl();
            systemNotification.SetInvoker(action => uiHost.Invoke(action));

            Application.Run();
        }

        private static ProcessMonitor SetupParentProcessMonitor(int? parentProcessId)
        {
            int? processId = null;

            try
            {
                // Fallback order is the explicit argument, then this process's parent, then a
                // process named by Constants.OutlookExecutableName; the first non-null id wins.
                processId = parentProcessId ?? ProcessMonitor.GetCurrentParentProcess()?.Id ?? ProcessMonitor.GetProcessByName(Constants.OutlookExecutableName)?.Id;
            }
            catch (Exception e)
            {
                Logger.Instance.Error(nameof(SetupParentProcessMonitor), e);
            }

            // With no id, or if the lookup threw, no monitor is created and the host keeps
            // running.
            if (processId == null)
                return null;

            var monitor = new ProcessMonitor(processId.Value);
            monitor.OnDown += delegate (object s, OnDownEventArgs e)
            {
                Logger.Instance.Info($"{nameof(ProcessMonitor.OnDown)} [{e.Trigger}] is triggered", null);
                
                // Application.Exit raises ApplicationExit so the monitor and subscriber are
                // disposed, then Environment.Exit(0) ends the process outright.
                Application.Exit();
                Environment.Exit(0);
            };
            monitor.Start();

            return monitor;
        }

        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            _monitor?.Dispose();
            _subscriber?.Dispose();
        }
    }
}
