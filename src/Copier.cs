/*
 * Converts the RTF of a copied selection into HTML and puts both on the clipboard. ReadRtf walks
 * the RTF once into Line objects that pair each character with its CSS, computed against plain
 * text. CopyAsHtml then removes the shared indentation, prefixes line numbers, merges runs of
 * equal CSS into spans and wraps each line in a div. Style either inlines the CSS or records it in
 * classes, which each call clears and then emits as a style element. ClipboardHtml adds the
 * clipboard header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace BlogMyCode {
    /// <summary>
    /// The clipboard copier behind Blog This: turns the RTF that the editor's Copy writes into HTML
    /// in the editor's colours, laid out as Settings.Default asks, and puts it on the clipboard.
    /// </summary>
    internal class Copier {
        // Groups that hold no text of the document.
        private const string skippedDestinations = " fonttbl filetbl stylesheet info pict header footer ";

        /// <summary>
        /// This is the base of every character's CSS, so text in the plain colours gets an empty
        /// string and no span; its colours also stand in when the RTF sets none.
        /// </summary>
        private readonly ColorItemStyle plainText;
        private readonly ColorItemStyle lineNumbers;
        /// <summary>
        /// Holds each distinct CSS string in the order first seen; its index is its class number,
        /// bmc0, bmc1 and so on.
        /// </summary>
        private readonly List<string> classes = new List<string>();

        // A line of text with the CSS of each of its characters.
        private class Line {
            /// <summary>
            /// Css holds one entry per character of Text; every edit below changes both by the same
            /// count.
            /// </summary>
            public StringBuilder Text = new StringBuilder();
            public List<string> Css = new List<string>();
        }

        /// <summary>
        /// Formatting of the current RTF group: Skip drops the group's text, and ColorTable routes
        /// its characters into the colour table.
        /// </summary>
        private class State {
            public string Foreground, Background;
            public bool Bold, Skip, ColorTable;

            public State Copy() {
                return (State) MemberwiseClone();
            }
        }

        public Copier(ColorItemStyle plainText, ColorItemStyle lineNumbers) {
            this.plainText = plainText;
            this.lineNumbers = lineNumbers;
        }

        public string CopyAsHtml(string rtf) {
            Settings settings = Settings.Default;
            // Settings takes any tab size, and tabs are expanded by dividing by it.
            int tabSize = Math.Max(1, settings.TabSize);
            List<Line> lines = ReadRtf(rtf, tabSize);
            if (settings.RemoveIndentation) {
                RemoveIndentation(lines);
            }

            string newLine = settings.StripLineBreaks ? "" : "\r\n";
            int number = settings.NumberLinesFrom;
            // Takes the digits of the last number so numbers line up: starting at 7 with 5 lines,
            // the last is 11 and width is 2, giving " 7 " to "11 ".
            int width = (number + lines.Count - 1).ToString().Length;
            classes.Clear();
            StringBuilder body = new StringBuilder();
            foreach (Line line in lines) {
                if (settings.NumberLines) {
                    string prefix = (number++).ToString().PadLeft(width) + " ";
                    line.Text.Insert(0, prefix);
                    line.Css.InsertRange(0, Enumerable.Repeat(lineNumbers.ToCss(), prefix.Length));
                }
                body.Append("<div" + Style(settings.LineStyle) + ">");
                for (int i = 0, j; i < line.Text.Length; i = j) {
                    // Extends j over the run of characters with the same CSS, so i to j becomes
                    // one span.
                    for (j = i; j < line.Text.Length && line.Css[j] == line.Css[i]; j++) {
                    }
                    // Text in plain text's style needs no span of its own.
                    if (line.Css[i].Length > 0) {
                        body.Append("<span" + Style(line.Css[i] + " " + settings.BlockStyle) + ">");
                    }
                    AppendText(body, line.Text, i, j, settings.WrapWords, tabSize);
                    if (line.Css[i].Length > 0) {
                        body.Append("</span>");
                    }
                }
                // An empty element would take no height, and the blank line would be lost.
                body.Append(line.Text.Length == 0 ? "&nbsp;</div>" : "</div>").Append(newLine);
            }

            string font = "font-family: " + settings.FontList + "; font-size: " + settings.FontSize + "pt; ";
            string wrap = settings.WrapWords ? " " : " white-space: nowrap; ";
            // Style runs for the outer div here, before the classes check, so its class also
            // reaches the style element.
            string html = "<div" + Style(font + plainText.ToCss() + wrap + settings.FileStyle) + ">" + newLine + body + "</div>";
            if (classes.Count > 0) {
                StringBuilder rules = new StringBuilder("<style type=\"text/css\">");
                for (int i = 0; i < classes.Count; i++) {
                    rules.Append(" .bmc" + i + " { " + classes[i] + " }");
                }
                html = rules + " </style>" + newLine + html;
            }

            DataObject data = new DataObject(DataFormats.Html, ClipboardHtml(html));
            if (settings.IncludeRtf) {
                data.SetData(DataFormats.Rtf, rtf);
            }
            Clipboard.SetDataObject(data, true);
            return html;
        }

        // A style attribute, or with EmbedStyles off the class of a rule in the style element.
        private string Style(string css) {
            css = css.Trim();
            if (css.Length == 0) {
                return "";
            } else if (Settings.Default.EmbedStyles) {
                return " style=\"" + css + "\"";
            }
            // A CSS string met again reuses its class, so identical spans share one rule.
            if (!classes.Contains(css)) {
                classes.Add(css);
            }
            return " class=\"bmc" + classes.IndexOf(css) + "\"";
        }

        private static void AppendText(StringBuilder html, StringBuilder text, int start, int end, bool wrapWords, int tabSize) {
            // Splits the range into runs of spaces and runs of other characters; the other
            // characters are HTML-encoded as they are.
            for (int i = start, j; i < end; i = j) {
                for (j = i; j < end && text[j] == ' '; j++) {
                }
                // Indexes cover the whole line, so the character before a run may belong to the
                // previous span.
                if (j > i) {
                    // A space that follows no other character of the line would be dropped.
                    html.Append(Tools.GetWhitespace(i > 0 && text[i - 1] != ' ', wrapWords, j - i, tabSize));
                } else {
                    for (; j < end && text[j] != ' '; j++) {
                    }
                    html.Append(Tools.HtmlEncode(text.ToString(i, j - i)));
                }
            }
        }

        private static void RemoveIndentation(List<Line> lines) {
            // Finds the fewest leading spaces over lines with any non-whitespace; tabs are already
            // spaces here. If every line is blank, indent stays int.MaxValue and each line is
            // simply emptied.
            int indent = int.MaxValue;
            foreach (Line line in lines) {
                string text = line.Text.ToString();
                if (text.Trim().Length > 0) {
                    indent = Math.Min(indent, text.Length - text.TrimStart(' ').Length);
                }
            }
            foreach (Line line in lines) {
                // Capped by the line length, so a short blank line loses all its spaces. For
                // example, indents of 8 and 4 remove 4 from each line.
                int remove = Math.Min(indent, line.Text.Length);
                line.Text.Remove(0, remove);
                line.Css.RemoveRange(0, remove);
            }
        }

        // Windows reads HTML from the clipboard only behind the CF_HTML header of offsets; the HTML
        // is all ASCII, so its characters count as bytes.
        private static string ClipboardHtml(string html) {
            const string header = "Version:0.9\r\nStartHTML:{0:D10}\r\nEndHTML:{1:D10}\r\nStartFragment:{2:D10}\r\nEndFragment:{3:D10}\r\n";
            const string before = "<html><body><!--StartFragment-->", after = "<!--EndFragment--></body></html>";
            // D10 pads every offset to ten digits, so the header formatted with zeros has the
            // length of the final one and marks where the HTML starts.
            int start = string.Format(header, 0, 0, 0, 0).Length;
            int end = start + before.Length + html.Length;
            return string.Format(header, start, end + after.Length, start + before.Length, end) + before + html + after;
        }

        // Reads the text of the RTF into lines, each character with the CSS of its colour and weight.
        private List<Line> ReadRtf(string rtf, int tabSize) {
            List<Line> lines = new List<Line>();
            // Holds the colour table's entries by index. An entry with no red, green or blue
            // words, such as an empty first one, is null.
            List<string> colors = new List<string>();
            Stack<State> groups = new Stack<State>();
            State state = new State();
            Line line = new Line();
            Encoding encoding = Encoding.GetEncoding(1252);
            int[] rgb = null;
            int unicodeSkip = 1, skip = 0;

            Action<char> append = c => {
                // Inside the colour table, characters are not text: each semicolon closes one
                // entry from the colour words read so far.
                if (state.ColorTable) {
                    if (c == ';') {
                        colors.Add(rgb == null ? null : new HtmlColor(rgb[0], rgb[1], rgb[2]).ToString());
                        rgb = null;
                    }
                } else if (skip > 0) {
                    skip--;
                } else {
                    // Colours the RTF leaves unset fall back to plain text's, and computing
                    // against plainText makes matching text produce empty CSS.
                    string css = new ColorItemStyle(state.Foreground ?? plainText.Foreground, state.Background ?? plainText.Background, state.Bold, plainText).ToCss();
                    // A tab reaches the next multiple of the tab size.
                    for (int n = c == '\t' ? tabSize - line.Text.Length % tabSize : 1; n > 0; n--) {
                        // With tab size 4 and 5 characters on the line, n starts at 3, so the next
                        // character lands at column 8.
                        line.Text.Append(c == '\t' ? ' ' : c);
                        line.Css.Add(css);
                    }
                }
            };
            // An index beyond the table gives null, which append treats as plain text's colour.
            Func<int, string> color = n => n < colors.Count ? colors[n] : null;

            for (int i = 0; i < rtf.Length; i++) {
                char c = rtf[i];
                if (c == '{') {
                    groups.Push(state);
                    // Each group works on a copy, so formatting set inside it is undone by the
                    // matching closing brace; a stray closing brace keeps the current state.
                    state = state.Copy();
                } else if (c == '}') {
                    state = groups.Count > 0 ? groups.Pop() : state;
                } else if (c == '\r' || c == '\n') {
                } else if (state.Skip) {
                    // An escaped brace in a skipped group must not end it.
                    i += c == '\\' ? 1 : 0;
                } else if (c != '\\') {
                    append(c);
                } else if (++i < rtf.Length && !char.IsLetter(rtf[i])) {
                    c = rtf[i];
                    if (c == '\'' && i + 2 < rtf.Length) {
                        append(encoding.GetString(new byte[] { Convert.ToByte(rtf.Substring(i + 1, 2), 16) })[0]);
                        i += 2;
                    } else if (c == '*') {
                        state.Skip = true;
                    } else if (c == '\\' || c == '{' || c == '}') {
                        append(c);
                    }
                } else {
                    // A control word is letters followed by an optional signed number; for
                    // example, \cf1 gives the word cf and the parameter 1.
                    int start = i;
                    while (i < rtf.Length && char.IsLetter(rtf[i])) {
                        i++;
                    }
                    string word = rtf.Substring(start, i - start);
                    start = i;
                    while (i < rtf.Length && (char.IsDigit(rtf[i]) || (i == start && rtf[i] == '-'))) {
                        i++;
                    }
                    // Tells \b apart from \b0, which would otherwise both parse as 0.
                    bool hasParameter = i > start;
                    int parameter = hasParameter ? int.Parse(rtf.Substring(start, i - start)) : 0;
                    // A space after a control word only ends it.
                    if (i >= rtf.Length || rtf[i] != ' ') {
                        // Steps back so the loop's increment lands on the next character; when a
                        // space follows, i stays on it and the increment skips it.
                        i--;
                    }

                    switch (word) {
                        case "par":
                        case "line":
                            // Each \par or \line closes a line, empty ones included, so blank
                            // lines survive.
                            lines.Add(line);
                            line = new Line();
                            break;
                        case "tab":
                            append('\t');
                            break;
                        case "u":
                            // The cast keeps the low 16 bits, so RTF's negative values for code
                            // units above 32767 map back to them.
                            append((char) parameter);
                            // Set after append, so only the fallback characters that follow are
                            // skipped.
                            skip = unicodeSkip;
                            break;
                        case "uc":
                            unicodeSkip = parameter;
                            break;
                        case "ansicpg":
                            encoding = Encoding.GetEncoding(parameter);
                            break;
                        case "cf":
                            state.Foreground = color(parameter);
                            break;
                        case "cb":
                        case "highlight":
                            state.Background = color(parameter);
                            break;
                        case "b":
                            state.Bold = !hasParameter || parameter != 0;
                            break;
                        case "colortbl":
                            // The flag lives in the group's state, so the table ends with its
                            // closing brace.
                            state.ColorTable = true;
                            break;
                        case "red":
                        case "green":
                        case "blue":
                            rgb = rgb ?? new int[3];
                            rgb[word == "red" ? 0 : word == "green" ? 1 : 2] = parameter;
                            break;
                        default:
                            // Other words are ignored, except the destinations listed. Padding
                            // with spaces stops a word from matching inside a longer one, and |=
                            // keeps a group skipped once it is marked.
                            state.Skip |= skippedDestinations.Contains(" " + word + " ");
                            break;
                    }
                }
            }
            // \par ends a line, so only a last line with text follows the last one.
            if (line.Text.Length > 0) {
                lines.Add(line);
            }
            return lines;
        }
    }
}
