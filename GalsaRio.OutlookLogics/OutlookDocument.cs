/*
 * Reads the text selected in an Outlook item's Word-based editor and returns it cleaned up, or
 * null when there is no editor, document or selection. GetSelectionText gets the editor from
 * GetEditorOfCurrentInspector, reads the Word selection, may swap in a hyperlink's display text,
 * then runs CleanUpSelectedText and trims the result.
 */
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace GalsaRio.OutlookLogics
{
    public class OutlookDocument
    {
        public static string GetSelectionText(Application outlookApp)
        {
            dynamic wordEditor = GetEditorOfCurrentInspector(outlookApp);
            if (wordEditor == null)
            {
                return null;
            }
            
            Document document = wordEditor as Document;

            if (document == null || document.Application.Selection == null)
            {
                return null;
            }

            var documentSelection = document.Application.Selection;
            var selection = documentSelection.Text;
            // StartIsActive is true when the selection was extended backward.
            if (documentSelection.StartIsActive && documentSelection.Hyperlinks != null && documentSelection.Hyperlinks.Count > 0)
            {
                // Only the first hyperlink is used; if the collection yields no Hyperlink,
                // selection becomes null and the method returns null.
                var first = documentSelection.Hyperlinks.OfType<Hyperlink>().FirstOrDefault();
                selection = first?.TextToDisplay;
            }

            selection = CleanUpSelectedText(selection)?.Trim();

            return selection;
        }

        private static dynamic GetEditorOfCurrentInspector(Application outlookApp)
        {
            dynamic editor = null;

            var selection = outlookApp.ActiveExplorer()?.Selection;
            if (selection != null && selection.Count > 0)
            {
                // Explorer selections are 1-based COM collections, so index 1 is the first
                // selected item; dynamic lets any item type that exposes GetInspector supply its
                // WordEditor.
                editor = ((dynamic)selection[1]).GetInspector?.WordEditor;
            }

            if (editor == null)
            {
                var inspector = outlookApp.ActiveInspector();
                editor = inspector != null ? inspector.WordEditor : null;
            }

            return editor;
        }

        private static string CleanUpSelectedText(string selectedText)
        {
            if (selectedText == null)
            {
                return null;
            }

            if (selectedText.IndexOf('@') == 0)
            {
                // TrimStart removes every leading '@', so "@@ann" becomes "ann"; an '@' later in
                // the text is kept.
                selectedText = selectedText.TrimStart('@');
            }

            // Word ends each table cell with "\r\a", which is stripped here before the caller
            // trims.
            return selectedText.Replace("\r\a", string.Empty);
        }
    }
}
