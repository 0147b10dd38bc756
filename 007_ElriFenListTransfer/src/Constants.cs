/*
 * Holds the ribbon XML and ids that put the list transfer actions into SharePoint list and library
 * ribbons. Two raw group templates carry $Resources tokens. The DocumentsGroupDefinition and
 * ListGroupDefinition getters swap those tokens for ElriFenListTransferRes strings on every read
 * and return finished Group XML. The scaling entries, command ids and location strings are plain
 * constants that must agree with the ids inside the templates: the group Id with the scaling
 * GroupId, and each button Command with a command id. The image URLs are built from
 * ProjectGlobal.ProjectName when the type's static fields are first initialized.
 */
using ElriFen.Core;
using ElriFen.ListTransfer.Resource;

namespace ElriFen.ListTransfer
{
    /// <summary>
    /// Every member shown is static, so the class is used without an instance. Ribbon nests the
    /// ribbon markup and ids; the outer fields hold action item ids and image paths.
    /// </summary>
    internal class Constants
    {

        /// <summary>
        /// Items* and List* members target the list item ribbon, and Documents* or Document*
        /// members target the library ribbon. The two sets differ in their id prefix (Ribbon.Items
        /// or Ribbon.Documents) and in which buttons their groups contain.
        /// </summary>
        public static class Ribbon
        {
            /// <summary>
            /// Template for the list (Items) ribbon group. Each
            /// "$Resources:ElriFenListTransferRes,Key;" token stays literal until
            /// ListGroupDefinition replaces it, so a token added here needs a matching Replace
            /// there. The Command values must equal the Items*ButtonCommand ids below, and the
            /// group Id must equal the GroupId in the Items scaling entries.
            /// </summary>
            private static readonly string ListGroupDefinitionFormat =
                   "<Group Id=\"Ribbon.Items.SPBListTransfer\"\r\n" +
                   "       Sequence=\"36\"\r\n" +
                   "       Title=\"$Resources:ElriFenListTransferRes,RibbonGroupTitle;\"\r\n" +
                   "       Description=\"$Resources:ElriFenListTransferRes,RibbonGroupDescription;\"\r\n" +
                   "       Image32by32Popup=\"/_layouts/15/images/ElriFen.ListTransfer/listtransfer.png\"\r\n" +
                   "       Template=\"Ribbon.Templates.Flexible2\">\r\n" +
                   "            <Controls Id=\"Ribbon.Items.SPBListTransfer.Controls\">\r\n" +
                   "              <SplitButton\r\n" +
                   "                Id=\"Ribbon.Items.SPBListTransfer.SplitButton\"\r\n" +
                   "                Sequence=\"1\"\r\n" +
                   "                LabelText=\"$Resources:ElriFenListTransferRes,ItemsRibbonCopyButton_Label;\"\r\n" +
                   "                PopulateDynamically=\"false\"\r\n" +
                   "                PopulateOnlyOnce=\"true\"\r\n" +
                   "                TemplateAlias=\"o1\"\r\n" +
                   "                Image32by32=\"/_layouts/15/images/ElriFen.ListTransfer/copy32.png\"\r\n" +
                   "                Image16by16=\"/_layouts/15/images/copy16.gif\"\r\n" +
                   "                ToolTipTitle=\"$Resources:ElriFenListTransferRes,ItemsRibbonCopyButton_Label;\"\r\n" +
                   "                ToolTipDescription=\"$Resources:ElriFenListTransferRes,ItemsRibbonCopyButton_Description;\"\r\n" +
                   "                Command=\"Ribbon.Items.SPBListTransfer.CopyCommand\">\r\n" +
                   "                <Menu Id=\"Ribbon.Items.SPBListTransfer.SplitButton.Menu\">\r\n" +
                   "                  <MenuSection Id=\"Ribbon.Items.SPBListTransfer.SplitButton.Menu.MenuSection\" DisplayMode=\"Menu32\">\r\n" +
                   "                    <Controls Id=\"Ribbon.Items.SPBListTransfer.SplitButton.Menu.MenuSection.Controls\">\r\n" +
                   "                      <Button\r\n" +
                   "                         Id=\"Ribbon.Items.SPBListTransfer.SplitButton.Menu.MenuSection.Controls.Copy\"\r\n" +
                   "                         Alt=\"$Resources:ElriFenListTransferRes,ActionCopy;\"\r\n" +
                   "                         Sequence=\"2\"\r\n" +
                   "                         Command=\"Ribbon.Items.SPBListTransfer.CopyCommand\"\r\n" +
                   "                         Image32by32=\"/_layouts/15/images/ElriFen.ListTransfer/copy32.png\"\r\n" +
                   "                         Image16by16=\"/_layouts/15/images/ElriFen.ListTransfer/copy16.png\"\r\n" +
                   "                         Description=\"$Resources:ElriFenListTransferRes,ItemsRibbonCopyButton_Description;\"\r\n" +
                   "                         LabelText=\"$Resources:ElriFenListTransferRes,ItemsRibbonCopyButton_Label;\"\r\n" +
                   "                         ToolTipTitle=\"$Resources:ElriFenListTransferRes,ItemsRibbonCopyButton_Label;\"\r\n" +
                   "                         ToolTipDescription=\"$Resources:ElriFenListTransferRes,ItemsRibbonCopyButton_Description;\"\r\n" +
                   "                         TemplateAlias=\"o1\"/>\r\n" +
                   "                      <Button\r\n" +
                   "                          Id=\"Ribbon.Items.SPBListTransfer.SplitButton.Menu.MenuSection.Controls.Duplicate\"\r\n" +
                   "                          Alt=\"$Resources:ElriFenListTransferRes,DuplicateActionItem_Title;\"\r\n" +
                   "                          Sequence=\"3\"\r\n" +
                   "                          Command=\"Ribbon.Items.SPBListTransfer.DuplicateCommand\"\r\n" +
                   "                          Image32by32=\"/_layouts/15/images/ElriFen.ListTransfer/duplicate32.png\"\r\n" +
                   "                          Image16by16=\"/_layouts/15/images/ElriFen.ListTransfer/duplicate16.png\"\r\n" +
                   "                          Description=\"$Resources:ElriFenListTransferRes,DuplicateActionItem_Description;\"\r\n" +
                   "                          LabelText=\"$Resources:ElriFenListTransferRes,DuplicateActionItem_Title;\"\r\n" +
                   "                         ToolTipTitle=\"$Resources:ElriFenListTransferRes,DuplicateActionItem_Title;\"\r\n" +
                   "                         ToolTipDescription=\"$Resources:ElriFenListTransferRes,DuplicateActionItem_Description;\"\r\n" +
                   "                          TemplateAlias=\"o1\"/>\r\n" +
                   "                    </Controls>\r\n" +
                   "                  </MenuSection>\r\n" +
                   "                </Menu>\r\n" +
                   "              </SplitButton>\r\n" +
                   "              <Button\r\n" +
                   "                  Id=\"Ribbon.Items.SPBListTransfer.Move\"\r\n" +
                   "                  Alt=\"$Resources:ElriFenListTransferRes,ActionMove;\"\r\n" +
                   "                  Sequence=\"4\"\r\n" +
                   "                  Command=\"Ribbon.Items.SPBListTransfer.MoveCommand\"\r\n" +
                   "                  Image32by32=\"/_layouts/15/images/ElriFen.ListTransfer/move32.png\"\r\n" +
                   "                  Image16by16=\"/_layouts/15/images/ElriFen.ListTransfer/move16.png\"\r\n" +
                   "                  Description=\"$Resources:ElriFenListTransferRes,ItemsRibbonMoveButton_Description;\"\r\n" +
                   "                  LabelText=\"$Resources:ElriFenListTransferRes,ItemsRibbonMoveButton_Label;\"\r\n" +
                   "                         ToolTipTitle=\"$Resources:ElriFenListTransferRes,ItemsRibbonMoveButton_Label;\"\r\n" +
                   "                         ToolTipDescription=\"$Resources:ElriFenListTransferRes,ItemsRibbonMoveButton_Description;\"\r\n" +
                   "                  TemplateAlias=\"o1\"/>\r\n" +
                   "            </Controls>\r\n" +
                   "          </Group>";

            /// <summary>
            /// Template for the library (Documents) ribbon group, with the same token scheme as the
            /// list template. Its split button menu holds only the Copy entry, and its copy and
            /// move text uses the Documents* resource keys. Three extra small buttons (copy to
            /// clipboard, cut to clipboard, paste) sit under TemplateAlias o2, while the other
            /// controls use o1. Each token here needs a Replace in DocumentsGroupDefinition, and
            /// each Command must equal a Document*Command id below. The group Id
            /// Ribbon.Documents.SPBListTransfer is the GroupId that the Documents scaling entries
            /// name.
            /// </summary>
            private static readonly string LibraryGroupDefinitionFormat =
                "<Group Id=\"Ribbon.Documents.SPBListTransfer\"\r\n" +
                "       Sequence=\"36\"\r\n" +
                "       Title=\"$Resources:ElriFenListTransferRes,RibbonGroupTitle;\"\r\n" +
                "       Description=\"$Resources:ElriFenListTransferRes,RibbonGroupDescription;\"\r\n" +
                "       Image32by32Popup=\"/_layouts/15/images/ElriFen.ListTransfer/listtransfer.png\"\r\n" +
                "       Template=\"Ribbon.Templates.Flexible2\">\r\n" +
                "            <Controls Id=\"Ribbon.Documents.SPBListTransfer.Controls\">\r\n" +
                "              <SplitButton\r\n" +
                "                Id=\"Ribbon.Documents.SPBListTransfer.SplitButton\"\r\n" +
                "                Sequence=\"1\"\r\n" +
                "                LabelText=\"$Resources:ElriFenListTransferRes,DocumentsRibbonCopyButton_Label;\"\r\n" +
                "                PopulateDynamically=\"false\"\r\n" +
                "                PopulateOnlyOnce=\"true\"\r\n" +
                "                TemplateAlias=\"o1\"\r\n" +
                "                Image32by32=\"/_layouts/15/images/ElriFen.ListTransfer/copy32.png\"\r\n" +
                "                Image16by16=\"/_layouts/15/images/copy16.gif\"\r\n" +
                "                ToolTipTitle=\"$Resources:ElriFenListTransferRes,DocumentsRibbonCopyButton_Label;\"\r\n" +
                "                ToolTipDescription=\"$Resources:ElriFenListTransferRes,DocumentsRibbonCopyButton_Description;\"\r\n" +
                "                Command=\"Ribbon.Documents.SPBListTransfer.CopyCommand\">\r\n" +
                "                <Menu Id=\"Ribbon.Documents.SPBListTransfer.SplitButton.Menu\">\r\n" +
                "                  <MenuSection Id=\"Ribbon.Documents.SPBListTransfer.SplitButton.Menu.MenuSection\" DisplayMode=\"Menu32\">\r\n" +
                "                    <Controls Id=\"Ribbon.Documents.SPBListTransfer.SplitButton.Menu.MenuSection.Controls\">\r\n" +
                "                      <Button\r\n" +
                "                         Id=\"Ribbon.Documents.SPBListTransfer.SplitButton.Menu.MenuSection.Controls.Copy\"\r\n" +
                "                         Alt=\"$Resources:ElriFenListTransferRes,ActionCopy;\"\r\n" +
                "                         Sequence=\"2\"\r\n" +
                "                         Command=\"Ribbon.Documents.SPBListTransfer.CopyCommand\"\r\n" +
                "                         Image32by32=\"/_layouts/15/images/ElriFen.ListTransfer/copy32.png\"\r\n" +
                "                         Image16by16=\"/_layouts/15/images/ElriFen.ListTransfer/copy16.png\"\r\n" +
                "                         Description=\"$Resources:ElriFenListTransferRes,DocumentsRibbonCopyButton_Description;\"\r\n" +
                "                         LabelText=\"$Resources:ElriFenListTransferRes,DocumentsRibbonCopyButton_Label;\"\r\n" +
                "                         ToolTipTitle=\"$Resources:ElriFenListTransferRes,DocumentsRibbonCopyButton_Label;\"\r\n" +
                "                         ToolTipDescription=\"$Resources:ElriFenListTransferRes,DocumentsRibbonCopyButton_Description;\"\r\n" +
                "                         TemplateAlias=\"o1\"/>\r\n" +
                "                     \r\n" +
                "                    </Controls>\r\n" +
                "                  </MenuSection>\r\n" +
                "                </Menu>\r\n" +
                "              </SplitButton>\r\n" +
                "              <Button\r\n" +
                "                  Id=\"Ribbon.Documents.SPBListTransfer.Move\"\r\n" +
                "                  Alt=\"$Resources:ElriFenListTransferRes,ActionMove;\"\r\n" +
                "                  Sequence=\"4\"\r\n" +
                "                  Command=\"Ribbon.Documents.SPBListTransfer.MoveCommand\"\r\n" +
                "                  Image32by32=\"/_layouts/15/images/ElriFen.ListTransfer/move32.png\"\r\n" +
                "                  Image16by16=\"/_layouts/15/images/ElriFen.ListTransfer/move16.png\"\r\n" +
                "                  Description=\"$Resources:ElriFenListTransferRes,DocumentsRibbonMoveButton_Description;\"\r\n" +
                "                  LabelText=\"$Resources:ElriFenListTransferRes,DocumentsRibbonMoveButton_Label;\"\r\n" +
                "                         ToolTipTitle=\"$Resources:ElriFenListTransferRes,DocumentsRibbonMoveButton_Label;\"\r\n" +
                "                         ToolTipDescription=\"$Resources:ElriFenListTransferRes,DocumentsRibbonMoveButton_Description;\"\r\n" +
                "                  TemplateAlias=\"o1\"/>\r\n\r\n" +
                 "              <Button\r\n" +
                 "               Id=\"Ribbon.Documents.SPBListTransfer.CopyToClipboard\"\r\n" +
                 "               Alt=\"$Resources:ElriFenListTransferRes,RibbonCopyToClipboard;\"\r\n" +
                 "               Sequence=\"5\"\r\n" +
                 "               Image16by16=\"/_layouts/15/images/ElriFen.ListTransfer/copytoclip16.png\"\r\n" +
                 "               Command=\"Ribbon.Documents.SPBListTransfer.CopyToClipboard\"\r\n" +
                 "               LabelText=\"$Resources:ElriFenListTransferRes,RibbonCopyToClipboard;\"\r\n" +
                 "               Description=\"$Resources:ElriFenListTransferRes,RibbonCopyToClipboard_Des;\"\r\n" +
                 " ToolTipTitle=\"$Resources:ElriFenListTransferRes,RibbonCopyToClipboard;\"\r\n" +
                 "                         ToolTipDescription=\"$Resources:ElriFenListTransferRes,RibbonCopyToClipboard_Des;\"\r\n" +
                 "               TemplateAlias=\"o2\"/>\r\n" +
                 "              <Button\r\n" +
                 "            Id=\"Ribbon.Documents.SPBListTransfer.CutToClipboard\"\r\n" +
                 "            Alt=\"$Resources:ElriFenListTransferRes,RibbonCutToClipboard;\"\r\n" +
                 "            Sequence=\"6\"\r\n" +
                 "            Image16by16=\"/_layouts/15/images/ElriFen.ListTransfer/cut16.png\"\r\n" +
                 "            Command=\"Ribbon.Documents.SPBListTransfer.CutToClipboard\"\r\n" +
                 "            LabelText=\"$Resources:ElriFenListTransferRes,RibbonCutToClipboard;\"\r\n" +
                 "            Description=\"$Resources:ElriFenListTransferRes,RibbonCutToClipboard_Des;\"\r\n" +
                 " ToolTipTitle=\"$Resources:ElriFenListTransferRes,RibbonCutToClipboard;\"\r\n" +
                 "                         ToolTipDescription=\"$Resources:ElriFenListTransferRes,RibbonCutToClipboard_Des;\"\r\n" +
                 "            TemplateAlias=\"o2\"/>\r\n\r\n" +
                 "              <Button\r\n" +
                 "       Id=\"Ribbon.Documents.SPBListTransfer.Paste\"\r\n" +
                 "       Alt=\"$Resources:ElriFenListTransferRes,RibbonPaste;\"\r\n" +
                 "       Sequence=\"4\"\r\n" +
                 "       Command=\"Ribbon.Documents.SPBListTransfer.Paste\"\r\n" +
                 "       LabelText=\"$Resources:ElriFenListTransferRes,RibbonPaste;\"\r\n" +
                 "      Image16by16=\"/_layouts/15/images/ElriFen.ListTransfer/paste16.png\"\r\n" +
                 "       Description=\"$Resources:ElriFenListTransferRes,RibbonPaste_Des;\"\r\n" +
                 "  ToolTipTitle=\"$Resources:ElriFenListTransferRes,RibbonPaste;\"\r\n" +
                 "                         ToolTipDescription=\"$Resources:ElriFenListTransferRes,RibbonPaste_Des;\"\r\n" +
                 "       TemplateAlias=\"o2\"/>\r\n" +
                 "            </Controls>\r\n" +
                 "          </Group>";

            /// <summary>
            /// Builds the library group XML on each read and caches nothing, so every caller gets a
            /// fresh string filled from the resource class at that moment.
            /// </summary>
            public static string DocumentsGroupDefinition
            {
                get
                {
                    // Each Replace swaps every occurrence of one whole token, so a key used
                    // several times needs only one call. For example, the copy label fills four
                    // attributes: the split button's label and tooltip title, and the Copy entry's
                    // label and tooltip title. The trailing semicolon is part of each pattern, so
                    // a short key never matches inside a longer one: RibbonPaste; does not match
                    // RibbonPaste_Des;. Because of this, the order of the calls does not change
                    // the result.
                    string baseStr = LibraryGroupDefinitionFormat.Replace("$Resources:ElriFenListTransferRes,RibbonGroupDescription;", ElriFenListTransferRes.RibbonGroupDescription);
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,RibbonGroupTitle;", ElriFenListTransferRes.RibbonGroupTitle);
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,DocumentsRibbonCopyButton_Label;",
                        ElriFenListTransferRes.DocumentsRibbonCopyButton_Label);
                    // ActionCopy fills only the Alt text of the Copy menu entry; the entry's
                    // visible label comes from the DocumentsRibbonCopyButton_Label key.
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,ActionCopy;", ElriFenListTransferRes.ActionCopy);
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,CopyActionItem_Description;",
                        ElriFenListTransferRes.CopyActionItem_Description);
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,DuplicateActionItem_Title;",
                        ElriFenListTransferRes.DuplicateActionItem_Title);
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,DuplicateActionItem_Description;",
                        ElriFenListTransferRes.DuplicateActionItem_Description);
                    // ActionMove is only the Move button's Alt text; its label and tooltip come
                    // from the two DocumentsRibbonMoveButton keys that follow.
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,ActionMove;", ElriFenListTransferRes.ActionMove);
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,DocumentsRibbonMoveButton_Description;",
                        ElriFenListTransferRes.DocumentsRibbonMoveButton_Description);
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,DocumentsRibbonMoveButton_Label;",
                        ElriFenListTransferRes.DocumentsRibbonMoveButton_Label);

                    // The clipboard and paste labels and their _Des descriptions appear only in
                    // the library template.
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,RibbonCopyToClipboard;",
                       ElriFenListTransferRes.RibbonCopyToClipboard);
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,RibbonCutToClipboard;",
                        ElriFenListTransferRes.RibbonCutToClipboard);
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,RibbonPaste;",
                       ElriFenListTransferRes.RibbonPaste);
                    // The copy description reaches three attributes: the split button's
                    // ToolTipDescription, and the Copy entry's Description and ToolTipDescription.
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,DocumentsRibbonCopyButton_Description;",
                        ElriFenListTransferRes.DocumentsRibbonCopyButton_Description);
                    // Each _Des key fills both the Description and the ToolTipDescription of its
                    // clipboard or paste button.
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,RibbonCopyToClipboard_Des;",
                       ElriFenListTransferRes.RibbonCopyToClipboard_Des);
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,RibbonCutToClipboard_Des;",
                        ElriFenListTransferRes.RibbonCutToClipboard_Des);
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,RibbonPaste_Des;",
                       ElriFenListTransferRes.RibbonPaste_Des);

                    // Any token left without a matching Replace stays in the returned XML as
                    // literal $Resources text.
                    return baseStr;
                }
            }

            /// <summary>
            /// Uses the same scheme as DocumentsGroupDefinition, applied to the list template. The
            /// Items* keys stand in for the Documents* ones, and the duplicate title and
            /// description fill the Duplicate entry, which only this template's split button menu
            /// has.
            /// </summary>
            public static string ListGroupDefinition
            {
                get
                {
                    // Starts from the list template, not the library one. Each Replace returns a
                    // new string, so the template field is never altered and every later read
                    // starts again from the raw tokens.
                    string baseStr = ListGroupDefinitionFormat.Replace("$Resources:ElriFenListTransferRes,RibbonGroupDescription;", ElriFenListTransferRes.RibbonGroupDescription);
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,RibbonGroupTitle;", ElriFenListTransferRes.RibbonGroupTitle);
                    // This label fills four attributes at once: the split button's LabelText and
                    // ToolTipTitle, and the Copy menu entry's LabelText and ToolTipTitle.
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,ItemsRibbonCopyButton_Label;", ElriFenListTransferRes.ItemsRibbonCopyButton_Label);
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,ActionCopy;", ElriFenListTransferRes.ActionCopy);
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,CopyActionItem_Description;", ElriFenListTransferRes.CopyActionItem_Description);
                    // The Duplicate entry's Alt, LabelText and ToolTipTitle all take
                    // DuplicateActionItem_Title; its Description and ToolTipDescription take the
                    // description key on the next call.
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,DuplicateActionItem_Title;", ElriFenListTransferRes.DuplicateActionItem_Title);
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,DuplicateActionItem_Description;", ElriFenListTransferRes.DuplicateActionItem_Description);
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,ActionMove;", ElriFenListTransferRes.ActionMove);
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,ItemsRibbonMoveButton_Description;", ElriFenListTransferRes.ItemsRibbonMoveButton_Description);
                    // The move label fills both the LabelText and the ToolTipTitle of the Move
                    // button, and the description on the line before fills its Description and
                    // ToolTipDescription.
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,ItemsRibbonMoveButton_Label;", ElriFenListTransferRes.ItemsRibbonMoveButton_Label);

                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,RibbonCopyToClipboard;",
                        ElriFenListTransferRes.RibbonCopyToClipboard);
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,RibbonCutToClipboard;",
                        ElriFenListTransferRes.RibbonCutToClipboard);
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,RibbonPaste;",
                       ElriFenListTransferRes.RibbonPaste);
                    // The copy description fills the split button's ToolTipDescription and the
                    // Copy entry's Description and ToolTipDescription. Because the pattern ends in
                    // _Description; it cannot touch the _Label; token that was already replaced.
                    baseStr = baseStr.Replace("$Resources:ElriFenListTransferRes,ItemsRibbonCopyButton_Description;",
                        ElriFenListTransferRes.ItemsRibbonCopyButton_Description);
                    return baseStr;
                }
            }

            /// <summary>
            /// Scaling entries for the list group. MaxSize names the largest layout the group may
            /// take (LargeMedium). The Scale entries name the smaller layouts it falls back to as
            /// the ribbon narrows, applied in rising Sequence order: 125 LargeSmall, 145
            /// SmallSmall, 185 Popup. Each Size must be a layout of the group's Flexible2 template,
            /// where the first word sizes the o1 controls and the second the o2 controls.
            /// </summary>
            public static readonly string ItemsScalingMaxSize = "<MaxSize Id=\"Ribbon.Items.ListTransfer.MaxSize\" " +
                                                 "Sequence=\"35\" GroupId=\"Ribbon.Items.SPBListTransfer\" Size=\"LargeMedium\" />";

            /// <summary>
            /// Second step: the o1 controls stay large and the o2 controls become small.
            /// </summary>
            public static readonly string ItemsScalingLargeSmall = "<Scale Id=\"Ribbon.Items.ListTransfer.LargeSmall\" " +
                                          "GroupId=\"Ribbon.Items.SPBListTransfer\" " +
                                          "Sequence=\"125\" Size=\"LargeSmall\" />";

            /// <summary>
            /// Third step: the o1 and o2 controls are both small.
            /// </summary>
            public static readonly string ItemsScalingSmallSmall = "<Scale Id=\"Ribbon.Items.ListTransfer.SmallSmall\" " +
                                          "GroupId=\"Ribbon.Items.SPBListTransfer\" " +
                                          "Sequence=\"145\" Size=\"SmallSmall\" />";

            /// <summary>
            /// Popup has the highest Sequence, so it is the last step: the whole group collapses
            /// into one button that uses Image32by32Popup and the group Title.
            /// </summary>
            public static readonly string ItemsScalingPopup = " <Scale Id=\"Ribbon.Items.ListTransfer.Popup\" " +
                                       "GroupId=\"Ribbon.Items.SPBListTransfer\" " +
                                       "Sequence=\"185\" Size=\"Popup\" />";

            /// <summary>
            /// The four library scaling steps mirror the list ones value for value; only the
            /// Ribbon.Documents prefix in Id and GroupId differs. GroupId must equal the Id of the
            /// library template's Group element, or the steps do not apply to it.
            /// </summary>
            public static readonly string DocumentsScalingMaxSize = "<MaxSize Id=\"Ribbon.Documents.ListTransfer.MaxSize\" " +
                                                 "Sequence=\"35\" GroupId=\"Ribbon.Documents.SPBListTransfer\" Size=\"LargeMedium\" />";

            public static readonly string DocumentsScalingLargeSmall = "<Scale Id=\"Ribbon.Documents.ListTransfer.LargeSmall\" " +
                                          "GroupId=\"Ribbon.Documents.SPBListTransfer\" " +
                                          "Sequence=\"125\" Size=\"LargeSmall\" />";

            public static readonly string DocumentsScalingSmallSmall = "<Scale Id=\"Ribbon.Documents.ListTransfer.SmallSmall\" " +
                                          "GroupId=\"Ribbon.Documents.SPBListTransfer\" " +
                                          "Sequence=\"145\" Size=\"SmallSmall\" />";

            public static readonly string DocumentsScalingPopup = " <Scale Id=\"Ribbon.Documents.ListTransfer.Popup\" " +
                                       "GroupId=\"Ribbon.Documents.SPBListTransfer\" " +
                                       "Sequence=\"185\" Size=\"Popup\" />";

            /// <summary>
            /// Command ids for the list group. Each must equal, character for character, the
            /// Command attribute of its button in ListGroupDefinitionFormat. The copy id is shared
            /// by the split button itself and its Copy menu entry, so pressing either fires the
            /// same command.
            /// </summary>
            public static readonly string ItemsCopyButtonCommand = "Ribbon.Items.SPBListTransfer.CopyCommand";
            public static readonly string ItemsDuplicateButtonCommand = "Ribbon.Items.SPBListTransfer.DuplicateCommand";
            public static readonly string ItemsMoveButtonCommand = "Ribbon.Items.SPBListTransfer.MoveCommand";

            /// <summary>
            /// Library counterparts of the list command ids. In the library template the split
            /// button and its Copy entry also share the copy id.
            /// </summary>
            public static readonly string DocumentsCopyButtonCommand = "Ribbon.Documents.SPBListTransfer.CopyCommand";
            public static readonly string DocumentsDuplicateButtonCommand = "Ribbon.Documents.SPBListTransfer.DuplicateCommand";
            public static readonly string DocumentsMoveButtonCommand = "Ribbon.Documents.SPBListTransfer.MoveCommand";

            /// <summary>
            /// Clipboard and paste command ids for the library template. Unlike the ids above, they
            /// have no Command suffix, which matches the template's Command attributes exactly.
            /// </summary>
            public static readonly string DocumentCopyToClipboardCommand = "Ribbon.Documents.SPBListTransfer.CopyToClipboard";
            public static readonly string DocumentCutToClipboardCommand = "Ribbon.Documents.SPBListTransfer.CutToClipboard";
            public static readonly string DocumentPasteCommand = "Ribbon.Documents.SPBListTransfer.Paste";


            /// <summary>
            /// Location strings for ribbon custom actions. The ._children suffix adds the markup as
            /// a new child of the named collection, so a group definition goes to a Groups location
            /// and a scaling entry goes to the matching Scaling location.
            /// </summary>
            public static readonly string DocumentsGroupLocation = "Ribbon.Documents.Groups._children";
            public static readonly string DocumentsScalingGroupLocation = "Ribbon.Documents.Scaling._children";

            /// <summary>
            /// These locations use the Ribbon.ListItem prefix, while the group and command ids use
            /// the Ribbon.Items prefix.
            /// </summary>
            public static readonly string ItemsGroupLocation = "Ribbon.ListItem.Groups._children";
            public static readonly string ItemsScalingGroupLocation = "Ribbon.ListItem.Scaling._children";

            /// <summary>
            /// The Tasks ribbon locations follow the same ._children scheme.
            /// </summary>
            public static readonly string TasksGroupLocation = "Ribbon.Tasks.Groups._children";
            public static readonly string TasksScalingGroupLocation = "Ribbon.Tasks.Scaling._children";

            /// <summary>
            /// Holds the same text as ItemsGroupLocation. The two are separate fields, so editing
            /// one leaves the other unchanged.
            /// </summary>
            public static readonly string ListItemGroupLocation = "Ribbon.ListItem.Groups._children";
        }


        /// <summary>
        /// Identifier strings for the paste, copy and move action items, kept apart from the ribbon
        /// command ids above.
        /// </summary>
        public static readonly string PasteActionItemV3Id = "pasteActionItemV3";
        public static readonly string CopyActionItemV3Id = "copyActionItemV3";
        public static readonly string MoveActionItemV3Id = "moveActionItemV3";
        /// <summary>
        /// Each path is composed once by putting ProjectGlobal.ProjectName into the format. With a
        /// name of ElriFen.ListTransfer, Copy16ImageUrl becomes
        /// /_layouts/15/images/ElriFen.ListTransfer/copy16.png, the same path the templates write
        /// out literally. If the project name differs from that folder name, these fields and the
        /// template paths point to different files.
        /// </summary>
        public static readonly string Copy16ImageUrl =
          string.Format("/_layouts/15/images/{0}/copy16.png", ProjectGlobal.ProjectName);
        public static readonly string Move16ImageUrl =
            string.Format("/_layouts/15/images/{0}/move16.png", ProjectGlobal.ProjectName);
        public static readonly string Copy32ImageUrl =
          string.Format("/_layouts/15/images/{0}/copy32.png", ProjectGlobal.ProjectName);
        public static readonly string Move32ImageUrl =
            string.Format("/_layouts/15/images/{0}/move32.png", ProjectGlobal.ProjectName);

        /// <summary>
        /// The paste icons follow the same format; the library template's paste button uses only
        /// the 16-pixel image.
        /// </summary>
        public static readonly string Paste16ImageUrl =
            string.Format("/_layouts/15/images/{0}/paste16.png", ProjectGlobal.ProjectName);
        public static readonly string Paste32ImageUrl =
         string.Format("/_layouts/15/images/{0}/paste32.png", ProjectGlobal.ProjectName);

    }
}
