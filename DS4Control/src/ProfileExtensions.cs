/*
 * Converts controller profiles between in-memory Profile objects, the program's own XML layout and
 * a legacy ScpControl-style XML layout, and ties WPF controls to profile values. SaveProfileToXML
 * builds a fresh document one path at a time. It waits briefly if another process holds the target
 * file open, writes the file into ProfileHandler.ProfileFolder and then asks ProfileHandler to
 * rebuild its auto-switch bindings. ExportProfileToXML fills in the default template from
 * ProfileHandler.LoadProfile.GetDefault instead. Colors travel as "{R,G,B}" text through
 * ColorString, and ProfileApplicationBinding holds the path, icon and display name of each
 * application tied to a profile.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using Newtonsoft.Json;
using DS4Library;
using DS4Windows;
using System.Threading;

namespace DS4Control
{
    /// <summary>
    /// One application linked to a profile; SaveProfileToXML writes only its Path, one entry per
    /// binding.
    /// </summary>
    public class ProfileApplicationBinding
    {
        /// <summary>
        /// Leaves Icon, Name and Path null; only the path constructor fills them in.
        /// </summary>
        public ProfileApplicationBinding() { }
        /// <summary>
        /// Reads the icon and version resource of the executable at path;
        /// FileVersionInfo.GetVersionInfo throws FileNotFoundException if the file does not exist.
        /// </summary>
        public ProfileApplicationBinding(string path)
        {
            Path = path;

            // The small icon is fetched once to test for null and again to use it, so the shell is
            // queried twice.
            if (ShellIcon.GetSmallIcon(path) != null)
            {
                var icon = ShellIcon.GetSmallIcon(path);
                // Converts the native icon handle into a WPF BitmapSource at its own size, so it
                // can be shown in XAML.
                Icon = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            else Icon = new BitmapImage();

            var VersionInfo = FileVersionInfo.GetVersionInfo(path);
            // Falls back to the bare file name when the version resource has no description, e.g.
            // "C:\Games\game.exe" with an empty FileDescription gives the Name "game".
            Name = string.IsNullOrWhiteSpace(VersionInfo.FileDescription) ? System.IO.Path.GetFileNameWithoutExtension(path) : VersionInfo.FileDescription;
        }

        public ImageSource Icon { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
    }

    /// <summary>
    /// Static helpers used as extension methods on Profile, System.Drawing.Color and WPF controls.
    /// </summary>
    public static class MyExtensions
    {

        /// <summary>
        /// Win32 error codes for "file in use by another process" and "region locked"; IsFileLocked
        /// compares these against the low 16 bits of an exception's HRESULT.
        /// </summary>
        private const int ERROR_SHARING_VIOLATION = 32;
        private const int ERROR_LOCK_VIOLATION = 33;
        /// <summary>
        /// Returns true only when the file exists and opening it exclusively fails with one of the
        /// two lock errors; a missing file or any other failure returns false.
        /// </summary>
        public static bool IsFileLocked(string file)
        {
            // Because the user could specify an incorrect path, use a try block.
            if (File.Exists(@file))
            {
                // Declared outside the try so the finally block can close a stream that did open.
                FileStream testStream = null;
                try
                {
                    // FileShare.None with ReadWrite access fails if any other handle has the file
                    // open, which is what makes this a lock probe.
                    testStream = File.Open(@file,
                    FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                }
                // If the access request results in an IOException with an error code
                // that indicates the file is locked, return true to the caller.
                catch (Exception ex)
                {
                    // Keeps the low 16 bits of the HRESULT, where a Win32 error sits; e.g.
                    // 0x80070020 & 0xFFFF gives 32, a sharing violation.
                    int iError = Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                    // Only IOException counts as a lock; UnauthorizedAccessException or any other
                    // error falls through to false.
                    if (ex is IOException)
                    {
                        if (iError == ERROR_SHARING_VIOLATION || iError == ERROR_LOCK_VIOLATION)
                            return true;
                    }
                }
                finally
                {
                    // Releases the probe handle at once so the check itself does not keep the file
                    // locked.
                    if (testStream != null) testStream.Close();
                }
            }
            // Reached for a missing file, a successful open, or a failure that is not one of the
            // two lock codes.
            return false;
        }


        /// <summary>
        /// Writes only red, green and blue, dropping alpha; e.g. R=255, G=128, B=0 gives
        /// "{255,128,0}". The tripled braces in the interpolated string produce one literal brace
        /// around each side.
        /// </summary>
        public static string ColorString(this System.Drawing.Color Color)
        {
            return $"{{{Color.R},{Color.G},{Color.B}}}";
        }

        /// <summary>
        /// Inverse of ColorString: "{255,128,0}" is trimmed to "255,128,0", split and parsed to
        /// bytes 255, 128 and 0.
        /// </summary>
        public static System.Drawing.Color StringToColor(string colorstring)
        {
            colorstring = colorstring.Trim('{', '}');
            // byte.Parse throws FormatException on non-numeric parts and OverflowException on
            // values above 255, so malformed text is not clamped.
            byte[] ColorValues = colorstring.Split(',').Select(h => byte.Parse(h)).ToArray();

            // Fewer than three parts throws IndexOutOfRangeException, extra parts are ignored, and
            // the resulting color is fully opaque.
            return System.Drawing.Color.FromArgb(ColorValues[0], ColorValues[1], ColorValues[2]);
        }

        /// <summary>
        /// Name is the file name without extension; the file always goes to
        /// ProfileHandler.ProfileFolder as Name + ".xml", replacing any existing copy.
        /// </summary>
        public static void SaveProfileToXML(this Profile Profile, string Name)
        {
            Trace.WriteLine("Saving");

            // Starts from an empty document, so settings not written below do not appear in the
            // saved file at all.
            var XML = new XmlDocument();


            XMLHelper.SetXMLValue(XML, "/Profile/General/FlushHIDQueue", Profile.FlushHIDQueue.ToString());
            XMLHelper.SetXMLValue(XML, "/Profile/General/IdleDisconnectTimout", Profile.IdleDisconnectTimout.ToString());
            // Fractional values are formatted with the invariant culture so the decimal point
            // stays a dot whatever the user's locale is, and the file reads back the same
            // anywhere.
            XMLHelper.SetXMLValue(XML, "/Profile/General/RumbleBoost", Profile.RumbleBoost.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/General/MixRumble", Profile.MixRumble.ToString());

            // Each of the three battery states (discharging, charging, charged) gets two colors in
            // "{R,G,B}" form plus a mode.
            XMLHelper.SetXMLValue(XML, "/Profile/LightBar/Discharging/ColorA", Profile.DisPrimaryColor.ColorString());
            XMLHelper.SetXMLValue(XML, "/Profile/LightBar/Discharging/ColorB", Profile.DisSecondaryColor.ColorString());
            XMLHelper.SetXMLValue(XML, "/Profile/LightBar/Discharging/Mode", Profile.DisColorbarMode.ToString());

            XMLHelper.SetXMLValue(XML, "/Profile/LightBar/Charging/ColorA", Profile.ChgPrimaryColor.ColorString());
            XMLHelper.SetXMLValue(XML, "/Profile/LightBar/Charging/ColorB", Profile.ChgSecondaryColor.ColorString());
            XMLHelper.SetXMLValue(XML, "/Profile/LightBar/Charging/Mode", Profile.ChgColorbarMode.ToString());

            XMLHelper.SetXMLValue(XML, "/Profile/LightBar/Charged/ColorA", Profile.ChdPrimaryColor.ColorString());
            XMLHelper.SetXMLValue(XML, "/Profile/LightBar/Charged/ColorB", Profile.ChdSecondaryColor.ColorString());
            XMLHelper.SetXMLValue(XML, "/Profile/LightBar/Charged/Mode", Profile.ChdColorbarMode.ToString());

            XMLHelper.SetXMLValue(XML, "/Profile/LightBar/Active", Profile.LightBarActive.ToString());

            XMLHelper.SetXMLValue(XML, "/Profile/Mouse/TouchpadEnabled", Profile.TouchpadEnabled.ToString());
            XMLHelper.SetXMLValue(XML, "/Profile/Mouse/ButtonForRightClick", Profile.ButtonForRightClick.ToString());
            // Several XML element names differ from the property names, e.g. TouchSensitivity is
            // stored as MovementSensitivity and TapSensitivity as DoubleClickSpeed.
            XMLHelper.SetXMLValue(XML, "/Profile/Mouse/MovementSensitivity", Profile.TouchSensitivity.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/Mouse/ScrollSpeed", Profile.ScrollSensitivity.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/Mouse/DoubleClickSpeed", Profile.TapSensitivity.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/Mouse/SwipeSensitivity", Profile.SwipeSensitivity.ToString(System.Globalization.CultureInfo.InvariantCulture));

            // Sticks carry curve, deadzone, sensitivity, offset and deadzone type; the trigger
            // blocks below have only the first three.
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/LeftStick/Curve", Profile.LeftStickCurve.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/LeftStick/Deadzone", Profile.LeftStickDeadzone.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/LeftStick/Sensitivity", Profile.LeftStickSensitivity.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/LeftStick/Offset", Profile.LeftStickOffset.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/LeftStick/DeadzoneType", Profile.LeftStickDeadzoneType.ToString());


            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/RightStick/Curve", Profile.RightStickCurve.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/RightStick/Deadzone", Profile.RightStickDeadzone.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/RightStick/Sensitivity", Profile.RightStickSensitivity.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/RightStick/Offset", Profile.RightStickOffset.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/RightStick/DeadzoneType", Profile.RightStickDeadzoneType.ToString());

            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/LeftTrigger/Curve", Profile.LeftTriggerCurve.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/LeftTrigger/Deadzone", Profile.LeftTriggerDeadzone.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/LeftTrigger/Sensitivity", Profile.LeftTriggerSensitivity.ToString(System.Globalization.CultureInfo.InvariantCulture));

            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/RightTrigger/Curve", Profile.RightTriggerCurve.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/RightTrigger/Deadzone", Profile.RightTriggerDeadzone.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/RightTrigger/Sensitivity", Profile.RightTriggerSensitivity.ToString(System.Globalization.CultureInfo.InvariantCulture));

            // The mapping chosen for each gyro axis goes under Mappings, while its tuning
            // (reverse, center, sensitivity) goes under AxisTuning.
            XMLHelper.SetXMLValue(XML, "/Profile/Mappings/SixAxis/GyroX", Profile.GyroXMapping.ToString());
            XMLHelper.SetXMLValue(XML, "/Profile/Mappings/SixAxis/GyroY", Profile.GyroYMapping.ToString());
            XMLHelper.SetXMLValue(XML, "/Profile/Mappings/SixAxis/GyroZ", Profile.GyroZMapping.ToString());

            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/GyroX/Reverse", Profile.GyroXReverse.ToString());
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/GyroY/Reverse", Profile.GyroYReverse.ToString());
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/GyroZ/Reverse", Profile.GyroZReverse.ToString());

            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/GyroX/Center", Profile.GyroXCenter.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/GyroY/Center", Profile.GyroYCenter.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/GyroZ/Center", Profile.GyroZCenter.ToString(System.Globalization.CultureInfo.InvariantCulture));

            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/GyroX/Sensitivity", Profile.GyroXSensitivity.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/GyroY/Sensitivity", Profile.GyroYSensitivity.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/GyroZ/Sensitivity", Profile.GyroZSensitivity.ToString(System.Globalization.CultureInfo.InvariantCulture));

            // Similar to gyro settings but for accelerometer instead.
            XMLHelper.SetXMLValue(XML, "/Profile/Mappings/SixAxis/AccelX", Profile.AccelXMapping.ToString());
            XMLHelper.SetXMLValue(XML, "/Profile/Mappings/SixAxis/AccelY", Profile.AccelYMapping.ToString());
            XMLHelper.SetXMLValue(XML, "/Profile/Mappings/SixAxis/AccelZ", Profile.AccelZMapping.ToString());

            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/AccelX/Reverse", Profile.AccelXReverse.ToString());
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/AccelY/Reverse", Profile.AccelYReverse.ToString());
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/AccelZ/Reverse", Profile.AccelZReverse.ToString());

            // Unlike the gyro axes, no center value is written for the accelerometer axes.
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/AccelX/Sensitivity", Profile.AccelXSensitivity.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/AccelY/Sensitivity", Profile.AccelYSensitivity.ToString(System.Globalization.CultureInfo.InvariantCulture));
            XMLHelper.SetXMLValue(XML, "/Profile/AxisTuning/AccelZ/Sensitivity", Profile.AccelZSensitivity.ToString(System.Globalization.CultureInfo.InvariantCulture));

            XMLHelper.SetXMLValue(XML, "/Profile/Mappings/SixAxis/JitterCompensation", Profile.SixAxisJitterCompensation.ToString());

            XMLHelper.SetXMLValue(XML, "/Profile/General/EnableXInputMapping", Profile.EnableXInputMapping.ToString());

            // One element per remapped button, named after the controller button and holding the
            // target Xbox 360 control.
            foreach (KeyValuePair<DS4Controls, X360Controls> item in Profile.customMapButtons)
            {
                // The element name comes from the enum value's text, so renaming an enum member
                // changes the saved element name.
                XMLHelper.SetXMLValue(XML, $"/Profile/Mappings/Buttons/{item.Key}", item.Value.ToString());
            }

            // Key mappings store the numeric key code as text.
            foreach (KeyValuePair<DS4Controls, ushort> item in Profile.customMapKeys)
            {
                XMLHelper.SetXMLValue(XML, $"/Profile/Mappings/Keys/{item.Key}", item.Value.ToString());
                // When a key type is set for this button, an attribute named after that type is
                // added with the value "True".
                if (Profile.customMapKeyTypes.Keys.Contains(item.Key))
                {
                    XMLHelper.SetXMLAttributeValue(XML, $"/Profile/Mappings/Keys/{item.Key}", Profile.customMapKeyTypes[item.Key].ToString(), true.ToString());
                }
            }

            // Each mapped control keeps its value plus ActionType and FunctionType attributes.
            foreach (KeyValuePair<DS4Controls, DS4Windows.Macros.keyEvent> item in Profile.Mappings)
            {
                // Null entries are skipped, so no element is written for them.
                if (item.Value != null)
                {
                    XMLHelper.SetXMLValue(XML, $"/Profile/Mappings/Controls/{item.Key}", item.Value.Value.ToString());
                    XMLHelper.SetXMLAttributeValue(XML, $"/Profile/Mappings/Controls/{item.Key}", "ActionType", item.Value.ActionType.ToString());
                    XMLHelper.SetXMLAttributeValue(XML, $"/Profile/Mappings/Controls/{item.Key}", "FunctionType", item.Value.FunctionType.ToString());
                }
            }

            // Written with a null value so that a Macros node exists for the SelectSingleNode call
            // inside the loop to find.
            XMLHelper.SetXMLValue(XML, $"/Profile/Mappings/Macros", null);

            // Macros with no commands or no triggers are left out of the file.
            foreach (var Macro in Profile.MacrosList)
            {
                if (Macro.Commands.Count > 0 && Macro.Triggers.Count > 0)
                {
                    // Starts as null; concatenating onto null in C# behaves like starting from an
                    // empty string.
                    string Commands = null;

                    // All commands are joined with no separator, so toKeyString output must be
                    // self-delimiting for the text to be split again.
                    foreach (var Stroke in Macro.Commands) { Commands += Stroke.toKeyString(); }

                    var Node = XML.CreateElement("Macro");

                    // Relies on the Macros node existing; SelectSingleNode returning null here
                    // would throw.
                    Node = XML.SelectSingleNode("/Profile/Mappings/Macros").AppendChild(Node) as XmlElement;
                    // Triggers and exclusions are stored as comma-separated lists in attributes.
                    Node.SetAttribute("trigger", string.Join(",", Macro.Triggers));
                    Node.SetAttribute("exclude", string.Join(",", Macro.Exclude));
                    // The strict attribute is written only when true, so its absence stands for
                    // false.
                    if (Macro.StrictTriggering)
                    {
                        Node.SetAttribute("strict", Macro.StrictTriggering.ToString());
                    }

                    Node.InnerText = Commands;
                }
            }

            foreach (var Application in Profile.ProfileApplicationBindings)
            {
                // One call per bound application, storing only its path.
                XMLHelper.SetXMLValue(XML, "/Profile/ApplicationBindings/Application[]", Application.Path);
            }

            // The lock wait runs only when a previous copy of the profile exists on disk.
            if (File.Exists(Path.Combine(ProfileHandler.ProfileFolder, Name + ".xml")))
            {
                try
                {
                    var counter = 0;

                    // Polls the lock every 500 ms; counter reaches 11 on the eleventh locked check
                    // and then throws, so the wait lasts about 5.5 seconds at most.
                    while (IsFileLocked(Path.Combine(ProfileHandler.ProfileFolder, Name + ".xml")))
                    {
                        counter++;

                        Thread.Sleep(500);
                        // Pumps the Windows Forms message queue between sleeps so the calling UI
                        // thread keeps handling events during the wait.
                        System.Windows.Forms.Application.DoEvents();

                        if (counter > 10)
                        {
                            throw new FileLockedException();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The timeout is logged as an error; any other exception is discarded without
                    // a trace.
                    if (ex is FileLockedException) Trace.TraceError(ex.Message);
                }
            }

            // Runs whether the wait ended normally or timed out, so a file still locked at this
            // point makes Save throw to the caller.
            XML.Save(Path.Combine(ProfileHandler.ProfileFolder, Name + ".xml"));
            // Called after the save, so it runs once the new file is on disk.
            ProfileHandler.BuildAutoProfileSwitcherBindings();


        }

        /// <summary>
        /// Writes the profile in the legacy ScpControl layout to SavePath, starting from the
        /// default template.
        /// </summary>
        public static void ExportProfileToXML(this Profile Profile, string SavePath)
        {
            // Every element targeted below must already exist in this template, because
            // SelectSingleNode returns null for a missing path and setting InnerText on it throws.
            var LegacyXML = ProfileHandler.LoadProfile.GetDefault();

            // These values use the current culture's ToString, unlike the invariant formatting in
            // SaveProfileToXML.
            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl/flushHIDQueue").InnerText = Profile.FlushHIDQueue.ToString();
            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl/idleDisconnectTimeout").InnerText = Profile.IdleDisconnectTimout.ToString();

            // Called as a static method instead of an extension, with the same "{R,G,B}" output.
            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl/DisPrimaryColor").InnerText = ColorString(Profile.DisPrimaryColor);
            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl/DisSecondaryColor").InnerText = ColorString(Profile.DisSecondaryColor);
            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl/DisColorbarMode").InnerText = Profile.DisColorbarMode.ToString();

            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl/ChgPrimaryColor").InnerText = ColorString(Profile.ChgPrimaryColor);
            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl/ChgSecondaryColor").InnerText = ColorString(Profile.ChgSecondaryColor);
            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl/ChgColorbarMode").InnerText = Profile.ChgColorbarMode.ToString();

            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl/ChdPrimaryColor").InnerText = ColorString(Profile.ChdPrimaryColor);
            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl/ChdSecondaryColor").InnerText = ColorString(Profile.ChdSecondaryColor);
            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl/ChdColorbarMode").InnerText = Profile.ChdColorbarMode.ToString();

            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl/RumbleBoost").InnerText = Profile.RumbleBoost.ToString();
            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl/touchSensitivity").InnerText = Profile.TouchSensitivity.ToString();
            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl/touchpadJitterCompensation").InnerText = Profile.TouchpadJitterCompensation.ToString();
            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl/lowerRCOn").InnerText = Profile.LowerRightClick.ToString();
            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl/tapSensitivity").InnerText = Profile.TapSensitivity.ToString();
            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl/doubleTap").InnerText = Profile.DoubleTap.ToString();
            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl/scrollSensitivity").InnerText = Profile.ScrollSensitivity.ToString();

            // The profile's trigger center values are stored under the legacy names
            // LeftTriggerMiddle and RightTriggerMiddle.
            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl/LeftTriggerMiddle").InnerText = Profile.LeftTriggerCenter.ToString();

            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl/RightTriggerMiddle").InnerText = Profile.RightTriggerCenter.ToString();

            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl/ButtonMouseSensitivity").InnerText = Profile.ButtonMouseSensitivity.ToString();

            // Each of these element nodes gets one child per custom mapping, named after the
            // control and holding the value. Only those with children are appended beneath Control.
            XmlNode newControl = LegacyXML.CreateNode(XmlNodeType.Element, "Control", null);
            // Keys hold numeric key codes, KeyType holds the key type for each button, and Button
            // holds the Xbox 360 control each button maps to.
            XmlNode newKey = LegacyXML.CreateNode(XmlNodeType.Element, "Key", null);
            XmlNode newKeyType = LegacyXML.CreateNode(XmlNodeType.Element, "KeyType", null);
            XmlNode newButton = LegacyXML.CreateNode(XmlNodeType.Element, "Button", null);

            // Each entry becomes an element named after the controller button, with the mapped
            // value as its text.
            foreach (KeyValuePair<DS4Controls, X360Controls> item in Profile.customMapButtons) { newButton.AppendChild(LegacyXML.CreateElement(item.Key.ToString())).InnerText = item.Value.ToString(); }
            foreach (KeyValuePair<DS4Controls, ushort> item in Profile.customMapKeys) { newKey.AppendChild(LegacyXML.CreateElement(item.Key.ToString())).InnerText = item.Value.ToString(); }
            foreach (KeyValuePair<DS4Controls, DS4KeyType> item in Profile.customMapKeyTypes) { newKeyType.AppendChild(LegacyXML.CreateElement(item.Key.ToString())).InnerText = item.Value.ToString(); }

            // Control is attached under ScpControl before the group checks, so it is placed in the
            // document even when it ends up empty.
            LegacyXML.DocumentElement.SelectSingleNode("/ScpControl").AppendChild(newControl);

            // Empty groups are left out, so a profile with no key types writes no KeyType element.
            if (newButton.HasChildNodes) { newControl.AppendChild(newButton); }
            if (newKey.HasChildNodes) { newControl.AppendChild(newKey); }
            if (newKeyType.HasChildNodes) { newControl.AppendChild(newKeyType); }
            LegacyXML.AppendChild(LegacyXML.DocumentElement.SelectSingleNode("/ScpControl"));
            if (newControl.HasChildNodes) { LegacyXML.DocumentElement.SelectSingleNode("/ScpControl").AppendChild(newControl); }

            // Overwrites any existing file at SavePath.
            LegacyXML.Save(SavePath);
        }

        /// <summary>
        /// Sets the control from the current profile value, then subscribes handlers that push
        /// later edits back through SetProfileObject. The initial value is assigned before
        /// subscribing, so it does not call the setter itself. Each call adds new handlers, so
        /// binding one control twice makes every change reach the setter twice. A control matching
        /// none of the types below is left untouched.
        /// </summary>
        public static void BindToProfileValue(this object Control, object GetProfileObject, Action<object> SetProfileObject, Action<object> SetSecondaryProfileObject = null)
        {
            // Checked and Unchecked both pass the nullable IsChecked, so the setter receives a
            // boxed true or false.
            if (Control is CheckBox)
            {
                (Control as CheckBox).IsChecked = (bool)GetProfileObject;
                (Control as CheckBox).Checked += (s, e) => { SetProfileObject((Control as CheckBox).IsChecked); };
                (Control as CheckBox).Unchecked += (s, e) => { SetProfileObject((Control as CheckBox).IsChecked); };
            }
            // GetProfileObject must be a string or null, otherwise the cast throws; the optional
            // second setter receives the TextBox's Tag on each text change.
            if (Control is TextBox)
            {
                (Control as TextBox).Text = (string)GetProfileObject;
                (Control as TextBox).TextChanged += (s, e) =>
                {
                    // Fires on every keystroke, so the setter sees partial text as well as the
                    // finished value.
                    SetProfileObject((Control as TextBox).Text);
                    if (SetSecondaryProfileObject != null)
                    {
                        SetSecondaryProfileObject((Control as TextBox).Tag);
                    }
                };
            }
            // Sets Text to the value's string form; if SelectedItem is null when the selection
            // changes, the handler throws.
            if (Control is ComboBox)
            {
                (Control as ComboBox).Text = GetProfileObject.ToString();
                (Control as ComboBox).SelectionChanged += (s, e) => { SetProfileObject((Control as ComboBox).SelectedItem.ToString()); };
            }

            // RadioButtons in a group share one setting, and the button whose Tag text equals the
            // stored string is checked; it is never unchecked here. The setter receives IsChecked,
            // not the Tag.
            if (Control is RadioButton)
            {
                if ((string)GetProfileObject == (Control as RadioButton).Tag.ToString()) { (Control as RadioButton).IsChecked = true; }
                (Control as RadioButton).Checked += (s, e) => { SetProfileObject((Control as RadioButton).IsChecked); };
                (Control as RadioButton).Unchecked += (s, e) => { SetProfileObject((Control as RadioButton).IsChecked); };
            }
            if (Control is Slider)
            {
                (Control as Slider).Value = Convert.ToDouble(GetProfileObject);
                (Control as Slider).ValueChanged += (s, e) => { SetProfileObject((Control as Slider).Value); };
            }
            // Converts the System.Drawing.Color to a WPF color without alpha; the setter receives
            // the value passed to the SelectedColorChanged handler.
            if (Control is DropDownCustomColorPicker.CustomColorPicker)
            {
                (Control as DropDownCustomColorPicker.CustomColorPicker).SelectedColor = System.Windows.Media.Color.FromRgb(((System.Drawing.Color)GetProfileObject).R, ((System.Drawing.Color)GetProfileObject).G, ((System.Drawing.Color)GetProfileObject).B);
                (Control as DropDownCustomColorPicker.CustomColorPicker).SelectedColorChanged += e => { SetProfileObject(e); };
            }
        }


        /// <summary>
        /// Overload for Border used as a color swatch: the background is filled from the profile
        /// color.
        /// </summary>
        public static void BindToProfileValue(this Border Control, System.Drawing.Color GetProfileObject, Action<object> SetProfileObject, Action<object> SetSecondaryProfileObject = null)
        {
            Control.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(GetProfileObject.R, GetProfileObject.G, GetProfileObject.B));
            // LayoutUpdated is raised after layout passes anywhere in the visual tree, so the
            // setter can run many times with the same SolidColorBrush rather than a
            // System.Drawing.Color.
            Control.LayoutUpdated += (s, e) => { SetProfileObject(Control.Background); };
        }

    }

    /// <summary>
    /// Thrown by SaveProfileToXML when the profile file stays locked past its wait limit, and
    /// caught there to log the error.
    /// </summary>
    public class FileLockedException : Exception
    {
        /// <summary>
        /// No message is supplied, so Message is the default text that Exception generates.
        /// </summary>
        public FileLockedException() { }

    }


}
