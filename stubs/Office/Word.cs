// Stand-in for Word's interop types (Microsoft.Office.Interop.Word) that an Outlook item's editor
// is: only what OutlookDocument reads, held in memory.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Word's application object; its name is Outlook's too, as in the interop assemblies.
    /// </summary>
    public interface Application
    {
        Selection Selection { get; }
    }

    public interface Document
    {
        Application Application { get; }
    }

    public interface Selection
    {
        string Text { get; }
        bool StartIsActive { get; }
        Hyperlinks Hyperlinks { get; }
    }

    public interface Hyperlinks : IEnumerable
    {
        int Count { get; }
    }

    public interface Hyperlink
    {
        string TextToDisplay { get; }
    }

    /// <summary>
    /// A document with its selection; Word's application object is the document itself here.
    /// </summary>
    public class DocumentClass : Document, Application, Selection
    {
        public Application Application => this;

        public Selection Selection => this;

        public string Text { get; set; }

        public bool StartIsActive { get; set; }

        public HyperlinksClass HyperlinkList { get; } = new HyperlinksClass();

        public Hyperlinks Hyperlinks => HyperlinkList;
    }

    public class HyperlinksClass : List<Hyperlink>, Hyperlinks
    {
    }

    public class HyperlinkClass : Hyperlink
    {
        public string TextToDisplay { get; set; }
    }
}
