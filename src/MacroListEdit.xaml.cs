/*
 * A list page that shows the macros from MainWindow._Window1 and opens one for editing. Loading
 * records the previous page index in Native.lastSelectedIndex, binds _MacrosFront and, when
 * arriving from index 3, starts a one-second timer that reselects Native.editMacroIndex and
 * highlights its image. An edit button stores the macro index, loads its data, copies its title
 * into macroNameText and switches the main view to index 3. LastMacroImage tracks the one image
 * shown at full opacity; every other image is dimmed to 0.3. Two converters grey out and disable
 * the macro numbers "89" to "100".
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Data;
using System.Threading;

namespace ObvoTra
{
    public partial class MacroListEdit : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Image currently at opacity 1, or null before the first highlight; it is shared by the
        /// click handler and the focus timer.
        /// </summary>
        private Image LastMacroImage = null;
        private System.Windows.Forms.Timer focusTimer;
        /// <summary>
        /// Tick swaps the list to _Macros after 500 ms.
        /// </summary>
        private System.Windows.Forms.Timer macrosTimer;
        public MacroListEdit()
        {
            InitializeComponent();

            // Setup timers for delayed list updates
            focusTimer = new System.Windows.Forms.Timer();
            focusTimer.Interval = 1000;
            focusTimer.Tick += focusTimer_Tick;
            macrosTimer = new System.Windows.Forms.Timer();
            macrosTimer.Interval = 500;
            macrosTimer.Tick += macrosTimer_Tick;
            // Set localized caption
            editbtn.Text = Native.edit;
        }
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // The current index is saved as the previous one before 9 is stored as current.
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 9;

            // Bind macro collection to list box to show the list to be edited
            listBoxMacros.ItemsSource = MainWindow._Window1._MacrosFront;

            // 3 is the value editMacro assigns to viewList.SelectedIndex, so coming back from that
            // page reselects the macro that was edited.
            if (Native.lastSelectedIndex == 3)
            {
                focusTimer.Enabled = true;
            }

            // Pick a font suited to the UI language
            if (Native.osLanguage.Contains("TW"))
            {
                editbtn.Width = 16;
                editbtn.FontFamily = new System.Windows.Media.FontFamily("新細明體");
            }

            else
            {
                editbtn.Width = 14;
                editbtn.FontFamily = new System.Windows.Media.FontFamily("Courier New");
            }

            MainWindow._Window1.showToggleButton(false);

            // Otherwise the height set in XAML stays.
            if (MainWindow._Window1.isP64) this.Height = 500;
        }

        public void setMacroList()
        {
            // Replaces the _MacrosFront source from OnLoad with _Macros right away, the same
            // switch macrosTimer_Tick makes.
            listBoxMacros.ItemsSource = MainWindow._Window1._Macros;
        }
        
        private void OnUnload(object sender, RoutedEventArgs e)
        {
        }
        private void macrosTimer_Tick(object sender, EventArgs e)
        {
            // Disabling first makes the tick run once per start.
            macrosTimer.Enabled = false;
            listBoxMacros.ItemsSource = MainWindow._Window1._Macros;
        }
        private void focusTimer_Tick(object sender, EventArgs e)
        {
            // auto focus on last macro
            focusTimer.Enabled = false;
            listBoxMacros.SelectedIndex = Native.editMacroIndex;
            var item = listBoxMacros.SelectedItem;
            // ContainerFromItem returns null until the item's container exists, which is why this
            // runs behind the timer delay. An item out of view or an index past the end has none,
            // and then nothing is highlighted.
            var ListBoxItem = listBoxMacros.ItemContainerGenerator.ContainerFromItem(item) as System.Windows.Controls.ListBoxItem;
            if (ListBoxItem == null)
            {
                return;
            }
            // The item template is expected to name elements MacroPhoto and MacroTitle; FindName
            // looks them up inside the item's presenter.
            var ContentPresenter = FindVisualChild<ContentPresenter>(ListBoxItem);
            var DataTemplate = ContentPresenter.ContentTemplate;
            var MacroPhoto = (Image)DataTemplate.FindName("MacroPhoto", ContentPresenter);
            var MacroTitle = (System.Windows.Controls.TextBlock)DataTemplate.FindName("MacroTitle", ContentPresenter);
            // Dims the previous highlight so only one image is bright, the same rule
            // Macro_change_focus follows.
            if (LastMacroImage != null)
            {
                LastMacroImage.Opacity = 0.3;
            }
            MacroPhoto.Opacity = 1;
            LastMacroImage = MacroPhoto;
            // The title comes from macroNameText, which editMacro set from the edited macro.
            MacroTitle.Text = MainWindow._Window1.macroNameText;
            // A title containing the first MacroListStr entry is dimmed.
            if (MacroTitle.Text.Contains(Native.MacroListStr[0]))
            {
                MacroTitle.Opacity = 0.3;
            }
            else
            {
                MacroTitle.Opacity = 1;
            }
        }
        /// <summary>
        /// Depth-first search that tests each child before descending into it and returns the first
        /// element of the type. It returns null when no descendant matches, including when obj has
        /// no children.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
        where childItem : DependencyObject
        {
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is childItem)
                    return (childItem)child;

                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);

                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }
        private void listBoxMacro_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }
        void editMacro(object sender, RoutedEventArgs e)
        {
            // Load selected macro and transition to the edit page
            PresentationSource source = PresentationSource.FromVisual(MainWindow._Window1);
            // M11 and M22 are the device scale factors, so a primary screen reported as 1920 wide
            // at a scale of 1.5 gives a physical width of 2880 pixels.
            System.Windows.Media.Matrix m = source.CompositionTarget.TransformToDevice;
            double dx = m.M11;
            double dy = m.M22;
            double physicalScreenWidth = SystemParameters.PrimaryScreenWidth * dx;
            double physicalScreenHeight = SystemParameters.PrimaryScreenHeight * dy;
            Native.realX = (int)physicalScreenWidth;
            Native.realY = (int)physicalScreenHeight;
            MainWindow._Window1.hideTabs();
            MainWindow._Window1.showGoBackButton();
            System.Windows.Controls.Button btn = (System.Windows.Controls.Button)sender;
            string tag = btn.Tag.ToString();
            // The button Tag holds a 1-based macro number, so a tag of "5" gives index 4;
            // Convert.ToInt32 throws on a non-numeric tag.
            int index = Convert.ToInt32(tag) - 1;
            Native.editMacroIndex = index; // remember which index to edit
            // The data is loaded before the title lookup and before the page switch.
            MainWindow._Window1.LoadMacroData_X7(index, Native.currentId); // load the macro
            int position = 0;
            // Walks _Macros to the item at editMacroIndex; if the index is past the end,
            // macroNameText keeps its old value.
            foreach (HotkeyMacro macro in MainWindow._Window1._Macros)
            {
                if (position == Native.editMacroIndex)
                {
                    MainWindow._Window1.macroNameText = macro.Title;
                    break;
                }
                position++;
            }
            MainWindow._Window1.viewList.SelectedIndex = 3; // go to edit macro page
            // Cleared after loading so the freshly loaded data counts as unedited.
            Native.hasChangeMacroDetails = false;
        }

        /// <summary>
        /// A click on a macro image makes that image the single bright one.
        /// </summary>
        private void Macro_change_focus(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Image tempPhoto = sender as Image;
            if (LastMacroImage != null)
            {
                LastMacroImage.Opacity = 0.3;
            }
            tempPhoto.Opacity = 1;
            LastMacroImage = tempPhoto;
        }
    }
    // Value Converters
    [ValueConversion(typeof(string), typeof(bool))]
    public class MacroNumberToEnabledConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Matches exact strings only, so "90" gives false while "5", "101" or "090" give true; a
        /// null value gives true, and a non-string value throws on the cast.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            string number = (string)value;
            if (number == "89" || number == "90" || number == "91" || number == "92" || number == "93" || number == "94" || number == "95" || number == "96" || number == "97" || number == "98" || number == "99" || number == "100")
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Parses the text as a date and returns DependencyProperty.UnsetValue when it does not
        /// parse.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            string strValue = value as string;
            DateTime resultDateTime;
            if (DateTime.TryParse(strValue, out resultDateTime))
            {
                return resultDateTime;
            }
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
    [ValueConversion(typeof(string), typeof(string))]
    public class MacroNumberToOpacityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            string number = (string)value;
            if (number == "89" || number == "90" || number == "91" || number == "92" || number == "93" || number == "94" || number == "95" || number == "96" || number == "97" || number == "98" || number == "99" || number == "100")
            {
                // Same set as MacroNumberToEnabledConverter. The opacity is returned as text, 0.3 for the dimmed
                // case, the same dim level the list uses.
                return "0.3";
            }
            else
            {
                return "1";
            }
        }

        /// <summary>
        /// Same parsing as MacroNumberToEnabledConverter.ConvertBack.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            string strValue = value as string;
            DateTime resultDateTime;
            if (DateTime.TryParse(strValue, out resultDateTime))
            {
                return resultDateTime;
            }
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
    internal class Enums_and_Structs
    {
    }
}
