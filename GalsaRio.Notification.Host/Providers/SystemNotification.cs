/*
 * Shows toast notifications through a version-specific representer: the constructor reads the
 * Windows product name from the registry and picks the Win7 representer for Windows 7 or
 * unrecognised systems and the Win8 one otherwise. Notify turns a NotificationPayload into a
 * two-line or incoming-call toast, first caching a data-URL avatar to disk, and sends each show
 * and dismiss call through the invoker set by SetInvoker so the host can marshal it to a UI
 * thread. Toast activation, dismissal and failure callbacks become NotificationEventArgs raised on
 * NotificationEvents with the original payload.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using GalsaRio.Infrastructure;
using GalsaRio.Notification.Models;
using ToastNotifications.Share;
using ToastNotifications.Share.ActionButtons;
using ToastNotifications.Win7;
using ToastNotifications.Win8;
using System.Threading;
using System.Threading.Tasks;

namespace GalsaRio.Notification.Host.Providers
{
    public class SystemNotification : INotification
    {
        /// <summary>
        /// Settings read by the constructor and Notify: BaseDirectory replaces the %AddInExePath%
        /// token in button icon paths, AvatarsCacheFolder receives decoded avatars, and BrandAppId
        /// with ProductName label the toasts.
        /// </summary>
        public class Options
        {
            /// <summary>
            /// for icon
            /// </summary>
            public string BaseDirectory { get; set; }
            /// <summary>
            /// icon
            /// </summary>
            public string DefaultIconFilePath { get; set; }

            /// <summary>
            /// avatars
            /// </summary>
            public string AvatarsCacheFolder { get; set; }

            public string BrandAppId { get; set; }
            public string ProductName { get; set; }
        }

        /// <summary>
        /// Values equal the Windows major version so Notify can compare them with &lt;= and &gt;=;
        /// Unknown is 0 and so lands on the Windows 7 side in both the constructor and Notify.
        /// </summary>
        public enum WinVersion
        {
            Unknown = 0,
            Win7 = 7,
            Win8 = 8,
            Win10 = 10

        }

        private readonly Options _options;
        private readonly WinVersion _winVersion;
        private readonly IToastNotificationRepresenter _toastNotificationRepresenter;
        /// <summary>
        /// Never null after construction, because SetInvoker replaces null with direct invocation
        /// on the calling thread.
        /// </summary>
        private Action<Action> _invoker;

        public SystemNotification(Options options)
        {
            SetInvoker(null);
            _winVersion = GetWinVersion();
            _options = options;

            switch (_winVersion)
            {
                case WinVersion.Unknown:
                case WinVersion.Win7:
                    _toastNotificationRepresenter =
                        new ToastNotifications.Win7.ToastNotificationRepresenter(_options.ProductName);
                    break;
                case WinVersion.Win8:
                case WinVersion.Win10:
                default:
                    _toastNotificationRepresenter = new ToastNotifications.Win8.ToastNotificationRepresenter(
                        _options.BrandAppId,
                        _options.ProductName,
                        _options.DefaultIconFilePath);
                    break;
            }
        }

        public void SetInvoker(Action<Action> invoker)
        {
            if (invoker == null)
                invoker = action => action.Invoke();
            _invoker = invoker;
        }

        public WinVersion DetectedVersion => _winVersion;

        public event NotificationEvents NotificationEvents;

        public void Notify(NotificationPayload payload)
        {
            // Swaps a data-URL avatar for a cached file path before either layout reads it; other
            // URLs pass through and blank ones become null.
            payload.AvatarUrl = ProcessAvatarImage(payload.ContactId, payload.AvatarUrl, _options.AvatarsCacheFolder);
            var iconPath = _options.DefaultIconFilePath;
            // Unknown and Win7 get a two-line toast with only the body as text; the timeout is
            // handed to the representer rather than enforced here.
            if (_winVersion <= WinVersion.Win7)
            {
                //for short notification
                _invoker(() =>
                {
                    _toastNotificationRepresenter.ShowTwoLines(new TwoLinesToastNotificationInfo
                    {
                        BackgroundColor = payload.BackgroundColor ?? "#464646",
                        Tag = payload.Tag,
                        FirstLineText = payload.Body,
                        SecondLineText = string.Empty,
                        AppId = _options.BrandAppId,
                        AppName = _options.ProductName,
                        DefaultAction = payload.DefaultActionArguments,
                        IconImagePath = iconPath,
                        Timeout = payload.Timeout,
                        Activated = (o, e) => OnNotificationActivated(payload, e),
                        Dismissed = (o, e) => OnNotificationDismissed(payload, e),
                        Failed = (o, e) => OnNotificationFailed(payload, e)
                    });
                });
            }
            else if (_winVersion >= WinVersion.Win8)
            {
                // Built outside the invoker; stays null when the payload has no extra buttons.
                var buttons = payload.ExtraButtons?.Select(it => new ActionButton
                {
                    Content = it.Text,
                    IconUrl = GetActualIconUrl(it.Icon, _options.BaseDirectory),
                    Arguments = it.Arguments
                }).ToArray();
                _invoker(() =>
                {
                    // Win8 shows the body over the product name, Win10 the title over the body.
                    var info = new IncomingCallNotificationInfo
                    {
                        ActionButtons = buttons,
                        AppId = _options.BrandAppId,
                        AppName = _options.ProductName,
                        IconImagePath = iconPath,
                        DefaultAction = payload.DefaultActionArguments,
                        Tag = payload.Tag,
                        ShowLeftSideImage = false,
                        AvatarUrl = payload.AvatarUrl,
                        FirstLineText = _winVersion == WinVersion.Win8 ? payload.Body : payload.Title,
                        SecondLineText = _winVersion == WinVersion.Win8 ? _options.ProductName : payload.Body,
                        Activated = (o, e) => OnNotificationActivated(payload, e),
                        Dismissed = (o, e) => OnNotificationDismissed(payload, e),
                        Failed = (o, e) => OnNotificationFailed(payload, e)
                    };

                    // Win8 uses the two-line layout with this info, Win10 the incoming-call
                    // layout.
                    if (_winVersion <= WinVersion.Win8)
                        _toastNotificationRepresenter.ShowTwoLines(info);
                    else
                        _toastNotificationRepresenter.ShowIncomingCallNotification(info);

                    // On these versions the timeout is enforced here: after Timeout milliseconds
                    // on a pool thread, the dismissal is sent back through the invoker and targets
                    // the toast by its Tag.
                    if (payload.Timeout != null && payload.Timeout.Value > 0)
                        Task.Run(async delegate
                        {
                            await Task.Delay(payload.Timeout.Value);
                            _invoker(() =>
                            {
                                _toastNotificationRepresenter.Dismiss(payload.Tag);
                            });
                        });
                });
            }
        }

        /// <summary>
        /// Both dismiss methods go through the invoker like Notify, so they reach the representer
        /// on whatever thread the invoker targets.
        /// </summary>
        public void Dismiss(string tag)
        {
            _invoker(() => _toastNotificationRepresenter?.Dismiss(tag));
        }

        public void DismissAll()
        {
            _invoker(() => _toastNotificationRepresenter?.DismissAll());
        }

        /// <summary>
        /// Each callback wraps the payload that produced the toast with a response type and extra
        /// values in Additionals; this one stores the error's message under ErrorCode, or null when
        /// there is none.
        /// </summary>
        private void OnNotificationFailed(NotificationPayload payload, ToastFailedEventArgs e)
        {
            var args = new NotificationEventArgs
            {
                Payload = payload,
                ResponseType = NotificationResponseType.Failed
            };
            args.Additionals.Add("ErrorCode", e.ErrorCode?.Message);
            NotificationEvents?.Invoke(args);
        }

        private void OnNotificationDismissed(NotificationPayload payload, ToastDismissedEventArgs e)
        {
            var args = new NotificationEventArgs
            {
                Payload = payload,
                ResponseType = NotificationResponseType.Dismissed,
            };
            args.Additionals.Add("DismissalReason", e.Reason.ToString());
            NotificationEvents?.Invoke(args);
        }

        private void OnNotificationActivated(NotificationPayload payload, ToastActivatedEventArgs e)
        {
            var args = new NotificationEventArgs
            {
                Payload = payload,
                ResponseType = NotificationResponseType.Activated
            };
            args.Additionals.Add("Arguments", e.Arguments);
            args.Additionals.Add("Group", e.Group);
            args.Additionals.Add("Tag", e.Tag);
            NotificationEvents?.Invoke(args);
        }

        /// <summary>
        /// Matches substrings of the registry ProductName value, so "Windows 8.1" counts as Win8,
        /// and a missing value, read as an empty string, gives Unknown.
        /// </summary>
        public static WinVersion GetWinVersion()
        {
            const string regPath = @"Software\Microsoft\Windows NT\CurrentVersion";
            string currentVersion = RegistryExtensions.HKLM_GetValue(regPath, "ProductName", string.Empty).ToString();
            
            // "Windows 10", "Windows 8", "Windows 7"
            if (currentVersion.Contains("Windows 10"))
                return WinVersion.Win10;
            if (currentVersion.Contains("Windows 8"))
                return WinVersion.Win8;
            if (currentVersion.Contains("Windows 7"))
                return WinVersion.Win7;

            return WinVersion.Unknown;
        }

        private static string GetActualIconUrl(string icon, string baseUrl)
        {
            if (string.IsNullOrWhiteSpace(icon))
                return string.Empty;
            return "file:///" + icon.Replace("%AddInExePath%", baseUrl.TrimEnd('\\'));
        }

        /// <summary>
        /// Returns null for blank input, the input itself for anything not starting with
        /// data:image, and otherwise a path in the cache folder named contactId plus "_avatar" plus
        /// the extension; an existing file there is reused without decoding again.
        /// </summary>
        private static string ProcessAvatarImage(string contactId, string base64DataUrl, string avatarsCacheFolder)
        {
            if (string.IsNullOrWhiteSpace(base64DataUrl)) return null;

            if (!base64DataUrl.StartsWith("data:image")) return base64DataUrl;

            var imageInfo = ExtractImageInfoFromBase64(base64DataUrl);
            var filePath = Path.Combine(avatarsCacheFolder, contactId + "_avatar" + imageInfo.Item1);
            // Refuses names that resolve outside the cache, e.g. a contactId of "..\x" would give
            // a path above the folder.
            if (!IsWithinFolder(filePath, avatarsCacheFolder)) return null;
            if (File.Exists(filePath)) return filePath;

            SaveAvatarImageToCacheFolder(filePath, imageInfo.Item2);
            return filePath;
        }

        private static bool IsWithinFolder(string filePath, string folder)
        {
            try
            {
                // Appending a separator keeps a sibling such as C:\cache2 from matching root
                // C:\cache\; an empty folder means the current directory, and path errors count as
                // outside.
                var root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                return Path.GetFullPath(filePath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        private static Tuple<string, string> ExtractImageInfoFromBase64(string avatarUrl)
        {
            // Example: "data:image/png;base64,XYZ" splits into "data:image/png" and "base64,XYZ",
            // giving (".png", "XYZ"); any type other than gif or png maps to .jpg.
            var parts = avatarUrl.Split(';');
            var type = parts[0].Split(':')[1];
            var data = parts[1].Replace("base64,", string.Empty);
            switch (type)
            {
                case "image/gif":
                    type = ".gif";
                    break;
                case "image/png":
                    type = ".png";
                    break;
                case "image/jpeg":
                default:
                    type = ".jpg";
                    break;
            }

            return new Tuple<string, string>(type, data);
        }

        private static void SaveAvatarImageToCacheFolder(string pathToSave, string base64DataUrl)
        {
            try
            {
                // Decoding and write errors are swallowed so Notify still goes on to show the
                // toast.
                File.WriteAllBytes(pathToSave, Convert.FromBase64String(base64DataUrl));
            }
            catch
            {
                // ignore convert error
            }
        }
    }
}
