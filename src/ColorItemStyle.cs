/*
 * Holds an editor colour style as CSS colour strings and writes it as CSS declarations. When it is
 * built on a base style, ToCss leaves out each declaration that equals the base's, so a style
 * identical to its base yields an empty string, which Copier takes as plain text.
 */
using EnvDTE;

namespace BlogMyCode {
    /// <summary>
    /// An editor colour style (foreground, background, bold) as CSS. One built on a base style
    /// states only what differs from that style.
    /// </summary>
    internal class ColorItemStyle {
        public readonly string Foreground;
        public readonly string Background;
        public readonly bool Bold;
        private readonly ColorItemStyle baseStyle;

        public ColorItemStyle(ColorableItems item)
            : this(item, null) {
        }

        public ColorItemStyle(ColorableItems item, ColorItemStyle baseStyle)
            : this(Tools.ConvertColor(item.Foreground).ToString(), Tools.ConvertColor(item.Background).ToString(), item.Bold, baseStyle) {
        }

        public ColorItemStyle(string foreground, string background, bool bold)
            : this(foreground, background, bold, null) {
        }

        public ColorItemStyle(string foreground, string background, bool bold, ColorItemStyle baseStyle) {
            Foreground = foreground;
            Background = background;
            Bold = bold;
            this.baseStyle = baseStyle;
        }

        public string ToCss() {
            string css = "";
            if (baseStyle == null || Foreground != baseStyle.Foreground) {
                css += "color: " + Foreground + "; ";
            }
            if (baseStyle == null || Background != baseStyle.Background) {
                css += "background-color: " + Background + "; ";
            }
            // With no base, not bold writes nothing and bold writes bold. Over a bold base, a
            // style that is not bold writes font-weight: normal.
            if (Bold != (baseStyle != null && baseStyle.Bold)) {
                css += Bold ? "font-weight: bold; " : "font-weight: normal; ";
            }
            return css.TrimEnd();
        }
    }
}
