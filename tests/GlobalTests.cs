using System.Collections.Generic;
using System.IO;
using Configuration;
using Xunit;

public class GlobalTests
{
    [Fact]
    public void SettingRaisesStaticPropertyChangedOnceAndEqualValueNone()
    {
        var names = new List<string>();
        System.EventHandler<System.ComponentModel.PropertyChangedEventArgs> handler = (s, e) => names.Add(e.PropertyName);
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
        Assert.Equal(new[] { "setting1", "setting3" }, names);
    }

    [Fact]
    public void LoadRestoresWhatSaveWrote()
    {
        Directory.CreateDirectory(Paths.APP_DATA_DIR);
        Global.setting2 = 7;
        Global.setting3 = "saved";
        Assert.True(Global.Save());
        Assert.True(File.Exists(Path.Combine(Paths.APP_DATA_DIR, "settings.json")));
        Global.setting2 = 8;
        Global.setting3 = "unsaved";
        Assert.True(Global.Load());
        Assert.Equal(7, Global.setting2);
        Assert.Equal("saved", Global.setting3);
    }
}
