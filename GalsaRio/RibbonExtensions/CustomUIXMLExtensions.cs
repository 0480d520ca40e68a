/*
 * Builds the ribbon and context-menu definitions for each mail client surface by chaining onto a
 * CustomUIXMLBuilder. Each public Append method picks a LogoLocationEnum value and adds RibbonTab
 * entries to the builder, in most cases one group holding a large logo button from
 * GetMainTabGroup. It then adds the context menus that AllContextMenus produces for that location.
 * AllContextMenus copies two button templates, dial and SMS, into every selected menu, and gives
 * each copy an Id built from the location, the template tag and the menu. The string names set on
 * groups and buttons match public callback methods of OutlookRibbonExtensibilityObject, so
 * renaming either side breaks the link.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaRio.RibbonExtensions.Elements;
using GalsaRio.Settings;

namespace GalsaRio.RibbonExtensions
{
    public static class CustomUIXMLExtensions
    {
        /// <summary>
        /// Adds the new-message tab with the logo group, plus every context menu in the master
        /// list, because no filter is passed to AllContextMenus.
        /// </summary>
        public static CustomUIXMLBuilder AppendForMailComposingExplorer(this CustomUIXMLBuilder builder, SettingHub settings)
        {
            // The location value feeds both the logo button tag and the context-menu button Ids,
            // so each surface's controls get distinct names.
            const LogoLocationEnum location = LogoLocationEnum.MailComposingExplorer;
            return builder
                   .AddRibbons(new RibbonTab
                   {
                       IdMso = TabIdMso.TabNewMailMessage,
                       Groups = GetMainTabGroup(settings, location),
                   })
                   .AddContextMenus(AllContextMenus(location)
                                   .ToArray());
        }

        /// <summary>
        /// Adds the same logo group to four built-in tabs, plus the unfiltered context menus.
        /// GetMainTabGroup is called once per tab, so no two tabs share a group or button object.
        /// </summary>
        public static CustomUIXMLBuilder AppendForExplorers(this CustomUIXMLBuilder builder, SettingHub settings)
        {
            const LogoLocationEnum location = LogoLocationEnum.Explorers;
            var tabIdMsos = new[] {

                              TabIdMso.TabCalendar,
                              TabIdMso.TabContacts,
                              TabIdMso.TabMail,
                              TabIdMso.TabTasks,
                          };
            builder.AddRibbons(tabIdMsos.Select(it => new RibbonTab
                   {
                       IdMso = it,
                       Groups = GetMainTabGroup(settings, location),
                   })
                   .ToArray())
                   .AddContextMenus(AllContextMenus(location).ToArray());
            return builder;
        }

        /// <summary>
        /// The read-message surface is the only one that passes a filter, so only the read-only
        /// mail menus get the dial and SMS buttons. They come out in master-list order, not in the
        /// order written here.
        /// </summary>
        public static CustomUIXMLBuilder AppendForReadEmailExplorer(this CustomUIXMLBuilder builder, SettingHub settings)
        {
            const LogoLocationEnum location = LogoLocationEnum.ReadEmailExplorer;
            return builder
                   .AddRibbons(new RibbonTab
                   {
                       IdMso = TabIdMso.TabReadMessage,
                       Groups = GetMainTabGroup(settings, location),
                   })
                   .AddContextMenus(AllContextMenus(
                                        location,
                                        ContextMenuIdMso.ContextMenuReadOnlyMailHyperlink,
                                        ContextMenuIdMso.ContextMenuReadOnlyMailList,
                                        ContextMenuIdMso.ContextMenuReadOnlyMailListTable,
                                        ContextMenuIdMso.ContextMenuReadOnlyMailPictureTable,
                                        ContextMenuIdMso.ContextMenuReadOnlyMailTable,
                                        ContextMenuIdMso.ContextMenuReadOnlyMailTableCell,
                                        ContextMenuIdMso.ContextMenuReadOnlyMailTableWhole,
                                        ContextMenuIdMso.ContextMenuReadOnlyMailText,
                                        ContextMenuIdMso.ContextMenuReadOnlyMailTextTable)
                                    .ToArray());
        }

        /// <summary>
        /// The appointment tab gets no logo group. Instead it gets one group with a single meeting
        /// button whose label, image, visibility, enabled state, tips and click are all resolved at
        /// run time through the MeetingButton_ callbacks.
        /// </summary>
        public static CustomUIXMLBuilder AppendForAppointmentExplorer(this CustomUIXMLBuilder builder, SettingHub settings)
        {
            var tabGroups = new List<RibbonTabGroup>
                         {
                             new RibbonTabGroup
                             {
                                 GetLabelFunctionName = "AppointmentTabGroup_GetLabel",
                                 Buttons = new List<RibbonButton>()
                                           {
                                               new RibbonButton
                                               {
                                                   // MeetingButton_GetLabel, _GetScreenTip and
                                                   // _GetSuperTip switch on this tag. Any other tag
                                                   // falls to their default branches, which give the
                                                   // tag itself as the label and an empty tip.
                                                   Tag = "ScheduleMeeting",
                                                   Size = RibbonButton.SizeName.Large,
                                                   GetLabelFunctionName = "MeetingButton_GetLabel",
                                                   GetImageFunctionName = "MeetingButton_GetImage",
                                                   GetVisibleFunctionName = "MeetingButton_GetVisible",
                                                   GetEnabledFunctionName = "MeetingButton_GetEnabled",
                                                   GetScreenTipFunctionName = "MeetingButton_GetScreenTip",
                                                   GetSuperTipFunctionName = "MeetingButton_GetSuperTip",
                                                   OnClickEventName = "MeetingButton_OnClick",
                                               },
                                           },
                             },
                         };

            const LogoLocationEnum location = LogoLocationEnum.AppointmentExplorer;
            builder.AddRibbons(new RibbonTab
                   {
                       IdMso = TabIdMso.TabAppointment,
                       Groups = tabGroups,
                   })
                   .AddContextMenus(AllContextMenus(location).ToArray());
            return builder;
        }

        /// <summary>
        /// Task items get no ribbon tab and take no settings, only the unfiltered context menus.
        /// </summary>
        public static CustomUIXMLBuilder AppendForTaskExplorer(this CustomUIXMLBuilder builder)
        {
            const LogoLocationEnum location = LogoLocationEnum.TaskExplorer;
            return builder
                .AddContextMenus(AllContextMenus(location).ToArray());
        }

        /// <summary>
        /// Returns a fresh one-element list on each call, so callers never share a group instance
        /// between tabs. The group's Id is left unset.
        /// </summary>
        private static List<RibbonTabGroup> GetMainTabGroup(SettingHub settings, LogoLocationEnum location)
        {
            return new List<RibbonTabGroup>
                                       {
                                           new RibbonTabGroup
                                           {
                                               GetLabelFunctionName = "MainTabGroup_GetLabel",
                                               Buttons = new List<RibbonButton> { GetLogoButton(settings,location) },
                                           },
                                       };
        }

        /// <summary>
        /// The Tag carries the enum name of the location, for example "Explorers", so the control
        /// handed to LogoButton_OnClick shows which surface raised the click.
        /// </summary>
        private static RibbonButton GetLogoButton(SettingHub settings, LogoLocationEnum location)
        {
            return new RibbonButton
                   {
                       Tag = location.ToString(),
                       Size = RibbonButton.SizeName.Large,
                       GetLabelFunctionName = "LogoButton_GetLabel",
                       GetImageFunctionName = "LogoButton_GetImage",
                       OnClickEventName = "LogoButton_OnClick",
                   };
        }

        /// <summary>
        /// Yields one context menu per selected menu ID, each with its own freshly built button
        /// list. With a null or empty menuIdMsoes, every master entry is used. Otherwise only
        /// master entries that also appear in menuIdMsoes are used: IDs outside the master list are
        /// dropped, duplicates in the argument don't duplicate menus, and output order follows the
        /// master list. As an iterator it runs nothing until enumerated, which every caller here
        /// does with ToArray.
        /// </summary>
        private static IEnumerable<RibbonContextMenu> AllContextMenus(
            LogoLocationEnum location,
            params ContextMenuIdMso[] menuIdMsoes)
        {
            // Templates for the two shared menu items. Both route to the same C2DMenu_ callbacks,
            // which tell them apart only by Tag.
            var templates = new[]
                            {
                                new RibbonButton
                                {
                                    Tag = "ClickToDial",
                                    GetImageFunctionName = "LogoButton_GetImage",
                                    GetLabelFunctionName = "C2DMenu_GetLabel",
                                    OnClickEventName = "C2DMenu_OnClick",
                                    GetEnabledFunctionName = "C2DMenu_GetEnabled",
                                },
                                new RibbonButton
                                {
                                    Tag = "ClickToSMS",
                                    GetImageFunctionName = "LogoButton_GetImage",
                                    GetLabelFunctionName = "C2DMenu_GetLabel",
                                    OnClickEventName = "C2DMenu_OnClick",
                                    GetEnabledFunctionName = "C2DMenu_GetEnabled",
                                },
                            };
            // Copies each template into a new button with its own Id. For example, location
            // Explorers, tag ClickToDial and menu ContextMenuText give
            // "Explorers_ctxMenuButton_ClickToDial_ContextMenuText", so the copies of one template
            // get different Ids in each menu and each location.
            List<RibbonButton> CreateFromTemplates(ContextMenuIdMso contextMenuIdMso)
            {
                return templates
                       .Select(it => new RibbonButton
                                     {
                                         Id = $"{location}_ctxMenuButton_{it.Tag}_{contextMenuIdMso}",
                                         Tag = it.Tag,
                                         GetLabelFunctionName = it.GetLabelFunctionName,
                                         GetImageFunctionName = it.GetImageFunctionName,
                                         GetEnabledFunctionName = it.GetEnabledFunctionName,
                                         GetVisibleFunctionName = it.GetVisibleFunctionName,
                                         OnClickEventName = it.OnClickEventName,
                                         Label = it.Label,
                                         Size = it.Size,
                                     }).ToList();
            }

            // Master list of context menus that can receive the buttons. It also fixes the order
            // of the output.
            IEnumerable<ContextMenuIdMso> allMenuIdMsos = new[]
                    {
                        ContextMenuIdMso.ContextMenuReadOnlyMailText,
                        ContextMenuIdMso.ContextMenuReadOnlyMailTable,
                        ContextMenuIdMso.ContextMenuReadOnlyMailTableCell,
                        ContextMenuIdMso.ContextMenuReadOnlyMailListTable,
                        ContextMenuIdMso.ContextMenuReadOnlyMailPictureTable,
                        ContextMenuIdMso.ContextMenuReadOnlyMailTextTable,
                        ContextMenuIdMso.ContextMenuReadOnlyMailTableWhole,
                        ContextMenuIdMso.ContextMenuReadOnlyMailList,
                        ContextMenuIdMso.ContextMenuReadOnlyMailHyperlink,
                        ContextMenuIdMso.ContextMenuEndnote,
                        ContextMenuIdMso.ContextMenuFieldDisplay,
                        ContextMenuIdMso.ContextMenuFieldForm,
                        ContextMenuIdMso.ContextMenuFootnote,
                        ContextMenuIdMso.ContextMenuFrame,
                        ContextMenuIdMso.ContextMenuHeading,
                        ContextMenuIdMso.ContextMenuHeadingLinked,
                        ContextMenuIdMso.ContextMenuList,
                        ContextMenuIdMso.ContextMenuTable,
                        ContextMenuIdMso.ContextMenuTableCell,
                        ContextMenuIdMso.ContextMenuHeadingTable,
                        ContextMenuIdMso.ContextMenuListTable,
                        ContextMenuIdMso.ContextMenuPictureTable,
                        ContextMenuIdMso.ContextMenuTextTable,
                        ContextMenuIdMso.ContextMenuTableWhole,
                        ContextMenuIdMso.ContextMenuTableWholeLinked,
                        ContextMenuIdMso.ContextMenuText,
                        ContextMenuIdMso.ContextMenuOfficePreviewHandlerWord,
                        ContextMenuIdMso.ContextMenuTextLinked,
                        ContextMenuIdMso.ContextMenuRichTextFont,
                        ContextMenuIdMso.ContextMenuRichTextFontParagraph,
                        ContextMenuIdMso.ContextMenuRevision,
                        ContextMenuIdMso.ContextMenuFramesetBorder,
                        ContextMenuIdMso.ContextMenuHyperlink,
                        ContextMenuIdMso.ContextMenuFieldAutoSignatureList,
                        ContextMenuIdMso.ContextMenuFieldAutoTextList,
                        ContextMenuIdMso.ContextMenuComment,
                        ContextMenuIdMso.ContextMenuAddressBlock,
                        ContextMenuIdMso.ContextMenuGreetingLine,
                        ContextMenuIdMso.ContextMenuDocumentStructureNode,
                        ContextMenuIdMso.ContextMenuXmlError,
                        ContextMenuIdMso.ContextMenuInkComment,
                        ContextMenuIdMso.ContextMenuInlineBusinessCard,
                        ContextMenuIdMso.ContextMenuHeaderArea,
                        ContextMenuIdMso.ContextMenuFooterArea,
                    };
            if (menuIdMsoes != null && menuIdMsoes.Any())
            {
                // if parameter is not empty, use the intersection operation
                allMenuIdMsos = allMenuIdMsos.Where(it => menuIdMsoes.Contains(it));
            }
            // Each menu gets a new list from CreateFromTemplates instead of the template objects
            // themselves, because the Ids must differ per menu.
            foreach (var contextMenuIdMso in allMenuIdMsos)
            {
                yield return new RibbonContextMenu
                             {
                                 IdMso = contextMenuIdMso,
                                 Buttons = CreateFromTemplates(contextMenuIdMso),
                             };
            }
        }
    }
}
