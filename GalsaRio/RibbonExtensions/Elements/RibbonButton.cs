/*
 * Turns one ribbon button into an XML element string. Callers set the properties, usually through
 * object initializers, and then call ToXml. ToXml writes the id and passes every other property
 * through AppendAttributeIfNotNull, so each set value becomes one attribute and each null one
 * leaves only blank space. The callback properties are plain strings written into attributes such
 * as getImage and onAction.
 */
using GalsaRio.Infrastructure;

namespace GalsaRio.RibbonExtensions.Elements
{
    /// <summary>
    /// One button element. A null property leaves its attribute out, but the id is always written,
    /// even when it is null.
    /// </summary>
    public class RibbonButton
    {
        public RibbonButton(string id)
        {
            this.Id = id;
        }

        /// <summary>
        /// Chains to the id constructor with null, so Id starts null until it is set.
        /// </summary>
        public RibbonButton() : this(null)
        {
        }

        public string Id { get; set; }
        public string Tag { get; set; }
        public string GetImageFunctionName { get; set; }
        public string Label { get; set; }
        public string GetLabelFunctionName { get; set; }
        public string OnClickEventName { get; set; }
        public SizeName? Size { get; set; }
        public string GetEnabledFunctionName { get; set; }
        public string GetVisibleFunctionName { get; set; }
        public string GetScreenTipFunctionName { get; set; }
        public string GetSuperTipFunctionName { get; set; }

        public string ToXml()
        {
            // A null Id interpolates as an empty string, giving id="". Unlike the other
            // attributes, the id value does not go through LegalXmlString.
            return $@"<button
                        id=""{Id}""
                        {AppendAttributeIfNotNull("tag", Tag)}
                        {AppendAttributeIfNotNull("getImage", GetImageFunctionName)}
                        {AppendAttributeIfNotNull("label", Label)}
                        {AppendAttributeIfNotNull("getLabel", GetLabelFunctionName)}
                        {AppendAttributeIfNotNull("getEnabled", GetEnabledFunctionName)}
                        {AppendAttributeIfNotNull("getVisible", GetVisibleFunctionName)}
                        {AppendAttributeIfNotNull("onAction", OnClickEventName)}
                        {AppendAttributeIfNotNull("size", this.Size?.ToString().ToLower())}
                        {AppendAttributeIfNotNull("getScreentip", GetScreenTipFunctionName)}
                        {AppendAttributeIfNotNull("getSupertip", GetSuperTipFunctionName)}
                      />";
        }

        /// <summary>
        /// Values are passed through LegalXmlString before being quoted. An empty string still
        /// writes the attribute, with an empty value.
        /// </summary>
        private static string AppendAttributeIfNotNull(string attributeName, string attributeValue)
        {
            if (attributeValue != null)
            {
                return $"{attributeName}=\"{attributeValue.LegalXmlString(true)}\"";
            }
            return string.Empty;
        }

        /// <summary>
        /// ToXml lowercases the member name for the size attribute, so Large is written as "large".
        /// </summary>
        public enum SizeName
        {
            Normal,
            Large,
        }
    }
}
