using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Globalization;

namespace InputMapperIcons
{
    /// <summary>
    /// Interaction logic for InputMapperIcon.xaml
    /// </summary>
    public partial class InputMapperIcon : UserControl
    {
        /// <summary>
        /// Every value is set explicitly, so members can be reordered without changing them. Each
        /// value must stay distinct, or two names would compare equal.
        /// </summary>
        public enum IMIcons
        {
            // Default / Placeholder
            None = 0x20,


            // DS4 Controllers
            //- Connection Types
            DS4 = 0x2A,
            DS4_Dongle = 0x21,
            DS4_USB = 0x22,

            //- DS4 Modes
            DS4_Wireless_0 = 0x23,
            DS4_Wireless_1 = 0x24,
            DS4_Wireless_2 = 0x25,
            DS4_Wireless_3 = 0x26,
            DS4_Wireless_4 = 0x27,


            // Profiles
            Profiles = 0x28,


            // Battery
            Battery_Charging = 0x3E,
            Battery_0 = 0x3F,
            Battery_1 = 0x40,
            Battery_2 = 0x41,
            Battery_3 = 0x42,
            Battery_4 = 0x43,


            // Keyboard & Mouse
            Keyboard = 0x56,
            Mouse = 0x51,
            
            // Buttons
            //- Timings
            Stopwatch = 0x53,
            Hourglass = 0x52,
            
            //- Recording
            Duplicate = 0x58,
            Record = 0x57,
            Trash = 0x59,

            //- Mouse    
            Pointer = 0x54,

            //- Audio
            Speaker = 0x5a,
            Microphone = 0x5B,

            //-Actions
            Play = 0x60
            


        };



        /// <summary>
        /// Setting Icon shows its glyph in IconText through OnIconChanged. A control that never
        /// sets it reports None and shows None's glyph.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
        DependencyProperty.Register("Icon", typeof(IMIcons), typeof(InputMapperIcon), new PropertyMetadata(IMIcons.None, OnIconChanged));

        private static void OnIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((InputMapperIcon)d).IconText.Text = HexToChar(((int)(IMIcons)e.NewValue).ToString("X")).ToString();
        }

        public IMIcons Icon
        {
            get { return (IMIcons)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }


        public InputMapperIcon()
        {
            InitializeComponent();
            
        }

        /// <summary>
        /// Parses hex digits without a "0x" prefix, so "5A" gives (char)0x5A. Non-hex text throws
        /// FormatException, values above FFFF throw OverflowException, and null throws
        /// ArgumentNullException.
        /// </summary>
        private static char HexToChar(string hex)
        {
            return (char)ushort.Parse(hex, NumberStyles.HexNumber);
        }
    }
}
