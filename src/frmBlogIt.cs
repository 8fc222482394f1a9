using System;
using System.Windows.Forms;

namespace BlogMyCode {
    /// <summary>
    /// The description form: asks for the post's title and description; Blog It posts them with
    /// the snippet, Cancel posts nothing.
    /// </summary>
    internal class frmBlogIt : Form {
        private readonly TextBox title = new TextBox { Name = "Title", Left = 100, Top = 10, Width = 380 };
        private readonly TextBox description = new TextBox { Name = "Description", Left = 100, Top = 40, Width = 380, Height = 120, Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Vertical };

        public string SnipContent { get; set; }

        public frmBlogIt() {
            Text = "Blog My Code";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(490, 205);

            Button blogIt = new Button { Text = "Blog It", DialogResult = DialogResult.OK, Left = 320, Top = 170 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 405, Top = 170 };
            // Each line of the description is encoded on its own, as line breaks are no text.
            blogIt.Click += (sender, e) => Tools.PostToBlog(title.Text, "<p>" + string.Join("<br />", Array.ConvertAll(description.Lines, Tools.HtmlEncode)) + "</p>" + SnipContent);
            Controls.AddRange(new Control[] { new Label { Text = "Title", Left = 10, Top = 13, Width = 85 }, title, new Label { Text = "Description", Left = 10, Top = 43, Width = 85 }, description, blogIt, cancel });
            AcceptButton = blogIt;
            CancelButton = cancel;
        }
    }
}
