// Stand-in for the blog writer's API, a desktop program that no registry serves. It opens a post
// as the writer would, by writing its title and HTML body into a new file in posts/ under the
// current directory, and prints the file's path.
using System;
using System.IO;
using System.Net;

namespace WindowsLive.Writer.Api {
    public class WriterApplication {
        public void BlogThisSnippet(string title, string imagePath, string html, string link, bool editable) {
            Directory.CreateDirectory("posts");
            string path = Path.GetFullPath(Path.Combine("posts", DateTime.Now.ToString("yyyyMMdd-HHmmss-fffffff") + ".html"));
            title = WebUtility.HtmlEncode(title);
            File.WriteAllText(path, "<html><head><title>" + title + "</title></head><body>\n<h1>" + title + "</h1>\n" + html + "\n</body></html>\n");
            Console.WriteLine("Post opened: " + path);
        }
    }
}
