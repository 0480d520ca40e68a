/*
 * Build switches; IsBranded picks which embedded resource folder ResourceHub reads.
 */
namespace GalsaRio.Settings.Models
{
    public class BuildParameters
    {
        public string ConfigurationName { get; set; }
        public string PriorAssemblyName { get; set; }
        public bool IsBranded { get; set; }
    }
}
