/*
 * Acts as the COM-visible IRibbonExtensibility object for the host. GetCustomUI returns the XML
 * for each known ribbon ID, and the host then calls the public methods below by the callback names
 * that XML carries. Labels and tips come from branding settings or a lazily created localization
 * accessor. Images come from a logo file, with an embedded image as fallback. Visibility, enabled
 * state and clicks are not decided here; they are forwarded through events, with
 * RibbonControlEventArgs carrying the answer back. Ribbon_Load must run before Refresh can do
 * anything, because it stores the IRibbonUI that Refresh invalidates.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using GalsaRio.Infrastructure;
using GalsaRio.OutlookLogics;
using GalsaRio.OutlookLogics.Helpers;
using GalsaRio.Settings;

namespace GalsaRio.RibbonExtensions
{
    [ComVisible(true)]
    public class OutlookRibbonExtensibilityObject : IRibbonExtensibility
    {
        public event EventHandler<IRibbonUI> OnRibbonLoad;
        public event EventHandler<IRibbonControl> OnLogoButtonClick;
        public event EventHandler<RibbonControlEventArgs> OnC2DMenuGetEnable;
        public event EventHandler<RibbonControlEventArgs> OnC2DMenuClick;
        public event EventHandler<RibbonControlEventArgs> OnMeetingButtonGetVisible;
        public event EventHandler<RibbonControlEventArgs> OnMeetingButtonGetEnabled;
        public event EventHandler<RibbonControlEventArgs> OnMeetingButtonClick;

        private readonly SettingHub _settings;
        private readonly I18nHelper _i18nHelper;
        private IRibbonUI _ribbon;
        private I18nAccessor<RibbonLocalizations> _i18nAccessor;
        /// <summary>
        /// Created on first use and then kept. If its Localizations is null, the localized getters
        /// below return null.
        /// </summary>
        private I18nAccessor<RibbonLocalizations> I18nAccessor => _i18nAccessor ?? (_i18nAccessor = _i18nHelper.GetAccessor<RibbonLocalizations>());

        public OutlookRibbonExtensibilityObject(
            SettingHub settings,
            I18nHelper i18nHelper)
        {
            this._settings = settings;
            this._i18nHelper = i18nHelper;
            // A localization update invalidates the ribbon, so the host queries the label and tip
            // callbacks again.
            this._i18nHelper.OnLocalizationsUpdated += I18nHelper_OnLocalizationsUpdated;
        }

        private void I18nHelper_OnLocalizationsUpdated(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Does nothing until Ribbon_Load has stored the ribbon.
        /// </summary>
        public void Refresh()
        {
            this._ribbon?.Invalidate();
        }

        #region RibbonGroup

        public string MainTabGroup_GetLabel(IRibbonControl control)
        {
            // One brand code switches the group label to the brand's short name; every other brand
            // shows the full name.
            if (_settings.Branding.brandConfig.code == "att")
            {
                return _settings.Branding.brandConfig.shortName;
            }
            return _settings.Branding.brandConfig.name;
        }

        public string AppointmentTabGroup_GetLabel(IRibbonControl control)
        {
            return _settings.Branding.brandConfig.appName;
        }

        #endregion RibbonGroup

        #region LogoButton

        public string LogoButton_GetLabel(IRibbonControl control)
        {
            return _settings.Branding.brandConfig.appName;
        }

        /// <summary>
        /// Reads the logo file on every call, so a replaced file appears after the next invalidate.
        /// When ReadBitmap yields null, the embedded logo is used. The context-menu templates name
        /// this callback too.
        /// </summary>
        public Bitmap LogoButton_GetImage(IRibbonControl control)
        {
            var path = this._settings.Paths.GetRibbonLogoFilePath();
            var image = path.ReadBitmap();
            if (image == null)
            {
                image = ResourceHub.GetEmbeddedRibbonLogo();
            }
            return image;
        }

        public void LogoButton_OnClick(IRibbonControl control)
        {
            this.OnLogoButtonClick?.Invoke(this, control);
        }

        #endregion LogoButton

        #region MeetingButton

        /// <summary>
        /// Same file-then-embedded lookup as LogoButton_GetImage.
        /// </summary>
        public Bitmap MeetingButton_GetImage(IRibbonControl control)
        {
            var path = this._settings.Paths.GetRibbonLogoFilePath();
            var image = path.ReadBitmap();
            if (image == null)
            {
                image = ResourceHub.GetEmbeddedRibbonLogo();
            }
            return image;
        }

        /// <summary>
        /// A tag not listed is shown as its own label text.
        /// </summary>
        public string MeetingButton_GetLabel(IRibbonControl control)
        {
            switch (control.Tag)
            {
                case "ScheduleMeeting":
                    return this.I18nAccessor.Localizations?.ScheduleMeeting;
                case "EditMeeting":
                    return this.I18nAccessor.Localizations?.EditMeeting;
                case "RemoveMeeting":
                    return this.I18nAccessor.Localizations?.RemoveMeeting;
                default:
                    return control.Tag;
            }
        }


        public string MeetingButton_GetScreenTip(IRibbonControl control)
        {
            switch (control.Tag)
            {
                case "ScheduleMeeting":
                    return this.I18nAccessor.Localizations?.ScheduleMeetingScreenTip;
                case "EditMeeting":
                    return this.I18nAccessor.Localizations?.EditMeetingScreenTip;
                case "RemoveMeeting":
                    return this.I18nAccessor.Localizations?.RemoveMeetingScreenTip;
                default:
                    return "";
            }
        }

        public string MeetingButton_GetSuperTip(IRibbonControl control)
        {
            switch (control.Tag)
            {
                case "ScheduleMeeting":
                    return this.I18nAccessor.Localizations?.ScheduleMeetingSuperTip;
                case "EditMeeting":
                    return this.I18nAccessor.Localizations?.EditMeetingSuperTip;
                case "RemoveMeeting":
                    return this.I18nAccessor.Localizations?.RemoveMeetingSuperTip;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Subscribers set IsVisible on the args. If there is no subscriber, or none sets it,
        /// GetValueOrDefault yields false and the button is hidden.
        /// </summary>
        public bool MeetingButton_GetVisible(IRibbonControl control)
        {
            var args = new RibbonControlEventArgs(control);
            this.OnMeetingButtonGetVisible?.Invoke(this, args);
            return args.IsVisible.GetValueOrDefault();
        }

        /// <summary>
        /// Same pattern as visibility: an IsEnabled left unset means disabled.
        /// </summary>
        public bool MeetingButton_GetEnabled(IRibbonControl control)
        {
            var args = new RibbonControlEventArgs(control);
            this.OnMeetingButtonGetEnabled?.Invoke(this, args);
            return args.IsEnabled.GetValueOrDefault();
        }

        public void MeetingButton_OnClick(IRibbonControl control)
        {
            var args = new RibbonControlEventArgs(control);
            this.OnMeetingButtonClick?.Invoke(this, args);
        }

        #endregion MeetingButton

        #region Click2Dial

        #region menu items

        /// <summary>
        /// Tells apart the two template items from AllContextMenus by tag; any other tag is shown
        /// as-is.
        /// </summary>
        public string C2DMenu_GetLabel(IRibbonControl control)
        {
            switch (control.Tag)
            {
                case "ClickToDial":
                    {
                        return this.I18nAccessor.Localizations?.CallMenu;
                    }
                case "ClickToSMS":
                    {
                        return this.I18nAccessor.Localizations?.SmsMenu;
                    }
                default:
                    return control.Tag;
            }
        }

        /// <summary>
        /// A menu item is enabled only if an OnC2DMenuGetEnable subscriber sets IsEnabled to true.
        /// </summary>
        public bool C2DMenu_GetEnabled(IRibbonControl control)
        {
            var args = new RibbonControlEventArgs(control);
            this.OnC2DMenuGetEnable?.Invoke(this, args);
            return args.IsEnabled.GetValueOrDefault();
        }

        public void C2DMenu_OnClick(IRibbonControl control)
        {
            var args = new RibbonControlEventArgs(control);
            this.OnC2DMenuClick?.Invoke(this, args);
        }
        #endregion menu items

        #endregion Click2Dial

        #region Ribbon
        /// <summary>
        /// Stores the ribbon before raising OnRibbonLoad, so subscribers can already call Refresh.
        /// </summary>
        public void Ribbon_Load(IRibbonUI ribbonUI)
        {
            this._ribbon = ribbonUI;
            Logger.Instance.Info("ribbon load");
            this.OnRibbonLoad?.Invoke(this, ribbonUI);
        }
        #endregion

        #region XMLString

        private CustomUIXMLBuilder GetRibbonBuilder()
        {
            // The builder receives the name of the Ribbon_Load callback, which is how the host
            // hands over the IRibbonUI.
            return new CustomUIXMLBuilder("Ribbon_Load");
        }

        /// <summary>
        /// Maps the host's ribbon ID to the matching Append extension and serialises a new builder
        /// each call. An ID not listed, or any exception while building, ends in null; the
        /// exception is logged.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
            try
            {
                switch (ribbonID)
                {
                    case "Microsoft.Outlook.Mail.Compose":
                        {
                            return this.GetRibbonBuilder().AppendForMailComposingExplorer(this._settings).ToXml();
                        }
                    case "Microsoft.Outlook.Explorer":
                        {
                            return this.GetRibbonBuilder().AppendForExplorers(this._settings).ToXml();
                        }
                    case "Microsoft.Outlook.Mail.Read":
                        {
                            return this.GetRibbonBuilder().AppendForReadEmailExplorer(this._settings).ToXml();
                        }
                    case "Microsoft.Outlook.Appointment":
                        {
                            return this.GetRibbonBuilder().AppendForAppointmentExplorer(this._settings).ToXml();
                        }
                    case "Microsoft.Outlook.Task":
                        {
                            return this.GetRibbonBuilder().AppendForTaskExplorer().ToXml();
                        }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error("GetCustomUI", ex);
            }
            return null;
        }
        #endregion
    }
}
