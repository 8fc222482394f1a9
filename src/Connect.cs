/*
 * Registers two editor commands with the IDE while it sets up its UI, answers the host's status
 * queries for them, and runs them when chosen. One command opens a settings dialog. The other
 * turns the current text selection into HTML and posts it. OnConnection creates both commands and
 * places their buttons on the Tools menu and the code-window context menu, keeping each button in
 * a list so a later setup pass can delete them first. GetSnip copies the selection to the
 * clipboard and converts the RTF it finds there through a Copier built from the editor's
 * plain-text and line-number colors, after writing the start line, tab size and font into the
 * shared Settings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Extensibility;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;
using System.Drawing;
using System.Text;
using System.Resources;
using System.Globalization;

namespace BlogMyCode {
    /// <summary>
    /// Host entry point: the IDE calls the IDTExtensibility2 methods over the add-in's lifetime and
    /// routes command status and execution through IDTCommandTarget, matching each command by its
    /// full name.
    /// </summary>
    public class Connect : IDTExtensibility2, IDTCommandTarget {
        private Command setupcommand;
        private Command workcommand;
        private DTE2 _applicationObject;
        private AddIn _addInInstance;
        /// <summary>
        /// Every button placed on a command bar during setup, kept so that DeleteControls can
        /// remove them before they are added again.
        /// </summary>
        private List<CommandBarControl> controls = new List<CommandBarControl>();

        /// <summary>
        /// Display names matched against the editor's colorable items in GetSnip to find the
        /// plain-text and line-number styles.
        /// </summary>
        private const string _plainText = "Plain Text";
        private const string _lineNumbering = "Line Numbers";

        public Connect() {
        }

        /// <summary>
        /// Only the UI setup connect mode creates commands and buttons; in every mode the
        /// application and add-in objects are stored, and the other methods rely on them.
        /// </summary>
        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom) {
            _applicationObject = (DTE2) application;
            _addInInstance = (AddIn) addInInst;
            if (connectMode == ext_ConnectMode.ext_cm_UISetup) {
                string toolsMenuName, editMenuName;

                try {
                    // Menu names are looked up by two-letter language code plus a suffix, so a
                    // German locale asks for the key "deTools"; an exception anywhere in this
                    // block sends both names to the English defaults in the catch.
                    var resourceManager = new System.Resources.ResourceManager("BlogMyCode.CommandBar", System.Reflection.Assembly.GetExecutingAssembly());
                    var cultureInfo = new System.Globalization.CultureInfo(_applicationObject.LocaleID);
                    string resourceName;

                    resourceName = cultureInfo.TwoLetterISOLanguageName + "Tools";
                    toolsMenuName = resourceManager.GetString(resourceName);

                    resourceName = cultureInfo.TwoLetterISOLanguageName + "Edit";
                    editMenuName = resourceManager.GetString(resourceName);

                    var resourceManager_ResourceUI = new System.Resources.ResourceManager("BlogMyCode.ResourceUI", System.Reflection.Assembly.GetExecutingAssembly());
                    resourceManager_ResourceUI.GetObject("1");
                } catch {
                    // We tried to find a localized version of the word Tools.
                    // If one is not found, default to English.
                    toolsMenuName = "Tools";
                    editMenuName = "Edit";
                }

                // Find the Tools command bar on the MenuBar command bar:
                CommandBar menuBarCommandBar = ((CommandBars) _applicationObject.CommandBars)["MenuBar"];
                // The menu bar's controls are indexed by caption, which is why the localized menu
                // name is needed here.
                CommandBarControl toolsControl = menuBarCommandBar.Controls[toolsMenuName];
                CommandBarPopup toolsPopup = (CommandBarPopup) toolsControl;

                //Command added to the Tools Menu bar
                DeleteControls();
                // DeleteControls has just emptied the list, so this pass starts clean; an
                // ArgumentException while creating the settings command skips its Tools entry
                // without stopping the context-menu step below.
                try {
                    // The icon is passed as a plain integer, so AddCommand skips the bitmap
                    // conversion and hands it straight to the host.
                    setupcommand = AddCommand("BlogMyCode.Connect.BlogMyCode", "BlogMyCode", "Blog My Code...", "Settings for Blog My Code Add-In", 24);
                    if (setupcommand != null && toolsPopup != null) {
                        // Position 1 puts the settings button first on the Tools popup.
                        controls.Add((CommandBarControl) setupcommand.AddControl(toolsPopup.CommandBar, 1));
                    }
                } catch (ArgumentException) {
                }
                //Command added to the context menus (solutionexplorer, code file, etc..)
                try {
                    CommandBars cmdBars = _applicationObject.CommandBars as CommandBars;
                    workcommand = AddCommand("BlogMyCode.Connect.BlogMyCodeContext", "BlogMyCodeContext", "Blog This", "Blogs selected code snip into your blog", 24);
                    //find el and add after it
                    int copy = FindCopyOnCommandBar(editMenuName);
                    int pos = copy + 1;
                    foreach (string cmb in contextMenuNames) {
                        controls.Add((CommandBarControl) workcommand.AddControl(cmdBars[cmb], pos));
                    }
                } catch (ArgumentException) {
                }
            }
        }

        /// <summary>
        /// Reuses a command that FindCommand already finds, so repeated setup passes do not
        /// register it twice. Otherwise it registers the command as supported, enabled and shown
        /// with picture and text, using the empty static context array. A Bitmap icon is first
        /// wrapped as an IPictureDisp; any other icon value is passed through unchanged.
        /// </summary>
        private Command AddCommand(string fullCommandName, string partialCommandName, string buttonText, string tooltip, object icon) {
            if (icon.GetType() == typeof(Bitmap)) {
                icon = Tools.MyAxHost.IPictureDisp((Bitmap) icon);
            }
            Command foundcmd = FindCommand(fullCommandName);
            if (foundcmd == null) {
                foundcmd = ((Commands2) _applicationObject.Commands).AddNamedCommand2(_addInInstance,
                    partialCommandName, buttonText, tooltip, true, icon, ref contextGUIDS, (int) vsCommandStatus.vsCommandStatusSupported + (int) vsCommandStatus.vsCommandStatusEnabled,
                    (int) vsCommandStyle.vsCommandStylePictAndText, vsCommandControlType.vsCommandControlTypeButton);
            }
            return foundcmd;
        }

        /// <summary>
        /// Returns the first command, in the host's enumeration order, whose name equals the given
        /// name or contains it as a substring; both tests run for each command before moving on,
        /// and null comes back when none matches.
        /// </summary>
        private Command FindCommand(string name) {
            // Search various ways
            foreach (Command cmd in ((Commands2) _applicationObject.Commands)) {
                if (cmd.Name == name) {
                    return cmd;
                } else if (cmd.Name.IndexOf(name) >= 0) {
                    return cmd;
                }
            }
            return null;
        }

        private int FindCopyOnCommandBar(string commandBarName) {
            CommandBars cmdBars = (CommandBars) _applicationObject.CommandBars;
            // Command bar controls are indexed from 1, hence the loop bounds; ampersands are
            // stripped so an access-key caption such as "&Copy" still matches.
            for (int i = 1; i <= cmdBars[commandBarName].Controls.Count; i++) {
                if (cmdBars[commandBarName].Controls[i].Caption.Replace("&", "") == "Copy") {
                    return (i);
                }
            }
            //if failed, return invalid position
            return (0);
        }

        //delete ALL the controls every time we activate. addins don't unload, so this is
        //the surest way to clean
        private void DeleteControls() {
            if (controls.Count > 0) {
                foreach (CommandBarControl control in controls) {
                    try {
                        // A button that is already gone can throw here; each failure is ignored so
                        // that the remaining buttons are still deleted.
                        control.Delete(false);
                    } catch {
                        //don't worry about what you can't destroy, just move on
                    }
                }
                // The list is emptied even when some deletes failed, so no stale button is tried
                // again on the next pass.
                controls.Clear();
            }
        }

        public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref Array custom) {
        }

        public void OnAddInsUpdate(ref Array custom) {
        }

        public void OnStartupComplete(ref Array custom) {
        }

        public void OnBeginShutdown(ref Array custom) {
        }

        /// <summary>
        /// Answers only when no text is requested; for other command names or text queries the
        /// status is left as the host passed it. The settings command is always enabled. The blog
        /// command is unsupported with no active document, shown but disabled when the selection is
        /// missing or empty, and enabled otherwise.
        /// </summary>
        public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText) {
            if (neededText == vsCommandStatusTextWanted.vsCommandStatusTextWantedNone) {
                if (commandName == "BlogMyCode.Connect.BlogMyCode") {
                    status = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
                    return;
                } else if (commandName == "BlogMyCode.Connect.BlogMyCodeContext") {
                    if (_applicationObject.ActiveDocument == null) {
                        status = vsCommandStatus.vsCommandStatusUnsupported;
                    } else if (_applicationObject.ActiveDocument.Selection == null || ((TextSelection) _applicationObject.ActiveDocument.Selection).IsEmpty) {
                        status = vsCommandStatus.vsCommandStatusSupported;
                    } else {
                        status = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
                    }

                    return;
                }
            }
        }

        public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled) {
            // handled becomes true only after a command has actually run, so an empty snippet or a
            // non-default execute option leaves it false.
            handled = false;

            if (executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault) {
                if (commandName == "BlogMyCode.Connect.BlogMyCode") {
                    using (frmSettings settings = new frmSettings()) {
                        settings.ShowDialog();
                    }
                    handled = true;
                    return;
                } else if (commandName == "BlogMyCode.Connect.BlogMyCodeContext") {
                    // An empty string comes back when there is nothing to blog or conversion
                    // fails, and then nothing is posted.
                    string snip = this.GetSnip();
                    if (snip.Length == 0) {
                        return;
                    }
                    // ShowDescForm chooses between handing the HTML to frmBlogIt, where the user
                    // works with it before posting, and posting at once under a fixed title.
                    if (Settings.Default.ShowDescForm) {
                        using (frmBlogIt blogit = new frmBlogIt()) {
                            blogit.SnipContent = snip;
                            blogit.ShowDialog();
                        }
                        handled = true;
                    } else {
                        Tools.PostToBlog("Code Snippet",snip);
                        handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the HTML for the current selection and, before converting, stores the selection's
        /// first line, the tab size and the editor font into Settings.Default. Every exception
        /// shows a message box and yields an empty string, which Exec treats as nothing to post.
        /// </summary>
        private string GetSnip() {
            try {
                DTE2 dte = _applicationObject;
                Document document = dte.ActiveDocument;

                if (document == null) {
                    return "";
                }

                TextSelection selection = (TextSelection) document.Selection;
                if (selection == null || selection.IsEmpty) {
                    return "";
                }

                int tabSize = document.TabSize;
                // TopPoint is the start of the selection whichever way it was dragged, so line
                // numbering begins at its line.
                int numberStart = selection.TopPoint.Line;

                Properties fonts = dte.get_Properties("FontsAndColors", "TextEditor");

                string fontFamily = (string) fonts.Item("FontFamily").Value; // Always follows the TextEditor
                // The property value is unboxed as a short; a value of any other type throws and
                // ends up in the catch below.
                short fontSize = (short) fonts.Item("FontSize").Value; // Always follows the TextEditor

                Property items = fonts.Item("FontsAndColorsItems");
                FontsAndColorsItems colors = (FontsAndColorsItems) items.Object;

                ColorItemStyle colorPlainText = null;
                ColorItemStyle colorLineNumbers = null;

                // Falls back to a fixed black-on-white style when the theme has no item with the
                // plain-text name.
                foreach (ColorableItems colorItem in colors) {
                    if (colorItem.Name.Equals(_plainText)) {
                        colorPlainText = new ColorItemStyle(colorItem);
                        break;
                    }
                }
                if (colorPlainText == null) {
                    colorPlainText = new ColorItemStyle("black", "white", false);
                }

                // The line-number style is built with the plain-text style passed in, so
                // colorPlainText must be resolved first; when no matching item exists, a fixed
                // teal-on-white style is used.
                foreach (ColorableItems colorItem in colors) {
                    if (colorItem.Name.Equals(_lineNumbering)) {
                        colorLineNumbers = new ColorItemStyle(colorItem, colorPlainText);
                        break;
                    }
                }
                if (colorLineNumbers == null) {
                    colorLineNumbers = new ColorItemStyle("teal", "white", false, colorPlainText);
                }

                // Set the line number accordingly
                Settings.Default.NumberLinesFrom = numberStart;
                // The editor's tab size and font, unless the user overrides them
                if (!Settings.Default.OverrideTabSize) {
                    Settings.Default.TabSize = tabSize;
                }
                if (!Settings.Default.OverrideFontList) {
                    Settings.Default.FontList = fontFamily;
                    Settings.Default.FontSize = fontSize;
                }

                // Setup clipboard copier
                Copier copier = new Copier(colorPlainText, colorLineNumbers);

                // Get old Rtf
                string oldRtf = "";
                // The RTF already on the clipboard is saved here because selection.Copy below
                // replaces it.
                if (Clipboard.ContainsText(TextDataFormat.Rtf)) {
                    oldRtf = Clipboard.GetText(TextDataFormat.Rtf);
                }

                // Copy to clipboard, get Rtf to convert
                selection.Copy();

                string html, rtf;
                // If the copy put no RTF on the clipboard, the result is an empty string and Exec
                // posts nothing.
                if (Clipboard.ContainsText(TextDataFormat.Rtf)) {
                    rtf = Clipboard.GetText(TextDataFormat.Rtf);
                    html = copier.CopyAsHtml(rtf);
                } else {
                    html = "";
                }

                // Restore old Rtf
                if (!Settings.Default.SaveClipboard && oldRtf.Length > 0) // Except when saving clipboard
                {
                    // This writes back only the saved RTF, and only when there was some: SetText
                    // refuses an empty string.
                    Clipboard.SetText(oldRtf, TextDataFormat.Rtf);
                }

                return html;
            } catch (Exception e) {
                // Tell the user why nothing is posted.
                MessageBox.Show(e.Message, "Blog My Code", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "";
            }
        }

        /// <summary>
        /// Passed by reference to AddNamedCommand2 as the new command's context GUIDs; the array is
        /// empty.
        /// </summary>
        private static object[] contextGUIDS = new object[] { };
        /// <summary>
        /// Names of the command bars that receive the blog button in OnConnection.
        /// </summary>
        private static string[] contextMenuNames = new string[] { "Code Window" };
    }
}
