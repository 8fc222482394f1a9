/*
 * Static helpers that turn editor text and colors into HTML fragments and hand the result to the
 * Writer API for posting. Colors come from OLE color values through a native call. Characters are
 * escaped to entities, and runs of spaces become a mix of non-breaking and ordinary spaces.
 * Semicolon- and comma-separated lists are normalized between a one-line form and a one-per-line
 * form. A nested AxHost subclass exists only to reach its protected picture conversion for command
 * icons.
 */
using System.Globalization;
using System.Text;
using WindowsLive.Writer.Api;

namespace BlogMyCode {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using stdole;
    using System.Runtime.InteropServices;

    internal static class Tools {
        // This is how we can get HMTL-compatible color values from the Visual Studio ColorableItems structures.
        [DllImport("olepro32.dll")]
        private static extern uint OleTranslateColor(uint oleColor, uint palette, ref uint refColor);

        /// <summary>
        /// OLE color values can name system colors, so OleTranslateColor resolves them to an RGB
        /// value first. The low byte is red, then green, then blue, so 0x00336699 gives r=0x99,
        /// g=0x66, b=0x33. A nonzero result code throws.
        /// </summary>
        public static HtmlColor ConvertColor(uint oleColor) {
            uint rgb = 0;
            int errorCode = (int) OleTranslateColor(oleColor, 0, ref rgb);
            if (errorCode != 0) {
                throw new Exception("OleTranslateColor failed.");
            }

            int r = (int) rgb & 0xff;
            int g = ((int) rgb >> 8) & 0xff;
            int b = ((int) rgb >> 16) & 0xff;

            return new HtmlColor(r, g, b);
        }

        // Return white space to show a certain number of spaces
        public static string GetWhitespace(bool allowLeadingSpace, bool wrapWords, int spaces, int tabSize) {
            // Emits spaces-1 characters and then one ordinary space, using an ordinary space at
            // each multiple of tabSize and &nbsp; everywhere else. With spaces=5 and tabSize=4,
            // positions 1 to 3 give &nbsp;, position 4 a space, and then the final space is added.
            // A single space becomes &nbsp; when a leading space is not allowed.
            if (spaces == 0) {
                return "";
            } else if (spaces == 1 && !allowLeadingSpace) {
                return "&nbsp;";
            } else {
                StringBuilder whitespace = new StringBuilder(spaces);
                for (int i = 1; i < spaces; i++) {
                    if (i % tabSize == 0) {
                        whitespace.Append(' ');
                    } else {
                        whitespace.Append("&nbsp;");
                    }
                }
                whitespace.Append(' ');
                return whitespace.ToString();
            }
        }

        /// <summary>
        /// Escapes each character through the char overload; for a surrogate pair, the i++ inside
        /// the call also skips the low half, so U+1F600 becomes "&amp;#128512;".
        /// </summary>
        public static string HtmlEncode(string value) {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < value.Length; i++) {
                // A character outside the basic plane is one entity, not one for each surrogate.
                if (Char.IsSurrogatePair(value, i)) {
                    builder.Append("&#" + Char.ConvertToUtf32(value, i++).ToString(NumberFormatInfo.InvariantInfo) + ";");
                } else {
                    builder.Append(Tools.HtmlEncode(value[i]));
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Printable ASCII passes through except the three markup characters. Other non-control
        /// characters become decimal entities, so é gives "&amp;#233;". Control characters,
        /// including tab and newline, become "?". A lone surrogate is not a control character, so
        /// it gets an entity for its own code unit.
        /// </summary>
        public static string HtmlEncode(char value) {
            switch (value) {
                case '<':
                    return "&lt;";
                case '>':
                    return "&gt;";
                case '&':
                    return "&amp;";
                default:
                    if (value >= ' ' && value <= '~') {
                        return value.ToString();
                    } else if (!Char.IsControl(value)) {
                        return "&#" + ((int) value).ToString(NumberFormatInfo.InvariantInfo) + ";";
                    } else {
                        return "?";
                    }
            }
        }

        /// <summary>
        /// Null passes through; otherwise blank entries are dropped and the rest are trimmed and
        /// joined with ", ", so " A,, B " becomes "A, B".
        /// </summary>
        public static string GetCleanFontList(string dirtyFontList) {
            if (dirtyFontList == null) {
                return null;
            }

            // Split into parts
            string[] fonts = dirtyFontList.Split(',');

            // Recombine, removing blank entries
            StringBuilder sb = new StringBuilder(dirtyFontList.Length);
            foreach (string font_ in fonts) {
                string font = font_.Trim();
                if (font.Length > 0) {
                    if (sb.Length > 0) {
                        sb.Append(", ");
                    }
                    sb.Append(font);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Line breaks become spaces, then each non-empty trimmed declaration is ended with ";" and
        /// the declarations are joined by one space: "color: red;\r\n;font-size: 9pt" gives "color:
        /// red; font-size: 9pt;".
        /// </summary>
        public static string GetCompactStyleList(string friendlyStyleList) {
            if (friendlyStyleList == null) {
                return null;
            }

            // Replace new lines with spaces
            friendlyStyleList = friendlyStyleList.Replace('\r', ' ');
            friendlyStyleList = friendlyStyleList.Replace('\n', ' ');

            // Split into parts
            string[] styles = friendlyStyleList.Split(';');

            // Recombine, removing blank entries
            StringBuilder sb = new StringBuilder(friendlyStyleList.Length);
            foreach (string style_ in styles) {
                string style = style_.Trim();
                if (style.Length > 0) {
                    if (sb.Length > 0) {
                        sb.Append(' ');
                    }
                    sb.Append(style);
                    sb.Append(';');
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The reverse layout puts each non-empty declaration on its own line ending in ";\r\n", so
        /// "color: red; font-size: 9pt;" gives "color: red;\r\nfont-size: 9pt;\r\n".
        /// </summary>
        public static string GetFriendlyStyleList(string compactStyleList) {
            if (compactStyleList == null) {
                return null;
            }

            // Replace new lines with spaces
            compactStyleList = compactStyleList.Replace('\r', ' ');
            compactStyleList = compactStyleList.Replace('\n', ' ');

            // Split into parts
            string[] styles = compactStyleList.Split(';');

            // Recombine, removing blank entries
            StringBuilder sb = new StringBuilder(compactStyleList.Length);
            foreach (string style_ in styles) {
                string style = style_.Trim();
                if (style.Length > 0) {
                    sb.Append(style);
                    sb.Append(";\r\n");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// GetIPictureDispFromPicture is a protected static member of AxHost, so this sealed
        /// subclass exposes it; the private constructor means no instance is ever made.
        /// </summary>
        public sealed class MyAxHost : AxHost {
            private MyAxHost()
                : base("59EE46BA-677D-4D20-BF10-8D8067CB8B33") {
            }

            public static IPictureDisp IPictureDisp(Image image) {
                return (IPictureDisp) AxHost.GetIPictureDispFromPicture(image);
            }
        }

        /// <summary>
        /// The title gets a fixed prefix, so "Code Snippet" is posted as "[BlogMyCode] Code
        /// Snippet".
        /// </summary>
        public static void PostToBlog(string title, string content) {
            var wa = new WriterApplication();
            wa.BlogThisSnippet("[BlogMyCode] "+title,null ,content , "", true);
        }
    }
}
