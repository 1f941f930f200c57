/*
 * Checks that every message key named literally in the window code has non-empty text in the
 * current UI culture.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Qualero.LineGene.Tests
{
    public class I18nHelperTests
    {
        [Fact]
        public void EveryKeyTheWindowsNameHasAMessage()
        {
            DirectoryInfo root = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test output directory to the folder holding the solution file, to
            // reach the src tree.
            while (!File.Exists(Path.Combine(root.FullName, "LineGene.slnx")))
            {
                root = root.Parent;
            }
            // Only string literals passed directly to GetMessage are found. Keys built at run time
            // or passed in variables are not checked.
            string[] keys = Directory.GetFiles(Path.Combine(root.FullName, "src"), "*.cs", SearchOption.AllDirectories)
                .SelectMany(file => Regex.Matches(File.ReadAllText(file), "GetMessage\\(\"([^\"]+)\"\\)").Select(m => m.Groups[1].Value))
                .Distinct().ToArray();
            Assert.Contains("ChangePasswordWindow.WrongOldPassword", keys);
            // The key is passed as the assertion's message, so a failure names the missing entry.
            Assert.All(keys, key => Assert.False(string.IsNullOrEmpty(I18nHelper.GetMessage(key)), key));
            // Update_Click tells a locked or disabled row by comparing its text with YES.
            Assert.NotEqual(I18nHelper.GetMessage("UserManagementWindow.YES"), I18nHelper.GetMessage("UserManagementWindow.NO"));
        }
    }
}
