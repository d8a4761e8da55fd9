/*
 * Tests MyExtensions: StringToColor reads what ColorString writes and throws OverflowException for
 * a part of 256. IsFileLocked is true only while another handle holds the file unshared.
 */
using System;
using System.Drawing;
using System.IO;
using DS4Control;
using Xunit;

public class MyExtensionsTests
{
    [Fact]
    public void StringToColorReadsColorStringAndRejectsPartsOver255()
    {
        Assert.Equal(Color.FromArgb(255, 128, 0), MyExtensions.StringToColor(Color.FromArgb(255, 128, 0).ColorString()));
        Assert.Throws<OverflowException>(() => MyExtensions.StringToColor("{256,0,0}"));
    }

    [Fact]
    public void IsFileLockedOnlyWhileAnotherHandleHoldsTheFile()
    {
        string file = Path.GetTempFileName();
        using (File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
        {
            Assert.True(MyExtensions.IsFileLocked(file));
        }
        // Once the handle closes, and again once the file is gone, the check gives false.
        Assert.False(MyExtensions.IsFileLocked(file));
        File.Delete(file);
        Assert.False(MyExtensions.IsFileLocked(file));
    }
}
