/*
 * Builds the folder and file locations the ChromiumFx host uses from two root paths. CEF binaries,
 * resources and locales sit under the app root, in a folder chosen by process bitness. The browser
 * cache and the logs sit under the app-data root.
 */
using System.IO;

namespace GalsaRio.BrowserHost.ChromiumFx
{
    public class ChromiumFxPaths
    {
        private readonly string _appRootPath;
        private readonly string _appDataRootPath;
        private readonly bool _is64bitProcess;

        public ChromiumFxPaths(string appRootPath, string appDataRootPath, bool is64bitProcess)
        {
            _appRootPath = appRootPath;
            _appDataRootPath = appDataRootPath;
            _is64bitProcess = is64bitProcess;
        }

        public string CefRoot()
        {
            // A 64-bit process gets "cef64" and any other gets "cef", so an app root of C:\App
            // gives C:\App\cef64.
            string dirName = _is64bitProcess ? "cef64" : "cef";
            return Path.Combine(_appRootPath, dirName);
        }

        public string CefLibPath()
        {
            return Path.Combine(CefRoot(), "Release");
        }

        public string CefResourcesPath()
        {
            return Path.Combine(CefRoot(), "Resources");
        }

        public string CefLocalesPath()
        {
            return Path.Combine(CefResourcesPath(), "locales");
        }
        public string BrowserCachePath()
        {
            return Path.Combine(_appDataRootPath, "browsercache");
        }

        public string LogFile()
        {
            // The name uses the local date, so calls made on different days return different log
            // files.
            var today = System.DateTime.Now.ToString("yyyyMMdd");
            return Path.Combine(_appDataRootPath, "logs", $"chromiumfx-{today}.log");
        }

    }
}
