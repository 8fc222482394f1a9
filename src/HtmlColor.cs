namespace BlogMyCode {
    /// <summary>
    /// An RGB colour as HTML writes it, #rrggbb.
    /// </summary>
    internal class HtmlColor {
        private readonly int r, g, b;

        public HtmlColor(int r, int g, int b) {
            this.r = r;
            this.g = g;
            this.b = b;
        }

        public override string ToString() {
            return string.Format("#{0:x2}{1:x2}{2:x2}", r, g, b);
        }
    }
}
