/*
 * Lists context menus by their idMso names. If the names are turned into text, spelling and case
 * must stay exact. Members take implicit values from zero in declaration order, so inserting or
 * reordering one renumbers the members after it.
 */
namespace GalsaRio.RibbonExtensions.Elements
{
    public enum ContextMenuIdMso
    {
        /// <summary>
        /// With no explicit values, ContextMenuEndnote is 0 and ContextMenuPageNumberingOptions,
        /// the forty-sixth member, is 45.
        /// </summary>
        ContextMenuEndnote,

        ContextMenuFieldDisplay,

        ContextMenuFieldForm,

        ContextMenuFootnote,

        ContextMenuFrame,

        ContextMenuHeading,

        ContextMenuHeadingLinked,

        ContextMenuList,

        ContextMenuTable,

        ContextMenuTableCell,

        ContextMenuHeadingTable,

        ContextMenuListTable,

        ContextMenuPictureTable,

        ContextMenuTextTable,

        ContextMenuTableWhole,

        ContextMenuTableWholeLinked,

        ContextMenuText,

        ContextMenuOfficePreviewHandlerWord,

        ContextMenuTextLinked,

        ContextMenuRichTextFont,

        ContextMenuRichTextFontParagraph,

        ContextMenuRevision,

        ContextMenuFramesetBorder,

        ContextMenuHyperlink,

        ContextMenuFieldAutoSignatureList,

        ContextMenuFieldAutoTextList,

        ContextMenuComment,

        ContextMenuAddressBlock,

        ContextMenuGreetingLine,

        ContextMenuDocumentStructureNode,

        ContextMenuXmlError,

        ContextMenuInkComment,

        ContextMenuInlineBusinessCard,

        ContextMenuHeaderArea,

        ContextMenuFooterArea,

        /// <summary>
        /// From here, most members are read-only mail variants of the text, table, list and
        /// hyperlink menus above.
        /// </summary>
        ContextMenuReadOnlyMailText,

        ContextMenuReadOnlyMailTable,

        ContextMenuReadOnlyMailTableCell,

        ContextMenuReadOnlyMailListTable,

        ContextMenuReadOnlyMailPictureTable,

        ContextMenuReadOnlyMailTextTable,

        ContextMenuReadOnlyMailTableWhole,

        ContextMenuReadOnlyMailList,

        ContextMenuReadOnlyMailHyperlink,

        ContextMenuLockedReadingMode,

        ContextMenuPageNumberingOptions
    }
}
