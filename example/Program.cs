using System;
using Configuration;

namespace Example
{
    /// <summary>
    /// Does the host program's part: sets the settings from the arguments (setting1 setting2
    /// setting3), saves, loads and prints them.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            Global.setting1 = int.Parse(args[0]);
            Global.setting2 = int.Parse(args[1]);
            Global.setting3 = args[2];
            Global.Save();
            Global.Load();
            Console.WriteLine($"setting1={Global.setting1} setting2={Global.setting2} setting3={Global.setting3}");
        }
    }
}
