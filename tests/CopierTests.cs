/*
 * Tests feed small RTF strings to Copier.CopyAsHtml and check the HTML it returns and places on
 * the clipboard. Every test shares Settings.Default, so the constructor resets it and each test
 * then changes only the settings it checks. The copier gets a black-on-white style and a second
 * #2b91af style, which is the colour the numbered-line case expects.
 */
using System.Windows.Forms;
using Xunit;

namespace BlogMyCode {
    // The rules of the HTML that Blog This posts: the RTF reading and each setting.
    public class CopierTests {
        /// <summary>
        /// Colour table entry 1 is #0000ff, so "if" turns blue. The four leading spaces and the
        /// tabs feed the indentation and tab cases.
        /// </summary>
        private const string Code = @"{\rtf1{\colortbl;\red0\green0\blue255;}    \cf1 if\cf0  (a)\par \tab b\tab c;\par}";
        private static readonly ColorItemStyle plain = new ColorItemStyle("#000000", "#ffffff", false);
        private readonly Copier copier = new Copier(plain, new ColorItemStyle("#2b91af", "#ffffff", false, plain));

        public CopierTests() {
            // Without this reset, a setting left by an earlier test would change this test's HTML.
            Settings.Default.Reset();
        }

        [Fact]
        public void ReadsTheTextColoursAndWeightOfTheRtf() {
            string html = copier.CopyAsHtml(@"{\rtf1\ansi{\fonttbl{\f0 Consolas;}}{\*\generator Riched20;}{\colortbl;\red163\green21\blue21;\red255\green255\blue0;}"
                + @"\cf1\'e9\\\{\}\u8364?\cf0\line{\b bold}\highlight2 lit\par}");
            Assert.Equal("<div style=\"font-family: Courier New; font-size: 10pt; color: #000000; background-color: #ffffff; white-space: nowrap;\">\r\n"
                + "<div><span style=\"color: #a31515;\">&#233;\\{}&#8364;</span></div>\r\n"
                + "<div><span style=\"font-weight: bold;\">bold</span><span style=\"background-color: #ffff00;\">lit</span></div>\r\n</div>", html);
        }

        [Theory]
        [InlineData("NumberLines", true, "<div><span style=\"color: #2b91af;\">&nbsp;9 </span><span style=\"color: #0000ff;\">if</span> (a)</div>")]
        [InlineData("WrapWords", false, "white-space: nowrap;")]
        [InlineData("EmbedStyles", false, "<style type=\"text/css\"> .bmc0 { color: #0000ff; }")]
        [InlineData("StripLineBreaks", false, "\n")]
        [InlineData("RemoveIndentation", false, "<div>&nbsp;&nbsp;&nbsp; <span")]
        public void EachSwitchChangesTheHtml(string setting, bool on, string expected) {
            // Numbering starts at 9, so the numbered line is expected to show 9.
            Settings.Default.NumberLinesFrom = 9;
            Settings.Default[setting] = on;
            Assert.Contains(expected, copier.CopyAsHtml(Code));
            // Flipping the setting shows that this fragment depends on it alone.
            Settings.Default[setting] = !on;
            Assert.DoesNotContain(expected, copier.CopyAsHtml(Code));
        }

        [Fact]
        public void TabsFontAndTheUsersStylesFollowTheSettings() {
            Settings settings = Settings.Default;
            settings.TabSize = 3;
            settings.FontList = "Consolas, Courier";
            settings.FontSize = 12;
            settings.FileStyle = "border: 1px;";
            settings.BlockStyle = "padding: 0;";
            settings.LineStyle = "margin: 0;";
            string html = copier.CopyAsHtml(Code);
            Assert.Contains("font-family: Consolas, Courier; font-size: 12pt;", html);
            Assert.Contains("white-space: nowrap; border: 1px;\">", html);
            Assert.Contains("<span style=\"color: #0000ff; padding: 0;\">if</span> (a)</div>", html);
            // With TabSize 3, "b" sits at column 0, so the tab pads two cells to column 3, written
            // as "&nbsp; ".
            Assert.Contains("<div style=\"margin: 0;\">b&nbsp; c;</div>", html);
            // With a tab size of 0, each tab becomes a single space.
            settings.TabSize = 0;
            Assert.Contains("b c;", copier.CopyAsHtml(Code));
        }

        [Fact]
        public void PutsTheHtmlOnTheClipboardWithTheRtfWhenAsked() {
            string html = copier.CopyAsHtml(Code);
            string data = (string) Clipboard.GetData(DataFormats.Html);
            // The CF_HTML header gives a 10-digit offset after "StartFragment:". The fragment at
            // that offset must equal the returned HTML.
            Assert.Equal(html, data.Substring(int.Parse(data.Substring(data.IndexOf("StartFragment:") + 14, 10)), html.Length));
            // RTF is absent because IncludeRtf is off after the reset.
            Assert.False(Clipboard.ContainsText(TextDataFormat.Rtf));
            Settings.Default.IncludeRtf = true;
            copier.CopyAsHtml(Code);
            Assert.Equal(Code, Clipboard.GetText(TextDataFormat.Rtf));
        }
    }
}
