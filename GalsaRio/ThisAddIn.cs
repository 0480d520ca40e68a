namespace GalsaRio
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.IO.MemoryMappedFiles;
    using System.Linq;
    using System.Security.Permissions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using actions;
    using BrowserHost;
    using BrowserHost.ChromiumFx;
    using Infrastructure;
    using Infrastructure.Processors;
    using Interactions;
    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.Outlook;
    using Microsoft.Office.Tools.Outlook;
    using OutlookLogics;
    using OutlookLogics.Helpers;
    using Panes;
    using RibbonExtensions;
    using Settings;
    using Task = System.Threading.Tasks.Task;

#pragma warning disable CS1591

    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObject(0)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class ThisAddIn : OutlookAddInBase
    {
        #region Lifecycle

        private void ThisAddIn_Startup(object sender, System.EventArgs ev)
        {
            try
            {
                Logger.Init(new Logger.Options
                {
                    LogsTag = "[addin]",
                    LogsPath = _contextManager.SettingHub.Paths.GetLogsFolder().AssertDirectoryWritable(),
                    StartLine = true
                });

                System.Windows.Forms.Application.ThreadException -= Application_ThreadException;
                System.Windows.Forms.Application.ThreadException += Application_ThreadException;

                TryInitializeAddIn();
            }
            catch (System.Exception e)
            {
                Logger.Instance.Error(nameof(ThisAddIn_Startup), e);

                MessageBox.Show(e.Message,
                    _contextManager.SettingHub.Branding.brandConfig.appName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        #endregion

        private Process GetOutlookProcess()
        {
            return _outlookProcess ?? (_outlookProcess = Process.GetCurrentProcess());
        }

        private void ActivateOutlookExplorer()
        {
            if (_mainOutlookExplorer == null)
            {
                _mainOutlookExplorer = this.Application.ActiveExplorer();
            }
            _mainOutlookExplorer?.Activate();
        }

        private void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            Logger.Instance.Error("ThreadException", e.Exception);
        }

        #region Initialization

        private bool TryInitializeAddIn()
        {
            var initActions = GetInitActions();
            if (!initActions.IsRunning && !initActions.IsCompleted)
            {
                initActions.Run();
            }

            return initActions.IsCompleted;
        }

        private ActionHelper GetInitActions()
        {
            if (_initActions != null
                && !_initActions.IsDisposed)
            {
                return _initActions;
            }

            _initActions = new ActionHelper();
            _initActions.Add("init step 1 [infra]", () =>
            {
                Logger.Instance.Info($"outlook [{this.Application.Version}] addin [{_contextManager.SettingHub.Branding.version}]");

                StartParentMonitorMutex();

                var outlookContactManager = new OutlookContactManager(this.Application, _contextManager.SettingHub);

                _contextManager
                    .Use(x => x.OutlookProcess = GetOutlookProcess())
                    .Use(x => x.OutlookApplication = this.Application)
                    .Use(x => x.OutlookInfo = new OutlookAppInfo(this.Application))
                    .Use(x => x.OutlookContactManager = outlookContactManager)
                    .Use(x => x.OutlookCalendarManager = new OutlookCalendarManager(this.Application))
                    .Use(x => x.OutlookEmailManager = new OutlookEmailManager(this.Application))
                    .Use(x => x.OutlookPresenceManager = new OutlookPresenceManager(this.Application, outlookContactManager))
                    .Use(x => x.OutlookAppointmentManager = new OutlookAppointmentManager(_contextManager, GetRibbonExtension()));
            });
            _initActions.Add("init step 2 [main pane]", () =>
            {
                var mainPaneControl = new MainPaneControl(_contextManager);
                _contextManager.Use(x => x.MainPaneControl = mainPaneControl);

                mainPaneControl.Disposed += (s, e) =>
                {
                    DisposeAddInCore(nameof(MainPaneControl.Disposed));
                };

                mainPaneControl.CreateControl();
                mainPaneControl.InitializeTaskPane(CustomTaskPanes, _contextManager.SettingHub.Branding.brandConfig.appName);
                mainPaneControl.OnShowPane += (s, e) =>
                {
                    ActivateOutlookExplorer();
                    _contextManager.MainPaneControl.MainCTIProxy?.TryExpandApp();
                };

                _contextManager.Use(x => x.OutlookMainWindow = this.Application.ActiveWindow());
            });

            var initializeDelay = 5000;
            var customDelay = _contextManager.SettingHub.PluginSettings.TryGetCustomSetting(x => x.initializeDelay, initializeDelay);
            var delay = TimeSpan.FromMilliseconds(customDelay.Value);

            _initActions.Add("init step 3 [browser]", () =>
            {
                var isX64Outlook = _contextManager.OutlookInfo.IsX64Outlook;

                var browserHost = InitBrowserHost(_contextManager.SettingHub, isX64Outlook);
                _contextManager.Use(x => x.BrowserHost = browserHost);

                _contextManager.MainPaneControl.InitializeBrowser(browserHost);
            }, delay);
            _initActions.Add("init step 4 [ipc]", () =>
            {
                var pluginCommunicationMessenger = new PluginCommunicationMessenger(_contextManager);
                _contextManager.Use(x => x.PluginCommunicationMessenger = pluginCommunicationMessenger);

                _contextManager.MainPaneControl.InitUpdateController();

                StartContactsRefreshingTimer();
            });
            _initActions.Add("init step 5 [notification host]", () =>
            {
                var notificationManager = new NotificationManager(_contextManager);
                _contextManager.Use(x => x.NotificationManager = notificationManager);

                var setupResult = notificationManager.Setup();
                Logger.Instance.Info($"notification host process [{setupResult}]");
            }, delay);
            _initActions.Add("init step 6 [IM host]", () =>
            {
                var contactCardInteractionManager = new ContactCardInteractionManager(_contextManager);
                _contextManager.Use(x => x.ContactCardInteractionManager = contactCardInteractionManager);

                var setupResult = contactCardInteractionManager.Setup();
                Logger.Instance.Info($"IM host process [{setupResult}]");
            }, delay);
            _initActions.Add("init step 7 [clear logs]", () =>
            {
                Logger.Instance.Clear();
            }, delay);

            return _initActions;
        }

        private void DisposeAddInCore(string caller)
        {
            try
            {
                _initActions?.Dispose();
                _monitorMutex?.ReleaseMutex();
                _monitorMutex?.Dispose();
                _refreshingTimer?.Dispose();

                _contextManager.BrowserHost?.ShutDown();
                _contextManager.NotificationManager?.Dispose();
                _contextManager.PluginCommunicationMessenger?.Dispose();
                _contextManager.ContactCardInteractionManager?.Shutdown();

                Logger.Instance.Info("addin disposed by", caller);
            }
            catch (System.Exception ex)
            {
                Logger.Instance.Error(nameof(DisposeAddInCore), ex);
            }
        }

        private void StartParentMonitorMutex()
        {
            try
            {
                var outlookProcess = GetOutlookProcess();
                _monitorMutex = ProcessMonitor.CreateParentMutex(outlookProcess.Id, out bool isAbandoned);

                Logger.Instance.Info("outlook process", $"got mutex lock [{ isAbandoned.ToString().ToLower() }]");
            }
            catch (System.Exception ex)
            {
                Logger.Instance.Error(nameof(StartParentMonitorMutex), ex);
            }
        }

        private static IBrowserHost InitBrowserHost(SettingHub settings, bool isX64Outlook)
        {
            var priorName = settings.BuildParameters.PriorAssemblyName;

            // shutdown prior sub-processes
            Process
                .GetProcessesByName(Constants.GetSubProcessExecutableNameByPriorAssemblyName(priorName, true))
                .Kill();
            Process
                .GetProcessesByName(Constants.GetSubProcessExecutableNameByPriorAssemblyName(priorName, false))
                .Kill();

            IBrowserHost browserHost = null;
            try
            {
                browserHost = InitChromiumFx(settings, isX64Outlook);
            }
            catch (System.Exception ex)
            {
                Logger.Instance.Error(nameof(InitChromiumFx), ex);
            }
            return browserHost ?? InitChromiumFx(settings, !isX64Outlook);
        }

        private static IBrowserHost InitChromiumFx(SettingHub settings, bool isX64Outlook)
        {
            Logger.Instance.Info(nameof(InitChromiumFx), isX64Outlook.ToBitness().ToString());

            var subProcessExecutableFile =
                Constants.GetSubProcessExecutableNameByPriorAssemblyName(settings.BuildParameters.PriorAssemblyName,
                    isX64Outlook);
            var paths = new ChromiumFxPaths(settings.Paths.AppRootPath(), settings.Paths.AppDataRootPath(), isX64Outlook);
            var subProcessExecutableFullPath = Path.Combine(settings.Paths.AppRootPath(), subProcessExecutableFile);

            if (!File.Exists(subProcessExecutableFullPath))
                throw new FileNotFoundException("Not found browser subprocess executable file", subProcessExecutableFullPath);

            var browserHost = new ChromiumFxBrowserHost(paths);
            browserHost.Init(new ChromiumFxBrowserHost.InitOptions
            {
                EnableContextMenu = settings.PluginSettings.GetInspect(),
                EnableBrowserDebugLog = !settings.PluginSettings.IsProdBuild(),
                RemoteDebuggingPort = settings.PluginSettings.GetInspectPort(),
                BrowserSubProcessFile = subProcessExecutableFullPath
            });

            return browserHost;
        }

        #endregion

        private void StartContactsRefreshingTimer()
        {
            const double refreshingIntervalMinutes = 5;
            var currentIntervalMs = TimeSpan.FromMinutes(refreshingIntervalMinutes).TotalMilliseconds;

            this._refreshingTimer = new System.Timers.Timer(currentIntervalMs)
            {
                AutoReset = true
            };
            this._refreshingTimer.Elapsed += (s1, eventArgs) =>
            {
                FreshReloadContacts();
            };
            this._refreshingTimer.Start();
        }

        private void FreshReloadContacts()
        {
            var loadContacts = _contextManager.SettingHub.PluginSettings.TryGetCustomSetting(x => x.loadContacts, true);
            if (!loadContacts.Value)
            {
                return;
            }

            var outlookContactManager = _contextManager.OutlookContactManager;
            var lastCacheTime = outlookContactManager.GetLatestSyncUtcTime();
            if (!lastCacheTime.HasValue)
            {
                return;
            }

            if (!outlookContactManager.IsFreshReloadRequired())
            {
                return;
            }

            if (!NetworkChecker.IsNetworkAvailable)
            {
                return;
            }

            if (outlookContactManager.IsLoading)
            {
                return;
            }

            var totalLoaded = 0;
            var keepFavorites = true;
            outlookContactManager.LoadContactsAsync(keepFavorites, contacts =>
            {
                totalLoaded += contacts.Count();
            })
                .ContinueWith(task =>
                {
                    _contextManager.MainPaneControl.MainCTIProxy.ContactsRefreshed(totalLoaded);
                });
        }


        #region Ribbon

        private OutlookRibbonExtensibilityObject GetRibbonExtension()
        {
            if (_ribbonExtension != null)
            {
                return _ribbonExtension;
            }

            _ribbonExtension = new OutlookRibbonExtensibilityObject(_contextManager.SettingHub, _contextManager.I18nHelper);
            _ribbonExtension.OnRibbonLoad += (s, e) =>
            {
                // auto-loading add-in later
                Task.Delay(2000).ContinueWith(task =>
                {
                    TryInitializeAddIn();
                });
            };
            _ribbonExtension.OnLogoButtonClick += (s, e) =>
            {
                TryInitializeAddIn();
                _contextManager.MainPaneControl.RibbonShowPane();
            };
            _ribbonExtension.OnC2DMenuGetEnable += (s, e) =>
            {
                e.IsEnabled = false;

                var ctiState = _contextManager.MainPaneControl?.MainCTIState;
                if (ctiState == null)
                {
                    return;
                }

                switch (e.Control.Tag)
                {
                    case "ClickToDial":
                        e.IsEnabled = ctiState.SelectToDialEnabled;
                        break;
                    case "ClickToSMS":
                        e.IsEnabled = ctiState.SelectToSMSEnabled;
                        break;
                }
            };
            _ribbonExtension.OnC2DMenuClick += (s, e) =>
            {
                try
                {
                    var text = OutlookDocument.GetSelectionText(this.Application);
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        switch (e.Control.Tag)
                        {
                            case "ClickToDial":
                                _contextManager.MainPaneControl.MainCTIProxy.ClickToDial(text);
                                break;
                            case "ClickToSMS":
                                _contextManager.MainPaneControl.MainCTIProxy.ClickToSMS(text);
                                break;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.Instance.Error(nameof(_ribbonExtension.OnC2DMenuClick), ex);
                }
            };

            return _ribbonExtension;
        }

        protected override IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return GetRibbonExtension();
        }

        #endregion

        private void ThisAddIn_Shutdown(
            Object sender,
            EventArgs e)
        {
            if (MessageBox.Show($"Outlook needs to be restarted in order to work correctly. Restart Now?", _contextManager.SettingHub.Branding.brandConfig.appName,
                   MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
            {
                DisposeAddInCore(nameof(ThisAddIn_Shutdown));
                this.Application.Quit();
            }
        }

        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ThisAddIn(Microsoft.Office.Tools.Outlook.Factory factory, IServiceProvider serviceProvider)
            : base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            _contextManager = new ContextManager();
            missing = Type.Missing;
            Globals.Factory = factory;
        }

        [DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void Initialize()
        {
            base.Initialize();
            this.Application = this.GetHostItem<Microsoft.Office.Interop.Outlook.Application>(typeof(Microsoft.Office.Interop.Outlook.Application), "Application");
            Globals.ThisAddIn = this;
            System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }

        [DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void FinishInitialization()
        {
            this.InternalStartup();
            this.OnStartup();
        }

        [DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void InitializeDataBindings()
        {
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }

        [DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void InitializeCachedData()
        {
            if (this.DataHost == null)
            {
                return;
            }
            if (this.DataHost.IsCacheInitialized)
            {
                this.DataHost.FillCachedData(this);
            }
        }

        [DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void InitializeData()
        {
        }

        [DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void BindToData()
        {
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        private void StartCaching(string MemberName)
        {
            this.DataHost.StartCaching(this, MemberName);
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        private void StopCaching(string MemberName)
        {
            this.DataHost.StopCaching(this, MemberName);
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        private bool IsCached(string MemberName)
        {
            return this.DataHost.IsCached(this, MemberName);
        }

        [DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void BeginInitialization()
        {
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
        }

        [DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void EndInitialization()
        {
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }

        [DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void InitializeControls()
        {
            this.CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
        }

        [DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void InitializeComponents()
        {
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        private bool NeedsFill(string MemberName)
        {
            return this.DataHost.NeedsFill(this, MemberName);
        }

        [DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void OnShutdown()
        {
            this.CustomTaskPanes.Dispose();
            base.OnShutdown();
        }
    }

#pragma warning restore CS1591
}
