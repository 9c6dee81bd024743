/*
 * Lists the device's macros, each with an edit button and an image that is highlighted when
 * clicked. The edit button records the display resolution in physical pixels, loads the chosen
 * macro and switches the main view to index 20. When this view loads right after view 20, a
 * one-second timer finds the list item of the macro last edited and highlights its image.
 * LastMacroImage holds the single highlighted image and is dimmed to 0.3 when another is picked.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Media;
using System.IO;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using MouseKeyboardActivityMonitor.WinApi;
using MouseKeyboardActivityMonitor;
using System.Windows.Threading;

namespace ObvoTra.Krypton
{
    public partial class MacroListEditKrypton : UserControl
    {
        private Image LastMacroImage;
        /// <summary>
        /// Started only by OnLoad when returning from view 20. The one-second delay lets the list
        /// create the item containers that focusTimer_Tick looks up, since ContainerFromItem finds
        /// no container until one has been generated.
        /// </summary>
        private System.Windows.Forms.Timer focusTimer;

        public MacroListEditKrypton()
        {
            InitializeComponent();
            focusTimer = new System.Windows.Forms.Timer();
            focusTimer.Interval = 1000;
            focusTimer.Tick += new System.EventHandler(focusTimer_Tick);
            editbtn.Text = Native.edit;  
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 18;
            listBoxMacros.ItemsSource = MainWindow._Window1._MacrosKrypton;
            // lastSelectedIndex was just set from the view that was current before this one, so 20
            // means the user came back from the macro editor.
            if (Native.lastSelectedIndex == 20)
            {
                focusTimer.Enabled = true; //enable means start
            }
            // When the OS language string contains "TW", the edit button is narrowed to 16 and
            // given its own font.
            if (Native.osLanguage.Contains("TW"))
            {     
                editbtn.Width = 16;
                editbtn.FontFamily = new FontFamily("新細明體");
            }
        }

        void focusTimer_Tick(object sender, EventArgs e)
        {
            focusTimer.Enabled = false;
            // Selecting Native.editMacroIndex, which editMacro set, marks the edited macro. Its
            // image is then found inside the item's data template under the name MacroPhoto.
            listBoxMacros.SelectedIndex = Native.editMacroIndex;
            object item = listBoxMacros.SelectedItem;
            ListBoxItem myListBoxItem = (ListBoxItem)(listBoxMacros.ItemContainerGenerator.ContainerFromItem(item));
            ContentPresenter myContentPresenter = FindVisualChild<ContentPresenter>(myListBoxItem);
            DataTemplate myDataTemplate = myContentPresenter.ContentTemplate;
            var macroImage = (Image)myDataTemplate.FindName("MacroPhoto", myContentPresenter);
            if (LastMacroImage != null)
            {
                LastMacroImage.Opacity = 0.3;
            }
            macroImage.Opacity = 1;
            LastMacroImage = macroImage;
        }

        /// <summary>
        /// Depth-first search of the visual tree below obj. It returns the first descendant of type
        /// childItem, or null when there is none; obj itself is not tested.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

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

        private void MacroEdit_click(object sender, MouseButtonEventArgs e)
        {

        }

        private void editMacro(object sender, RoutedEventArgs e)
        {
            PresentationSource source =
               PresentationSource.FromVisual(MainWindow._Window1);
            Matrix m = source.CompositionTarget.TransformToDevice;

            double DpiWidthFactor = m.M11;      //水平
            double DpiHeightFactor = m.M22;     //垂直

            // PrimaryScreenWidth and PrimaryScreenHeight are in device-independent units, so
            // multiplying by the DPI factors gives physical pixels. At 150 % scaling M11 is 1.5,
            // and a width of 1280 becomes 1920.
            double screenWidth = SystemParameters.PrimaryScreenWidth * DpiWidthFactor;
            double screenHeight = SystemParameters.PrimaryScreenHeight * DpiHeightFactor;

            Native.realX = (int)screenWidth;
            Native.realY = (int)screenHeight;

            MainWindow._Window1.hideTabs();
            MainWindow._Window1.showGoBackButton();
            Button btn = (Button)sender;
            string TagSTR = btn.Tag.ToString();
            // Tags are one-based, so tag "3" gives index 2. The index is kept so that
            // focusTimer_Tick can reselect this macro on return.
            int index = Convert.ToInt32(TagSTR) - 1;
            Native.editMacroIndex = index;
            MainWindow._Window1.MouseLoadMacroData(index);
            MainWindow._Window1.viewList.SelectedIndex = 20;
            Native.hasChangeMacroDetails = false;
        }

        /// <summary>
        /// Reloads the mouse settings and appends the first ten macro list strings to log.txt in
        /// the current directory, creating the file if it does not exist.
        /// </summary>
        private void testclick(object sender, RoutedEventArgs e)
        {
            MainWindow._Window1.Load_Mouse_Settings();
            FileInfo f = new FileInfo("log.txt");
            using (StreamWriter w = f.AppendText())
            {
                for (int i = 0; i < 10; i++)
                {
                    w.WriteLine(Native.StructMacro[i].MacroListString);
                }
            }
        }

        /// <summary>
        /// Click handler on a macro image: it dims the previously highlighted image and highlights
        /// the clicked one.
        /// </summary>
        private void Macro_change_focus(object sender, MouseButtonEventArgs e)
        {
            var macroImage = sender as Image;
            if (LastMacroImage != null)
            {
                LastMacroImage.Opacity = 0.3;
            }
            macroImage.Opacity = 1;
            LastMacroImage = macroImage;
        }
    }
}
