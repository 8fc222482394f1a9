/*
 * Builds the settings dialog from Settings.Default in its constructor, stacking one row per
 * control through Add. Add's running top also places the buttons and sizes the form, so every row
 * must be added first. Nothing is written until OK's click runs Save, which copies each check box
 * back by its Name and the other controls by field, then persists the settings. Cancel closes
 * without touching them.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace BlogMyCode {
    /// <summary>
    /// The settings dialog over Settings.Default: OK saves the edits, Cancel keeps the old values.
    /// </summary>
    internal class frmSettings : Form {
        // Setting and caption of each check box. NumberLinesFrom has no control: GetSnip sets it
        // from the selection.
        private static readonly string[] options = {
            "NumberLines", "Number lines", "WrapWords", "Wrap words", "EmbedStyles", "Embed styles",
            "StripLineBreaks", "Strip line breaks", "RemoveIndentation", "Remove indentation",
            "IncludeRtf", "Include RTF", "ShowDescForm", "Ask for a title and description",
            "SaveClipboard", "Leave the snippet on the clipboard", "OverrideTabSize", "Override the tab size",
            "OverrideFontList", "Override the font" };

        /// <summary>
        /// Both numeric boxes keep values within 1 to 100, which Save casts back to int.
        /// </summary>
        private readonly NumericUpDown tabSize = new NumericUpDown { Name = "TabSize", Minimum = 1, Maximum = 100 };
        private readonly TextBox fontList = new TextBox { Name = "FontList" };
        private readonly NumericUpDown fontSize = new NumericUpDown { Name = "FontSize", Minimum = 1, Maximum = 100 };
        private readonly TextBox fileStyle, blockStyle, lineStyle;
        /// <summary>
        /// Y position of the next row; Add moves it down by each row's height plus a 4 pixel gap.
        /// </summary>
        private int top = 10;

        public frmSettings() {
            Settings settings = Settings.Default;
            Text = "Blog My Code";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;

            for (int i = 0; i < options.Length; i += 2) {
                // Each check box is named after its setting, so Save can write it back by Name;
                // the cast requires every listed setting to be a bool.
                Add(new CheckBox { Name = options[i], Text = options[i + 1], Checked = (bool) settings[options[i]] }, null, 22);
            }
            // The boxes refuse values out of their range, and the settings take any.
            Add(tabSize, "Tab size", 22).Value = Math.Max(1, Math.Min(100, settings.TabSize));
            Add(fontList, "Font list", 22).Text = settings.FontList;
            Add(fontSize, "Font size (pt)", 22).Value = Math.Max(1, Math.Min(100, settings.FontSize));
            fileStyle = Add(StyleBox("FileStyle", settings.FileStyle), "Snippet style", 60);
            blockStyle = Add(StyleBox("BlockStyle", settings.BlockStyle), "Coloured text style", 60);
            lineStyle = Add(StyleBox("LineStyle", settings.LineStyle), "Line style", 60);

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 220, Top = top + 6 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 305, Top = top + 6 };
            ok.Click += (sender, e) => Save();
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new System.Drawing.Size(390, top + 40);
        }

        // Puts a control on the next row, behind its label if it has one.
        private T Add<T>(T control, string label, int height) where T : Control {
            if (label != null) {
                Controls.Add(new Label { Text = label, Left = 10, Top = top + 3, Width = 120 });
            }
            // Labelled rows start at 130 with width 250 and unlabelled ones at 10 with width 370,
            // so both end at 380.
            control.SetBounds(label == null ? 10 : 130, top, label == null ? 370 : 250, height);
            Controls.Add(control);
            top += height + 4;
            return control;
        }

        // Styles are stored compact and shown one declaration a line.
        private static TextBox StyleBox(string name, string styleList) {
            return new TextBox { Name = name, Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Vertical, Text = Tools.GetFriendlyStyleList(styleList) };
        }

        private void Save() {
            Settings settings = Settings.Default;
            // OfType sees only the form's direct children, which is where Add puts each check box.
            foreach (CheckBox box in Controls.OfType<CheckBox>()) {
                settings[box.Name] = box.Checked;
            }
            settings.TabSize = (int) tabSize.Value;
            // Given "Consolas,, Courier " this stores "Consolas, Courier", as the tests check.
            settings.FontList = Tools.GetCleanFontList(fontList.Text);
            settings.FontSize = (int) fontSize.Value;
            // Turns the text with one declaration a line back into a single line; for example,
            // "color: red;" and "font-weight: bold" on separate lines become "color: red;
            // font-weight: bold;".
            settings.FileStyle = Tools.GetCompactStyleList(fileStyle.Text);
            settings.BlockStyle = Tools.GetCompactStyleList(blockStyle.Text);
            settings.LineStyle = Tools.GetCompactStyleList(lineStyle.Text);
            settings.Save();
        }
    }
}
