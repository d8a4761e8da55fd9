/*
 * Tests ProfileHandler against real files in ProfileFolder. It covers finding a profile by name or
 * path, with or without the extension. It checks that the embedded template holds every node the
 * legacy export selects, and that bindings map application paths to profile names. Each test
 * writes uniquely named profiles and deletes them in finally.
 */
using System;
using System.IO;
using System.Xml;
using DS4Control;
using Xunit;

[Collection("AppData")]
public class ProfileHandlerTests
{
    /// <summary>
    /// Writes a profile with one application binding under a fresh name, "test-" followed by 32 hex
    /// digits, and returns that name without ".xml".
    /// </summary>
    static string WriteProfile(string application)
    {
        string name = "test-" + Guid.NewGuid().ToString("N");
        var document = new XmlDocument();
        document.SetXMLValue("/Profile/ApplicationBindings/Application[]", application);
        document.Save(Path.Combine(ProfileHandler.ProfileFolder, name + ".xml"));
        return name;
    }

    [Fact]
    public void LoadProfileFindsByNameWithOrWithoutExtensionAndByPath()
    {
        string name = WriteProfile("game.exe");
        try
        {
            string path = Path.Combine(ProfileHandler.ProfileFolder, name);
            // Both lookups append ".xml" only when the argument lacks it, so all four calls open
            // the same file.
            foreach (XmlDocument document in new[] { ProfileHandler.LoadProfile.GetByName(name), ProfileHandler.LoadProfile.GetByName(name + ".xml"), ProfileHandler.LoadProfile.GetByPath(path), ProfileHandler.LoadProfile.GetByPath(path + ".xml") })
            {
                Assert.Equal("game.exe", document.GetXMLValue("/Profile/ApplicationBindings/Application"));
            }
        }
        finally { File.Delete(Path.Combine(ProfileHandler.ProfileFolder, name + ".xml")); }
    }

    [Fact]
    public void GetDefaultHoldsEveryNodeTheExportSelects()
    {
        XmlDocument template = ProfileHandler.LoadProfile.GetDefault();
        foreach (string node in new[] { "flushHIDQueue", "idleDisconnectTimeout", "DisPrimaryColor", "DisSecondaryColor", "DisColorbarMode", "ChgPrimaryColor", "ChgSecondaryColor", "ChgColorbarMode", "ChdPrimaryColor", "ChdSecondaryColor", "ChdColorbarMode", "RumbleBoost", "touchSensitivity", "touchpadJitterCompensation", "lowerRCOn", "tapSensitivity", "doubleTap", "scrollSensitivity", "LeftTriggerMiddle", "RightTriggerMiddle", "ButtonMouseSensitivity" })
        {
            // Each node must sit directly under the ScpControl root element.
            Assert.NotNull(template.DocumentElement.SelectSingleNode("/ScpControl/" + node));
        }
    }

    [Fact]
    public void BuildAutoProfileSwitcherBindingsMapsEachPathToItsProfile()
    {
        // BuildAutoProfileSwitcherBindings scans every .xml file in the folder, so other profiles
        // present there do not stop these two paths from being found.
        string first = WriteProfile("/apps/first.exe");
        string second = WriteProfile("/apps/second.exe");
        try
        {
            ProfileHandler.BuildAutoProfileSwitcherBindings();
            Assert.Equal(first, ProfileHandler.AutoProfileSwitcherBindings["/apps/first.exe"]);
            Assert.Equal(second, ProfileHandler.AutoProfileSwitcherBindings["/apps/second.exe"]);
        }
        finally
        {
            File.Delete(Path.Combine(ProfileHandler.ProfileFolder, first + ".xml"));
            File.Delete(Path.Combine(ProfileHandler.ProfileFolder, second + ".xml"));
        }
    }
}
