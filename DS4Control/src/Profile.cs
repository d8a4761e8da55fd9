/*
 * Holds one controller profile and builds it from an XML document. The XmlDocument constructor
 * does all of the reading. The other constructors only pick the document and the name: a path with
 * a directory part is loaded by path, a bare name is loaded by name, and the name defaults to the
 * file name without its extension. Each setting is read through XMLHelper with a default string,
 * then parsed, mostly with invariant culture. A loop over every DS4Controls value then fills the
 * per-control mapping dictionaries, and application paths and macro nodes are turned into bindings
 * and macros. Only the macro step is guarded, so a bad value anywhere earlier throws out of the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DS4Windows;

namespace DS4Control
{
    /// <summary>
    /// The only properties with logic are the six Color wrappers, which split colours into integer
    /// channels. Every other property is a plain auto-property with no validation, so any value can
    /// be assigned after construction.
    /// </summary>
    public class Profile
    {
        public string Name { get; set; }
        /// <summary>
        /// These channels back the colours read from /Profile/LightBar/Discharging/ColorA and
        /// ColorB. They are plain ints with no clamping, so a value outside 0–255 assigned directly
        /// makes the matching Color getter throw.
        /// </summary>
        public int DisPrimaryColorR { get; set; }
        public int DisPrimaryColorG { get; set; }
        public int DisPrimaryColorB { get; set; }
        public int DisSecondaryColorR { get; set; }
        public int DisSecondaryColorG { get; set; }
        public int DisSecondaryColorB { get; set; }
        /// <summary>
        /// The getter rebuilds an opaque colour from the three channels. The setter keeps only R, G
        /// and B, so alpha is lost: assigning Color.FromArgb(128, 10, 20, 30) stores 10, 20 and 30,
        /// and reading it back gives alpha 255.
        /// </summary>
        public Color DisPrimaryColor
        {
            get
            {
                return Color.FromArgb(DisPrimaryColorR, DisPrimaryColorG, DisPrimaryColorB);
            } set
            {
                DisPrimaryColorR = value.R;
                DisPrimaryColorG = value.G;
                DisPrimaryColorB = value.B;
            }
        }
        /// <summary>
        /// Works the same way as DisPrimaryColor, over the secondary Dis channels.
        /// </summary>
        public Color DisSecondaryColor
        {
            get
            {
                return Color.FromArgb(DisSecondaryColorR, DisSecondaryColorG, DisSecondaryColorB);
            } set
            {
                DisSecondaryColorR = value.R;
                DisSecondaryColorG = value.G;
                DisSecondaryColorB = value.B;
            }
        }
        /// <summary>
        /// Parsed ignoring case from the Discharging Mode element, with Battery as the default
        /// string.
        /// </summary>
        public ColorBarMode DisColorbarMode { get; set; }


        /// <summary>
        /// These channels back the /Profile/LightBar/Charging colours. Like the Discharging set,
        /// they default to green (0, 255, 0) for ColorA and red for ColorB.
        /// </summary>
        public int ChgPrimaryColorR { get; set; }
        public int ChgPrimaryColorG { get; set; }
        public int ChgPrimaryColorB { get; set; }
        public int ChgSecondaryColorR { get; set; }
        public int ChgSecondaryColorG { get; set; }
        public int ChgSecondaryColorB { get; set; }
        /// <summary>
        /// Uses the same channel round trip as DisPrimaryColor, so alpha is dropped on set and
        /// comes back as 255 on get.
        /// </summary>
        public Color ChgPrimaryColor
        {
            get
            {
                return Color.FromArgb(ChgPrimaryColorR, ChgPrimaryColorG, ChgPrimaryColorB);
            } set
            {
                ChgPrimaryColorR = value.R;
                ChgPrimaryColorG = value.G;
                ChgPrimaryColorB = value.B;
            }
        }
        /// <summary>
        /// Uses the same channel round trip as DisPrimaryColor, over the secondary Chg channels.
        /// </summary>
        public Color ChgSecondaryColor
        {
            get
            {
                return Color.FromArgb(ChgSecondaryColorR, ChgSecondaryColorG, ChgSecondaryColorB);
            } set
            {
                ChgSecondaryColorR = value.R;
                ChgSecondaryColorG = value.G;
                ChgSecondaryColorB = value.B;
            }
        }
        public ColorBarMode ChgColorbarMode { get; set; }


        /// <summary>
        /// These channels back /Profile/LightBar/Charged, where both colours default to blue.
        /// </summary>
        public int ChdPrimaryColorR { get; set; }
        public int ChdPrimaryColorG { get; set; }
        public int ChdPrimaryColorB { get; set; }
        public int ChdSecondaryColorR { get; set; }
        public int ChdSecondaryColorG { get; set; }
        public int ChdSecondaryColorB { get; set; }
        /// <summary>
        /// Read from /Profile/LightBar/Active, with true as the default string.
        /// </summary>
        public bool LightBarActive { get; set; }
        /// <summary>
        /// Uses the same channel round trip as DisPrimaryColor, so any alpha assigned here is
        /// discarded.
        /// </summary>
        public Color ChdPrimaryColor
        {
            get
            {
                return Color.FromArgb(ChdPrimaryColorR, ChdPrimaryColorG, ChdPrimaryColorB);
            } set
            {
                ChdPrimaryColorR = value.R;
                ChdPrimaryColorG = value.G;
                ChdPrimaryColorB = value.B;
            }
        }
        /// <summary>
        /// Uses the same channel round trip as DisPrimaryColor, over the secondary Chd channels.
        /// </summary>
        public Color ChdSecondaryColor
        {
            get
            {
                return Color.FromArgb(ChdSecondaryColorR, ChdSecondaryColorG, ChdSecondaryColorB);
            } set
            {
                ChdSecondaryColorR = value.R;
                ChdSecondaryColorG = value.G;
                ChdSecondaryColorB = value.B;
            }
        }
        /// <summary>
        /// Parsed ignoring case, with Heartbeat as the default string, unlike the other two bar
        /// modes, which use Battery.
        /// </summary>
        public ColorBarMode ChdColorbarMode { get; set; }

        public bool FlushHIDQueue { get; set; }
        /// <summary>
        /// Parsed with invariant culture, with 0 as the default string. The XML element uses this
        /// same spelling, so renaming either one means changing the other and any saved files.
        /// </summary>
        public int IdleDisconnectTimout { get; set; }
        /// <summary>
        /// Read from /Profile/General/RumbleBoost, with 100 as the default string.
        /// </summary>
        public int RumbleBoost { get; set; }
        public bool MixRumble { get; set; }

        /// <summary>
        /// Loaded from the MovementSensitivity element, not from an element with this name. In the
        /// same way, ScrollSensitivity comes from ScrollSpeed and TapSensitivity comes from
        /// DoubleClickSpeed.
        /// </summary>
        public int TouchSensitivity { get; set; }
        public bool TouchpadJitterCompensation { get; set; }
        public bool LowerRightClick { get; set; }
        public int TapSensitivity { get; set; }
        public bool DoubleTap { get; set; }
        public int ScrollSensitivity { get; set; }
        public int SwipeSensitivity { get; set; }
        public decimal LeftTriggerCenter { get; set; }
        public decimal RightTriggerCenter { get; set; }
        public int ButtonMouseSensitivity { get; set; }

        /// <summary>
        /// Stick and trigger tuning values are decimals parsed with invariant culture. Curve and
        /// deadzone default to 0 and sensitivity defaults to 1.
        /// </summary>
        public decimal LeftStickCurve { get; set; }
        public decimal LeftStickDeadzone { get; set; }
        public decimal LeftStickSensitivity { get; set; }
        /// <summary>
        /// Offset is a double, unlike the decimal tuning values beside it, and its default string
        /// is 0.0.
        /// </summary>
        public double LeftStickOffset { get; set; }
        /// <summary>
        /// The deadzone shape is parsed ignoring case, with Axial as the default string.
        /// </summary>
        public DeadzoneType LeftStickDeadzoneType { get; set; }

        public decimal RightStickCurve { get; set; }
        public decimal RightStickDeadzone { get; set; }
        public decimal RightStickSensitivity { get; set; }
        public double RightStickOffset { get; set; }
        public DeadzoneType RightStickDeadzoneType { get; set; }

        public decimal LeftTriggerCurve { get; set; }
        public decimal LeftTriggerDeadzone { get; set; }
        public decimal LeftTriggerSensitivity { get; set; }
        public decimal RightTriggerCurve { get; set; }
        public decimal RightTriggerDeadzone { get; set; }
        public decimal RightTriggerSensitivity { get; set; }

        /// <summary>
        /// Each gyro axis has a mapping (default None), a sensitivity and a center (both default
        /// 1.0), and a reverse flag whose default string is true.
        /// </summary>
        public AxisMapping GyroXMapping { get; set; }
        public double GyroXSensitivity { get; set; }
        public double GyroXCenter { get; set; }
        public bool GyroXReverse { get; set; }

        public AxisMapping GyroYMapping { get; set; }
        public double GyroYSensitivity { get; set; }
        public double GyroYCenter { get; set; }
        public bool GyroYReverse { get; set; }

        public AxisMapping GyroZMapping { get; set; }
        public double GyroZSensitivity { get; set; }
        public double GyroZCenter { get; set; }
        public bool GyroZReverse { get; set; }

        /// <summary>
        /// Accelerometer axes have no center value. Their sensitivity defaults to 1.0 and their
        /// reverse flag to true, as for the gyro axes.
        /// </summary>
        public AxisMapping AccelXMapping { get; set; }
        public double AccelXSensitivity { get; set; }
        public bool AccelXReverse { get; set; }

        public AxisMapping AccelYMapping { get; set; }
        public double AccelYSensitivity { get; set; }
        public bool AccelYReverse { get; set; }

        public AxisMapping AccelZMapping { get; set; }
        public double AccelZSensitivity { get; set; }
        public bool AccelZReverse { get; set; }

        /// <summary>
        /// Read from /Profile/Mappings/SixAxis/JitterCompensation, with 100 as the default string.
        /// </summary>
        public int SixAxisJitterCompensation { get; set; }

        public bool TouchpadEnabled { get; set; }

        public bool ButtonForRightClick { get; set; }

        /// <summary>
        /// Read from /Profile/General/EnableXInputMapping, with true as the default string.
        /// </summary>
        public bool EnableXInputMapping { get; set; }

        #region profile XML Document

        /// <summary>
        /// convert xml to profile.
        /// create a new profile with default mapping.
        /// </summary>
        public Profile() : this(new System.Xml.XmlDocument(), "[Default]")
        {
        }

        /// <summary>
        /// convert xml to profile.
        /// </summary>
        /// <param name="ProfilePath">with or without ".xml" extension.</param>
        public Profile(string ProfilePath) : this(System.IO.Path.GetDirectoryName(ProfilePath) != "" ?
                                                  ProfileHandler.LoadProfile.GetByPath(ProfilePath) :
                                                  ProfileHandler.LoadProfile.GetByName(ProfilePath),
                                                  string.IsNullOrWhiteSpace(System.IO.Path.GetFileNameWithoutExtension(ProfilePath)) ?
                                                  ProfilePath :
                                                  System.IO.Path.GetFileNameWithoutExtension(ProfilePath)) { }

        /// <summary>
        /// convert xml to profile.
        /// </summary>
        /// <param name="ProfilePath">with or without ".xml" extension.</param>
        /// <param name="ProfileName">name to appear in form / logs / output.</param>
        public Profile(string ProfilePath, string ProfileName) : this(System.IO.Path.GetDirectoryName(ProfilePath) != "" ?
                                                                      ProfileHandler.LoadProfile.GetByPath(ProfilePath) :
                                                                      ProfileHandler.LoadProfile.GetByName(ProfilePath),
                                                                      ProfileName) { }

        /// <summary>
        /// convert xml to profile.
        /// </summary>
        /// <param name="XmlDocument">XmlDocument object.</param>
        /// <param name="ProfileName">optional name to appear in form / logs / output.</param>
        public Profile(System.Xml.XmlDocument XmlDocument, string ProfileName = null)
        {
            // Writes the name to the console before anything is read. A null name writes an empty
            // line.
            System.Console.WriteLine(ProfileName);
            // Name stays null when this constructor is called without a name. The warning text
            // built for bad application paths then shows an empty name.
            Name = ProfileName;
            // Each read passes a default string formatted so that its own parse accepts it:
            // true.ToString() gives "True", and numbers use invariant culture. bool.Parse accepts
            // True or False in any letter case but throws on other text such as 1.
            FlushHIDQueue = bool.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/General/FlushHIDQueue", true.ToString()));
            // Parse failures here, and in every read before the macro block, are not caught. One
            // malformed value therefore aborts construction of the whole profile.
            IdleDisconnectTimout = int.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/General/IdleDisconnectTimout", 0.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            RumbleBoost = int.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/General/RumbleBoost", 100.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            MixRumble = bool.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/General/MixRumble", false.ToString()));

            // Enum.Parse ignores case, so "battery" and "Battery" both load, but a name that is
            // not in ColorBarMode throws.
            DisColorbarMode = (ColorBarMode)Enum.Parse(typeof(ColorBarMode), XMLHelper.GetXMLValue(XmlDocument, "/Profile/LightBar/Discharging/Mode", ColorBarMode.Battery.ToString()), true);
            // Colours are stored as strings: ColorString writes the default and StringToColor
            // turns the stored text back into a Color, which the property then splits into
            // channels.
            DisPrimaryColor = MyExtensions.StringToColor(XMLHelper.GetXMLValue(XmlDocument, "/Profile/LightBar/Discharging/ColorA", Color.FromArgb(0, 255, 0).ColorString()));
            DisSecondaryColor = MyExtensions.StringToColor(XMLHelper.GetXMLValue(XmlDocument, "/Profile/LightBar/Discharging/ColorB", Color.Red.ColorString()));

            // For the Charged state, the mode defaults to Heartbeat and both colours to blue.
            ChdColorbarMode = (ColorBarMode)Enum.Parse(typeof(ColorBarMode), XMLHelper.GetXMLValue(XmlDocument, "/Profile/LightBar/Charged/Mode", ColorBarMode.Heartbeat.ToString()), true);
            ChdPrimaryColor = MyExtensions.StringToColor(XMLHelper.GetXMLValue(XmlDocument, "/Profile/LightBar/Charged/ColorA", Color.Blue.ColorString()));
            ChdSecondaryColor = MyExtensions.StringToColor(XMLHelper.GetXMLValue(XmlDocument, "/Profile/LightBar/Charged/ColorB", Color.Blue.ColorString()));

            // The Charging defaults repeat the Discharging ones: Battery mode, green ColorA, red
            // ColorB.
            ChgColorbarMode = (ColorBarMode)Enum.Parse(typeof(ColorBarMode), XMLHelper.GetXMLValue(XmlDocument, "/Profile/LightBar/Charging/Mode", ColorBarMode.Battery.ToString()), true);
            ChgPrimaryColor = MyExtensions.StringToColor(XMLHelper.GetXMLValue(XmlDocument, "/Profile/LightBar/Charging/ColorA", Color.FromArgb(0, 255, 0).ColorString()));
            ChgSecondaryColor = MyExtensions.StringToColor(XMLHelper.GetXMLValue(XmlDocument, "/Profile/LightBar/Charging/ColorB", Color.Red.ColorString()));

            LightBarActive = bool.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/LightBar/Active", true.ToString()));

            // Touchpad and right-click flags both have true as their default string.
            TouchpadEnabled = bool.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/Mouse/TouchpadEnabled", true.ToString()));
            ButtonForRightClick = bool.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/Mouse/ButtonForRightClick", true.ToString()));
            // The XML name differs from the property name here; see TouchSensitivity above.
            TouchSensitivity = int.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/Mouse/MovementSensitivity", 100.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            ScrollSensitivity = int.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/Mouse/ScrollSpeed", 100.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            TapSensitivity = int.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/Mouse/DoubleClickSpeed", 100.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            SwipeSensitivity = int.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/Mouse/SwipeSensitivity", 100.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);

            // Invariant culture on both the default and the parse keeps the decimal point fixed,
            // so "0.25" reads as 0.25 even under a locale whose decimal separator is a comma.
            LeftStickCurve = decimal.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/LeftStick/Curve", decimal.Zero.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            LeftStickDeadzone = decimal.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/LeftStick/Deadzone", decimal.Zero.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            LeftStickSensitivity = decimal.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/LeftStick/Sensitivity", decimal.One.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            // The offset default is produced by double formatting with invariant culture, which
            // gives "0".
            LeftStickOffset = double.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/LeftStick/Offset", 0.0.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            // An unknown deadzone type name throws, while a name in the wrong case still parses.
            LeftStickDeadzoneType = (DeadzoneType)Enum.Parse(typeof(DeadzoneType), XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/LeftStick/DeadzoneType", DeadzoneType.Axial.ToString()), true);

            // Right stick reads mirror the left stick under the RightStick path, with the same
            // defaults.
            RightStickCurve = decimal.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/RightStick/Curve", decimal.Zero.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            RightStickDeadzone = decimal.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/RightStick/Deadzone", decimal.Zero.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            RightStickSensitivity = decimal.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/RightStick/Sensitivity", decimal.One.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            RightStickOffset = double.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/RightStick/Offset", 0.0.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            RightStickDeadzoneType = (DeadzoneType)Enum.Parse(typeof(DeadzoneType), XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/RightStick/DeadzoneType", DeadzoneType.Axial.ToString()), true);

            // Trigger tuning has curve, deadzone and sensitivity but no offset or deadzone type.
            // The defaults are 0, 0 and 1.
            LeftTriggerCurve = decimal.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/LeftTrigger/Curve", decimal.Zero.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            LeftTriggerDeadzone = decimal.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/LeftTrigger/Deadzone", decimal.Zero.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            LeftTriggerSensitivity = decimal.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/LeftTrigger/Sensitivity", decimal.One.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);

            RightTriggerCurve = decimal.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/RightTrigger/Curve", decimal.Zero.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            RightTriggerDeadzone = decimal.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/RightTrigger/Deadzone", decimal.Zero.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            RightTriggerSensitivity = decimal.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/RightTrigger/Sensitivity", decimal.One.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);

            // Six-axis mappings live under /Profile/Mappings/SixAxis, while their tuning lives
            // under /Profile/AxisTuning. Adding an axis means touching both sections.
            GyroXMapping = (AxisMapping)Enum.Parse(typeof(AxisMapping), XMLHelper.GetXMLValue(XmlDocument, "/Profile/Mappings/SixAxis/GyroX", AxisMapping.None.ToString()), true);
            GyroYMapping = (AxisMapping)Enum.Parse(typeof(AxisMapping), XMLHelper.GetXMLValue(XmlDocument, "/Profile/Mappings/SixAxis/GyroY", AxisMapping.None.ToString()), true);
            GyroZMapping = (AxisMapping)Enum.Parse(typeof(AxisMapping), XMLHelper.GetXMLValue(XmlDocument, "/Profile/Mappings/SixAxis/GyroZ", AxisMapping.None.ToString()), true);
            // The center default is 1.0 rather than 0.
            GyroXCenter = double.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/GyroX/Center", 1.0.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            GyroYCenter = double.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/GyroY/Center", 1.0.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            GyroZCenter = double.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/GyroZ/Center", 1.0.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            GyroXSensitivity = double.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/GyroX/Sensitivity", 1.0.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            GyroYSensitivity = double.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/GyroY/Sensitivity", 1.0.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            GyroZSensitivity = double.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/GyroZ/Sensitivity", 1.0.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            // Because the default string is true, an axis with no Reverse element loads as
            // reversed.
            GyroXReverse = bool.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/GyroX/Reverse", true.ToString()));
            GyroYReverse = bool.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/GyroY/Reverse", true.ToString()));
            GyroZReverse = bool.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/GyroZ/Reverse", true.ToString()));

            // Accelerometer mappings are read from the same SixAxis section as the gyro mappings
            // and default to None.
            AccelXMapping = (AxisMapping)Enum.Parse(typeof(AxisMapping), XMLHelper.GetXMLValue(XmlDocument, "/Profile/Mappings/SixAxis/AccelX", AxisMapping.None.ToString()), true);
            AccelYMapping = (AxisMapping)Enum.Parse(typeof(AxisMapping), XMLHelper.GetXMLValue(XmlDocument, "/Profile/Mappings/SixAxis/AccelY", AxisMapping.None.ToString()), true);
            AccelZMapping = (AxisMapping)Enum.Parse(typeof(AxisMapping), XMLHelper.GetXMLValue(XmlDocument, "/Profile/Mappings/SixAxis/AccelZ", AxisMapping.None.ToString()), true);
            AccelXSensitivity = double.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/AccelX/Sensitivity", 1.0.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            AccelYSensitivity = double.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/AccelY/Sensitivity", 1.0.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            AccelZSensitivity = double.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/AccelZ/Sensitivity", 1.0.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
            // As with the gyro axes, a missing Reverse element loads as reversed.
            AccelXReverse = bool.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/AccelX/Reverse", true.ToString()));
            AccelYReverse = bool.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/AccelY/Reverse", true.ToString()));
            AccelZReverse = bool.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/AxisTuning/AccelZ/Reverse", true.ToString()));

            // This int.Parse gets no culture argument, unlike its neighbours, so it follows the
            // current culture.
            SixAxisJitterCompensation = int.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/Mappings/SixAxis/JitterCompensation", 100.ToString()));

            EnableXInputMapping = bool.Parse(XMLHelper.GetXMLValue(XmlDocument, "/Profile/General/EnableXInputMapping", true.ToString()));

            // Visits each DS4Controls value once and looks it up in three separate sections:
            // Controls for key events, Buttons for Xbox 360 targets and Keys for raw key codes. A
            // control may appear in any, all or none of them. The dictionaries declared below
            // already exist here, because field initializers run before the constructor body.
            foreach (DS4Controls buttonName in System.Enum.GetValues(typeof(DS4Controls)).Cast<DS4Controls>())
            {
                // The null default means an absent or blank Controls element adds nothing to
                // Mappings.
                string keyName = XMLHelper.GetXMLValue(XmlDocument, "/Profile/Mappings/Controls/" + buttonName.ToString(), null);

                // The node text is the key name. The ActionType and FunctionType attributes
                // default to Keyboard and Normal and are parsed ignoring case.
                if (!string.IsNullOrWhiteSpace(keyName))
                    Mappings.Add(buttonName, new Macros.keyEvent((Macros.ActionType)Enum.Parse(typeof(Macros.ActionType), XMLHelper.GetXMLAttributeValue(XmlDocument, "/Profile/Mappings/Controls/" + buttonName.ToString(), "ActionType", Macros.ActionType.Keyboard.ToString()), true), (Macros.FunctionType)Enum.Parse(typeof(Macros.FunctionType), XMLHelper.GetXMLAttributeValue(XmlDocument, "/Profile/Mappings/Controls/" + buttonName.ToString(), "FunctionType", Macros.FunctionType.Normal.ToString()), true), keyName, true, true, 0));

                // Button mappings are read from a separate section from key events, so one control
                // can have both.
                string button = XMLHelper.GetXMLValue(XmlDocument, "/Profile/Mappings/Buttons/" + buttonName.ToString(), null);
                // The text must name an X360Controls member, in any letter case, or the
                // constructor throws.
                if (!string.IsNullOrWhiteSpace(button))
                    customMapButtons.Add(buttonName, (X360Controls)Enum.Parse(typeof(X360Controls), button, true));

                // A key's type is the one whose attribute on the key's node is "True".
                string key = XMLHelper.GetXMLValue(XmlDocument, "/Profile/Mappings/Keys/" + buttonName.ToString(), null);
                if (!string.IsNullOrWhiteSpace(key))
                {
                    // The key text must fit a ushort: "65" stores 65, while "70000" throws
                    // OverflowException and aborts the load.
                    customMapKeys.Add(buttonName, ushort.Parse(key, System.Globalization.CultureInfo.InvariantCulture));
                    // Each DS4KeyType attribute is checked, and every one set to "True" overwrites
                    // the previous choice, so if several are true the last in enum order wins. If
                    // none is true, the control keeps its key code but gets no entry in
                    // customMapKeyTypes.
                    foreach (DS4KeyType keyType in System.Enum.GetValues(typeof(DS4KeyType)))
                    {
                        // A missing attribute falls back to "False", while a non-boolean value
                        // throws.
                        if (bool.Parse(XMLHelper.GetXMLAttributeValue(XmlDocument, "/Profile/Mappings/Keys/" + buttonName.ToString(), keyType.ToString(), false.ToString())))
                            customMapKeyTypes[buttonName] = keyType;
                    }
                }
            }

            // Each Application element holds one executable path.
            foreach (string appPath in XMLHelper.GetXMLValueArray(XmlDocument, "/Profile/ApplicationBindings/Application"))
            {
                // A path that does not exist on disk is logged as a warning and skipped, so the
                // rest of the profile still loads.
                if (!System.IO.File.Exists(appPath))
                {
                    System.Diagnostics.Trace.TraceWarning("Could not bind profile " + Name + " to application " + appPath + " because the application path is no longer valid.");
                    continue;
                }
                else
                    ProfileApplicationBindings.Add(new ProfileApplicationBinding(appPath));
            }

            // Only the macro section is guarded. An exception traces its message and returns:
            // macros added before the failing node stay in MacrosList, the rest are skipped, and
            // all settings read earlier remain.
            try
            {
                // ComboTriggers is emptied before macros load, and nothing in this constructor
                // adds to it afterwards.
                ComboTriggers.Clear();
                // A document with no Macros element, such as the empty one the default profile
                // uses, skips macro loading.
                System.Xml.XmlNode macrosNode = XmlDocument.SelectSingleNode("/Profile/Mappings/Macros");
                if (macrosNode != null)
                {
                    // Each child node becomes one macro: its text holds the command string and its
                    // attributes hold the trigger rules.
                    foreach (System.Xml.XmlNode n in macrosNode.ChildNodes)
                    {
                        Macros.Macro macro = new Macros.Macro();
                        string macroText = n.InnerText;

                        // The trigger attribute is required: if it is missing, the index returns
                        // null and the exception lands in the catch below. A value such as "X,Y"
                        // yields two trigger names, each parsed ignoring case.
                        string[] triggerStrings = n.Attributes["trigger"].Value.Split(',');
                        foreach (string triggerstr in triggerStrings)
                        {
                            macro.Triggers.Add((DS4Controls)Enum.Parse(typeof(DS4Controls), triggerstr, true));
                        }
                        // The exclude attribute is optional, and a blank value adds no exclusions.
                        if (n.Attributes["exclude"] != null)
                        {
                            string excludeStr = n.Attributes["exclude"].Value;
                            if (!string.IsNullOrWhiteSpace(excludeStr))
                            {
                                string[] excludeStrings = excludeStr.Split(',');
                                foreach (string exstr in excludeStrings)
                                {
                                    macro.Exclude.Add((DS4Controls)Enum.Parse(typeof(DS4Controls), exstr, true));
                                }
                            }
                        }
                        // The strict attribute is written only when true, so a missing one means
                        // non-strict triggering.
                        macro.StrictTriggering = n.Attributes["strict"] != null && bool.Parse(n.Attributes["strict"].Value);

                        // The command text is interpreted only after the triggers and exclusions
                        // parse, so a bad trigger name stops this macro before its commands are
                        // read.
                        macro.Commands = Macros.interpretCommandString(macroText);
                        // Macros are added in document order, each one only once it is fully
                        // built.
                        MacrosList.Add(macro);
                    }
                }
            }
            catch (System.Exception e)
            {
                // The return ends the constructor. Because this is its last step, it only cuts
                // macro loading short.
                System.Diagnostics.Trace.TraceError(e.Message); return;
            }
        }

        #endregion profile XML Document
        /// <summary>
        /// Filled only for controls that have a Keys entry with at least one type attribute set to
        /// true.
        /// </summary>
        public Dictionary<DS4Controls, DS4KeyType> customMapKeyTypes = new Dictionary<DS4Controls, DS4KeyType>();
        /// <summary>
        /// Holds the raw key codes from /Profile/Mappings/Keys, at most one per control.
        /// </summary>
        public Dictionary<DS4Controls, ushort> customMapKeys = new Dictionary<DS4Controls, ushort>();
        /// <summary>
        /// Maps each control to the Xbox 360 control parsed from /Profile/Mappings/Buttons.
        /// </summary>
        public Dictionary<DS4Controls, X360Controls> customMapButtons = new Dictionary<DS4Controls, X360Controls>();
        /// <summary>
        /// Keyed by List instances, which compare by reference. A lookup must use the very list
        /// that was stored as the key, not an equal one.
        /// </summary>
        public Dictionary<List<DS4Controls>, List<Macros.keyEvent>> ComboTriggers = new Dictionary<List<DS4Controls>, List<Macros.keyEvent>>();
        /// <summary>
        /// Holds key events from /Profile/Mappings/Controls. Each control is added at most once,
        /// because the loop visits each enum value once.
        /// </summary>
        public Dictionary<DS4Controls, Macros.keyEvent> Mappings = new Dictionary<DS4Controls, Macros.keyEvent>();
        /// <summary>
        /// The ObservableCollection raises change events on later additions and removals, so bound
        /// views can follow edits to the macro list.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Macros.Macro> MacrosList = new System.Collections.ObjectModel.ObservableCollection<Macros.Macro>();
        /// <summary>
        /// Lists only applications whose paths existed when the profile was loaded.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ProfileApplicationBinding> ProfileApplicationBindings = new System.Collections.ObjectModel.ObservableCollection<ProfileApplicationBinding>();
    }
}
