/*
 * Three entries go to one temporary file to check the layout LogEntry writes and where the
 * authenticator comes from: the third argument, Unknown when there is none, or the base name of a
 * .auth file in the startup folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Aux_DS_META;
using Xunit;

public class META_Logger_Tests
{
    [Fact]
    public void LogEntry_Appends_The_Members_And_The_Authenticator_Or_Its_Fallbacks()
    {
        string log_path = Path.GetTempFileName();
        string auth_path = Path.Combine(Application.StartupPath, "tester.auth");
        new META_Logger(log_path).LogEntry("Query", new List<string> { "SELECT 1", "first" }, "alice");
        new META_Logger(log_path).LogEntry("Query", new List<string> { "second" });
        // Only the file's name matters, and the finally block removes it so later entries fall
        // back to Unknown.
        File.WriteAllText(auth_path, "");
        try
        {
            new META_Logger(log_path).LogEntry("Command", new List<string> { "third" });
        }
        finally
        {
            File.Delete(auth_path);
        }

        string log = File.ReadAllText(log_path);
        File.Delete(log_path);
        string n = Environment.NewLine;
        Assert.Contains("<Query>" + n + "<Member>SELECT 1</Member>" + n + "<Member>first</Member>" + n + "</Query>" + n + "<Authenticator>alice</Authenticator>", log);
        Assert.Contains("<Member>second</Member>" + n + "</Query>" + n + "<Authenticator>Unknown</Authenticator>", log);
        Assert.Contains("<Member>third</Member>" + n + "</Command>" + n + "<Authenticator>tester</Authenticator>", log);
    }
}
