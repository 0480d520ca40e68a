/*
 * Builds Office ribbon customUI XML as text, with a fluent API. The constructor writes the XML
 * header and opening customUI element. AddRibbons and AddContextMenus append their sections in the
 * order they are called. ToXml closes the element, returns the text and starts a fresh builder, so
 * one instance can build several documents. While writing, any button or group without an Id gets
 * a generated one, and that Id is stored back on the caller's object.
 */
namespace GalsaRio.RibbonExtensions
{
    using System.Linq;
    using System.Text;
    using Elements;

    public class CustomUIXMLBuilder
    {
        private readonly string _onLoadFunctionName;
        private StringBuilder _xmlBuilder;

        public CustomUIXMLBuilder(string onLoadFunctionName)
        {
            _onLoadFunctionName = onLoadFunctionName;

            // The onLoad name goes into the attribute exactly as given, with no escaping.
            _xmlBuilder = InitBuilder();
        }

        private StringBuilder InitBuilder()
        {
            return
                new StringBuilder(
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
                    "<customUI onLoad=\"" + _onLoadFunctionName + "\" xmlns=\"http://schemas.microsoft.com/office/2009/07/customui\">");
        }

        public string ToXml()
        {
            string currentXml = _xmlBuilder.AppendLine()
                .AppendLine("</customUI>")
                .ToString();

            // Resets the builder after the closing tag so that a later ToXml call does not repeat
            // this document.
            _xmlBuilder = InitBuilder();

            return currentXml;
        }

        public CustomUIXMLBuilder AddRibbons(params RibbonTab[] tabs)
        {
            // A null or empty tab array writes no ribbon element at all.
            if (tabs != null && tabs.Any())
            {
                _xmlBuilder.AppendLine("<ribbon>");
                _xmlBuilder.AppendLine("<tabs>");

                foreach (var tab in tabs)
                {
                    AppendTab(tab);
                }

                _xmlBuilder.AppendLine("</tabs>");
                _xmlBuilder.AppendLine("</ribbon>");
            }

            return this;
        }

        public CustomUIXMLBuilder AddContextMenus(params RibbonContextMenu[] contextMenus)
        {
            if (contextMenus != null && contextMenus.Any())
            {
                _xmlBuilder.AppendLine("<contextMenus>");

                for (int i = 0; i < contextMenus.Length; i++)
                {
                    AppendContextMenu(i, contextMenus[i]);
                }

                _xmlBuilder.AppendLine("</contextMenus>");
            }

            return this;
        }

        /// <summary>
        /// The index is the menu's position in the AddContextMenus array, so generated ids differ
        /// between menus.
        /// </summary>
        private void AppendContextMenu(int contextMenuIndex, RibbonContextMenu contextMenu)
        {
            _xmlBuilder.AppendLine($"<contextMenu idMso=\"{contextMenu.IdMso}\">");

            for (int i = 0; i < contextMenu.Buttons.Count; i++)
            {
                var button = contextMenu.Buttons[i];

                var buttonId = $"ctxMenu_{contextMenuIndex}_button_{i}";
                // Keeps an Id already set; otherwise the second button of the first menu becomes
                // "ctxMenu_0_button_1".
                button.Id = button.Id ?? buttonId;
                _xmlBuilder.AppendLine()
                    .AppendLine(button.ToXml())
                    .AppendLine();
            }

            _xmlBuilder.AppendLine("</contextMenu>");
        }

        private void AppendTab(RibbonTab tab)
        {
            // A null tab or a tab with no groups writes nothing, not even an empty tab element.
            if (tab != null && tab.Groups.Any())
            {
                _xmlBuilder.AppendLine($"<tab idMso=\"{tab.IdMso}\">");

                for (int i = 0; i < tab.Groups.Count; i++)
                {
                    var group = tab.Groups[i];
                    // For example, the second group of tab idMso "TabMail" with no Id gets
                    // "tab_group_1_for_TabMail_". It is stored on the group so AppendButtons can
                    // build button ids from it.
                    var groupId = group.Id ?? $"tab_group_{i}_for_{tab.IdMso}_";
                    group.Id = groupId;
                    _xmlBuilder.AppendLine("<group id=\"" + groupId + "\" getLabel=\"" + group.GetLabelFunctionName + "\">");

                    if (group.Buttons != null)
                    {
                        AppendButtons(group);
                    }

                    _xmlBuilder.AppendLine("</group>");
                }

                _xmlBuilder.AppendLine("</tab>");
            }
        }

        private void AppendButtons(RibbonTabGroup group)
        {
            if (group != null && group.Buttons != null)
            {
                for (int i = 0; i < group.Buttons.Count; i++)
                {
                    var button = group.Buttons[i];
                    // Derives the id from the group id set above, for example
                    // "tab_group_1_for_TabMail__button0".
                    button.Id = button.Id ?? $"{group.Id}_button{i}";
                    _xmlBuilder.AppendLine(button.ToXml());
                }
            }
        }
    }
}
