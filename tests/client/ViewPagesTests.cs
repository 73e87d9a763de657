using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.client
{
    public class ViewPagesTests
    {
        // The live class loads its pages and pictures from view/ beside the program and calls
        // window.NAME(...) on them: each must be shipped in 003_FenneNex/view, and each NAME must be
        // defined by a page there or be a page function the C# side registers itself.
        [Fact]
        public void EveryPagePictureAndScriptFunctionTheLiveClassNamesIsInView()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Client.sln")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            string view = Path.Combine(root, "003_FenneNex", "view");
            string code = string.Concat(Directory.GetFiles(Path.Combine(root, "003_FenneNex", "src", "live"), "*.cs", SearchOption.AllDirectories)
                .Where(f => !f.EndsWith("LargeFileOssUtil.cs")).Select(File.ReadAllText));
            string pages = string.Concat(Directory.GetFiles(view).Select(File.ReadAllText));

            foreach (Match m in Regex.Matches(code, @"main_\w+\.html|image//[\w-]+\.png"))
                Assert.True(File.Exists(Path.Combine(view, m.Value.Replace("//", "/"))), m.Value);
            Func<string, bool> defined = name => pages.Contains("function " + name + "(")
                || Regex.IsMatch(code, "RegisterJSExtensionFunction\\(\\s*\"" + name + "\"");
            foreach (Match m in Regex.Matches(code, "\"window\\.(\\w+)\\("))
                Assert.True(defined(m.Groups[1].Value), m.Groups[1].Value);
            // and what a page's button calls (the sub-windows, the roll call) is there too
            foreach (Match m in Regex.Matches(pages, "onclick=\"([^\"]*)\""))
                foreach (Match call in Regex.Matches(m.Groups[1].Value, @"(\w+)\("))
                    Assert.True(defined(call.Groups[1].Value), call.Value);
        }
    }
}
