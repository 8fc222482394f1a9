/*
 * Runs the add-in's commands end to end. Each test resets Settings.Default, loads Connect from the
 * test output folder into a Studio model and clicks commands through it, then moves to a fresh
 * temporary directory where posts are written under posts/. Modal dialogs are driven from a timer
 * started before the click. Tests run one at a time because they share Settings.Default, the
 * clipboard and the current directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EnvDTE;
using VisualStudio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BlogMyCode {
    // Each command of the add-in, run through Connect as the stand-in Visual Studio joins it.
    public class ConnectTests {
        /// <summary>
        /// Colour 1 is blue and colour 2 black. "int" takes colour 1 and " x = 1;" takes colour 2,
        /// which the tests expect without a span; the second line starts with a tab.
        /// </summary>
        public const string Rtf = @"{\rtf1\ansi{\fonttbl{\f0 Consolas;}}{\colortbl;\red0\green0\blue255;\red0\green0\blue0;}\cf1 int\cf2  x = 1;\par\tab return x;\par}";
        /// <summary>
        /// Each name is the add-in's class name joined to the command's name with a dot.
        /// </summary>
        public const string SettingsCommand = "BlogMyCode.Connect.BlogMyCode", BlogThis = "BlogMyCode.Connect.BlogMyCodeContext";
        private const vsCommandStatus enabled = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;

        public readonly Studio Studio = new Studio { ActiveDocument = new VisualStudio.Document { Rtf = Rtf, Line = 7 } };
        public readonly IDTCommandTarget Connect;

        public ConnectTests() {
            Settings.Default.Reset();
            Connect = Studio.Load(AppDomain.CurrentDomain.BaseDirectory);
            // Set after Load, which reads the base directory, so that each test reads back only
            // the posts it wrote.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }

        // Drives the dialog that the next call shows, from inside its modal loop.
        public static Timer OnDialog<T>(Action<T> drive) where T : Form {
            // A Windows Forms timer ticks on the UI thread, which the dialog's modal loop keeps
            // pumping. Stopping before drive makes it act once, and the caller disposes it with
            // using.
            Timer timer = new Timer { Interval = 50, Enabled = true };
            timer.Tick += (sender, e) => {
                // Only a visible form counts, so the timer waits until the dialog is shown.
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(open => open.Visible);
                if (form != null) {
                    timer.Stop();
                    drive(form);
                }
            };
            return timer;
        }

        public static T Find<T>(Form form, string name) where T : Control {
            // Searches nested controls too and fails unless exactly one control has the name.
            return (T) form.Controls.Find(name, true).Single();
        }

        public static string[] Posts() {
            // File names are timestamps, so sorting by name gives the order the posts were
            // written.
            return Directory.Exists("posts") ? Directory.GetFiles("posts").OrderBy(name => name).Select(File.ReadAllText).ToArray() : new string[0];
        }

        [Fact]
        public void SetupPutsTheCommandsOnTheLocalizedMenusAndASecondPassReplacesThem() {
            Studio german = new Studio(1031, "Extras", "Bearbeiten");
            // Setup runs a second time after Load's pass. The asserts expect one set of commands,
            // one entry on the Tools bar and Blog This right after Copy in the code window menu.
            german.Setup(german.Load(AppDomain.CurrentDomain.BaseDirectory));
            Assert.Equal(new[] { SettingsCommand, BlogThis }, german.Commands.List.Select(command => command.Name));
            Assert.Equal(new[] { "Blog My Code..." }, german.CommandBars.get_Item("Tools").List.Select(control => control.Caption));
            Assert.Equal(new[] { "Cu&t", "&Copy", "Blog This", "&Paste" }, german.CommandBars.get_Item("Code Window").List.Select(control => control.Caption));
        }

        [Fact]
        public void BlogThisIsHiddenWithoutDocumentDisabledWithoutSelectionAndEnabledWithOne() {
            Func<string, vsCommandStatus> status = command => {
                vsCommandStatus result = 0;
                object text = null;
                Connect.QueryStatus(command, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref result, ref text);
                return result;
            };
            Assert.Equal(enabled, status(BlogThis));
            // An empty selection leaves Blog This supported but disabled; with no document it is
            // unsupported, while the settings command stays enabled.
            Studio.ActiveDocument.Rtf = "";
            Assert.Equal(vsCommandStatus.vsCommandStatusSupported, status(BlogThis));
            Studio.ActiveDocument = null;
            Assert.Equal(vsCommandStatus.vsCommandStatusUnsupported, status(BlogThis));
            Assert.Equal(enabled, status(SettingsCommand));
        }

        [Fact]
        public void SettingsDialogSavesOnOkAndKeepsTheOldValuesOnCancel() {
            using (OnDialog<frmSettings>(form => {
                Find<TextBox>(form, "BlockStyle").Text = "color: red;\r\n\r\nfont-weight: bold";
                Find<TextBox>(form, "FontList").Text = "Consolas,, Courier ";
                Find<CheckBox>(form, "NumberLines").Checked = true;
                form.AcceptButton.PerformClick();
            })) {
                Studio.Click(Connect, SettingsCommand);
            }
            // Reload reads the stored values, showing that OK persisted them.
            Settings.Default.Reload();
            Assert.Equal("color: red; font-weight: bold;", Settings.Default.BlockStyle);
            Assert.Equal("Consolas, Courier", Settings.Default.FontList);
            Assert.True(Settings.Default.NumberLines);

            using (OnDialog<frmSettings>(form => {
                Find<TextBox>(form, "FontList").Text = "Arial";
                form.CancelButton.PerformClick();
            })) {
                Studio.Click(Connect, SettingsCommand);
            }
            Assert.Equal("Consolas, Courier", Settings.Default.FontList);
        }

        [Fact]
        public void BlogThisPostsTheTitleDescriptionAndColouredCodeThroughTheDescriptionForm() {
            // Cancel on the description form must write no post.
            using (OnDialog<frmBlogIt>(form => form.CancelButton.PerformClick())) {
                Studio.Click(Connect, BlogThis);
            }
            Assert.Empty(Posts());

            using (OnDialog<frmBlogIt>(form => {
                Find<TextBox>(form, "Title").Text = "Sums";
                Find<TextBox>(form, "Description").Text = "Adds <one>";
                form.AcceptButton.PerformClick();
            })) {
                Studio.Click(Connect, BlogThis);
            }
            string post = Posts().Single();
            // The title gets a prefix, and the description is HTML-encoded inside a paragraph.
            Assert.Contains("[BlogMyCode] Sums", post);
            Assert.Contains("<p>Adds &lt;one&gt;</p>", post);
            Assert.Contains("<div><span style=\"color: #0000ff;\">int</span> x = 1;</div>", post);
        }

        [Fact]
        public void BlogThisPostsStraightAwayWithoutTheDescriptionForm() {
            Settings.Default.ShowDescForm = false;
            // With no RTF on the clipboard before, there is none to put back.
            Clipboard.SetText("not RTF");
            Studio.Click(Connect, BlogThis);
            string post = Posts().Single();
            // Without the form, the post gets a default title.
            Assert.Contains("[BlogMyCode] Code Snippet", post);
            Assert.Contains("<div><span style=\"color: #0000ff;\">int</span> x = 1;</div>", post);
        }

        [Fact]
        public void BlogThisHandsOnTheEditorsLineTabSizeAndFontUnlessOverriddenAndPutsTheOldRtfBack() {
            Settings.Default.ShowDescForm = false;
            Settings.Default.NumberLines = true;
            Clipboard.SetText(@"{\rtf1 old}", TextDataFormat.Rtf);
            Studio.Click(Connect, BlogThis);
            // With SaveClipboard off, the RTF that was on the clipboard before the click is put
            // back.
            Assert.Equal(@"{\rtf1 old}", Clipboard.GetText(TextDataFormat.Rtf));

            Settings.Default.OverrideTabSize = Settings.Default.OverrideFontList = Settings.Default.SaveClipboard = true;
            Settings.Default.TabSize = 2;
            Settings.Default.FontList = "Courier";
            Studio.Click(Connect, BlogThis);
            Assert.NotEqual(@"{\rtf1 old}", Clipboard.GetText(TextDataFormat.Rtf));
            string[] posts = Posts();
            // The first post takes its font and size from the editor's properties, Consolas at 10
            // pt; the second takes the overridden font list but still the editor's size.
            Assert.Contains("font-family: Consolas; font-size: 10pt;", posts[0]);
            Assert.Contains(">7 </span><span style=\"color: #0000ff;\">int</span>", posts[0]);
            // The tab expands to the editor's 4 spaces here and to the overridden 2 in the second
            // post, shown as non-breaking spaces with a normal space last.
            Assert.Contains("</span>&nbsp;&nbsp;&nbsp; return", posts[0]);
            Assert.Contains("font-family: Courier; font-size: 10pt;", posts[1]);
            Assert.Contains("</span>&nbsp; return", posts[1]);
        }
    }
}
