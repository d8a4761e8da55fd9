// Stand-in for the outside DropDownCustomColorPicker control, which no package registry serves.
// It holds only what DS4Control calls: SelectedColor, and SelectedColorChanged raised with the new
// colour when SelectedColor changes. It draws no picker.
using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace DropDownCustomColorPicker
{
    public class CustomColorPicker : UserControl
    {
        Color selectedColor;

        public event Action<Color> SelectedColorChanged;

        public Color SelectedColor
        {
            get { return selectedColor; }
            set
            {
                if (selectedColor == value) return;
                selectedColor = value;
                SelectedColorChanged?.Invoke(value);
            }
        }
    }
}
