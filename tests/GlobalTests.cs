/*
 * Tests the Global settings. Each setter raises StaticPropertyChanged only on a real change. Save
 * writes settings.json, creating a missing app-data folder, and Load reads it back. The AppData
 * collection keeps these tests from running alongside ProfileHandlerTests, which use the same
 * folder.
 */
using System.Collections.Generic;
using System.IO;
using Configuration;
using Xunit;

[Collection("AppData")]
public class GlobalTests
{
    [Fact]
    public void SettingRaisesStaticPropertyChangedOnceAndEqualValueNone()
    {
        var names = new List<string>();
        System.EventHandler<System.ComponentModel.PropertyChangedEventArgs> handler = (s, e) => names.Add(e.PropertyName);
        // The values are set before subscribing, so the first assignments below differ from the
        // current values and count as changes.
        Global.setting1 = 0;
        Global.setting3 = "";
        Global.StaticPropertyChanged += handler;
        try
        {
            Global.setting1 = 41;
            Global.setting1 = 41;
            Global.setting3 = "changed";
            Global.setting3 = "changed";
        }
        finally { Global.StaticPropertyChanged -= handler; }
        // The repeated assignments of 41 and "changed" add nothing, so exactly two names are
        // recorded.
        Assert.Equal(new[] { "setting1", "setting3" }, names);
    }

    [Fact]
    public void SaveMakesMissingFolderAndLoadRestoresWhatItWrote()
    {
        // A fresh machine: the app-data folder is moved aside for the test and put back after it.
        string aside = Paths.APP_DATA_DIR + ".aside";
        bool existed = Directory.Exists(Paths.APP_DATA_DIR);
        if (existed) Directory.Move(Paths.APP_DATA_DIR, aside);
        try
        {
            Global.setting2 = 7;
            Global.setting3 = "saved";
            Assert.True(Global.Save());
            Assert.True(File.Exists(Path.Combine(Paths.APP_DATA_DIR, "settings.json")));
            // Changing the values after saving shows that Load replaces them from the file.
            Global.setting2 = 8;
            Global.setting3 = "unsaved";
            Assert.True(Global.Load());
            Assert.Equal(7, Global.setting2);
            Assert.Equal("saved", Global.setting3);
        }
        finally
        {
            // When no folder existed beforehand, the one Save created is left in place.
            if (existed)
            {
                if (Directory.Exists(Paths.APP_DATA_DIR)) Directory.Delete(Paths.APP_DATA_DIR, true);
                Directory.Move(aside, Paths.APP_DATA_DIR);
            }
        }
    }
}
