/*
 * Base methods return null; a null Load result makes ResourceHub fall back to embedded brand.json.
 */
using GalsaRio.Settings.Models;

namespace GalsaRio.Settings.Brandings
{
    public abstract class IBrandingLoader
    {
        public virtual BuildParameters GetBuildParameters()
        {
            return default;
        }
        public virtual BrandingModel Load()
        {
            return default;
        }
    }
}
