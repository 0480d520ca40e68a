/*
 * Static access to branding: it asks BrandingLoader for build switches and branding data and, when
 * the loader returns no model, reads brand.json embedded in this assembly. Embedded files are
 * found by manifest resource name, which is the namespace path and the file name joined with dots.
 * Nothing is cached here; each call creates a new loader.
 */
using Newtonsoft.Json;
using GalsaRio.Settings.Brandings;
using GalsaRio.Settings.Models;
using System;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace GalsaRio.Settings
{
    public class ResourceHub
    {
        private static TResult GetEmbeddedResource<TResult>(string resourceNamespace, Func<Stream, TResult> convert)
        {
            using (var stream = typeof(ResourceHub).Assembly.GetManifestResourceStream(resourceNamespace)) //THIS IS IMPORTANT [PATH].[FILE]
            {
                return convert(stream);
            }
        }

        /// <summary>
        /// E.g. a branded build gives GalsaRio.Settings.Brandings.Resources, so the logo is
        /// GalsaRio.Settings.Brandings.Resources.ribbon_logo.png; unbranded builds look under
        /// Resources.default.
        /// </summary>
        private static string GetEmbeddedResourceNamespace()
        {
            var rootNameSpace = typeof(ResourceHub).Namespace;
            var buildParameter = GetBuildParameters();
            var brandPath = buildParameter.IsBranded ? "Resources" : "Resources.default";
            return $"{rootNameSpace}.Brandings.{brandPath}";
        }

        public static Bitmap GetEmbeddedRibbonLogo()
        {
            var path = $"{GetEmbeddedResourceNamespace()}.ribbon_logo.png";
            return GetEmbeddedResource(path, stream => new Bitmap(stream));
        }

        private static string GetEmbeddedBrandJson()
        {
            var path = $"{GetEmbeddedResourceNamespace()}.brand.json";
            return GetEmbeddedResource(path, stream => new StreamReader(stream).ReadToEnd());
        }

        public static BuildParameters GetBuildParameters()
        {
            var brandingLoader = new BrandingLoader();
            return brandingLoader.GetBuildParameters();
        }

        /// <summary>
        /// The JSON fallback relies on brand.json keys matching BrandingModel's property names.
        /// </summary>
        public static BrandingModel GetBranding()
        {
            var brandingLoader = new BrandingLoader();
            var branding = brandingLoader.Load();
            if (branding == null)
            {
                branding = JsonConvert.DeserializeObject<BrandingModel>(GetEmbeddedBrandJson());
            }

            return branding;
        }
    }
}
