/*
 * Shows the macro list bound to the main window's _MacrosOsmium collection and opens a chosen
 * macro for editing. editMacro loads the macro into the main window, keeps its zero-based position
 * in Native.editMacroIndex and its title in macroNameText, then switches viewList to index 30.
 * When this list loads again with 30 as the previous index, a one-second timer reselects that
 * macro. It brightens that macro's image, dims the previous one and shows the title.
 * LastMacroImage holds the one highlighted image that both the timer and the click handler update.
 */
using ObvoTra.Krypton;
using MouseKeyboardActivityMonitor;
using MouseKeyboardActivityMonitor.WinApi;
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace ObvoTra.Osmium

{
    /// <summary>
    /// Interaction logic for MacroListEditOsmium.xaml
    /// </summary>
    public partial class MacroListEditOsmium : UserControl
    {
        private Image LastMacroImage;
        /// <summary>
        /// A WinForms timer, so Tick is raised through the message loop of the UI thread that
        /// created it.
        /// </summary>
        private System.Windows.Forms.Timer focusTimer;
        public MacroListEditOsmium()
        {
            InitializeComponent();

            focusTimer = new System.Windows.Forms.Timer();
            // The interval is in milliseconds, so the tick comes one second after OnLoad enables
            // the timer.
            focusTimer.Interval = 1000;
            focusTimer.Tick+=new EventHandler(focusTimer_Tick);
            editbtn.Text = Native.edit;
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 27;
            listBoxMacros.ItemsSource =  MainWindow._Window1._MacrosOsmium;

            // Only a return from the view that editMacro selects as index 30 starts the delayed
            // highlight.
            if (Native.lastSelectedIndex == 30)
                focusTimer.Enabled = true;


            if (Native.osLanguage.Contains("TW"))
            {
                editbtn.Width = 16;
                editbtn.FontFamily = new FontFamily("新細明體");
            }

        }

        private void focusTimer_Tick(object sender, EventArgs e)
        {
            // Disabled first so the highlight runs once for each load.
            focusTimer.Enabled = false;

            listBoxMacros.SelectedIndex = Native.editMacroIndex;

            object selectedItem = listBoxMacros.SelectedItem;

            // 透過ItemContainerGenerator取得 ListBoxItem
            ListBoxItem lbi = this.listBoxMacros.ItemContainerGenerator.ContainerFromItem(selectedItem) as ListBoxItem;
            // An item scrolled out of view has no container, and then nothing is highlighted.
            if (lbi == null)
                return;

            // 由ListBoxItem中找ContentPresenter
            ContentPresenter presenter = this.FindVisualChild<ContentPresenter>(lbi);

            // 取得資料模版(DataTemplate)
            DataTemplate dataTemplate = presenter.ContentTemplate;

            // 由資料模版(DataTemplate)中取得指定之控制項
            Image macroPhoto = (Image)dataTemplate.FindName("MacroPhoto", presenter);

            // Both names must exist in the item template; a missing one yields null, and the later
            // Opacity or Text access throws.
            TextBlock MacroTitleCtl = (TextBlock)dataTemplate.FindName("MacroTitle", presenter);

            if (LastMacroImage != null)
            {
                LastMacroImage.Opacity = 0.3;
            }

            macroPhoto.Opacity = 1.0;
            LastMacroImage = macroPhoto;

            MacroTitleCtl.Text = MainWindow._Window1.macroNameText;

            // Titles that contain the first MacroListStr entry are dimmed to 0.3 like unselected
            // images; other titles are fully opaque.
            if (MacroTitleCtl.Text.Contains(Native.MacroListStr[0]))
                MacroTitleCtl.Opacity = 0.3;
            else
                MacroTitleCtl.Opacity = 1.0;

        }


        /// <summary>
        /// Depth-first search of obj's descendants, not obj itself. Each child is tested before its
        /// own subtree, so the first match in tree order is returned, or null if nothing matches.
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

            // TransformToDevice scales device-independent units to pixels. For example, at 150%
            // scaling M11 is 1.5, so a primary screen 1280 units wide gives realX 1920.
            PresentationSource presentationSource = PresentationSource.FromVisual(MainWindow._Window1);
            System.Windows.Media.Matrix m = presentationSource.CompositionTarget.TransformToDevice;
            double dx = m.M11;
            double dy = m.M22;
            
            double screenWidth = System.Windows.SystemParameters.PrimaryScreenWidth * dx;
            double screenHeight = System.Windows.SystemParameters.PrimaryScreenHeight * dy;
           
            Native.realX = (int)screenWidth;
            Native.realY = (int)screenHeight;

            MainWindow._Window1.hideTabs();
            MainWindow._Window1.showGoBackButton();
            

            // The button's Tag holds a one-based macro number, so "3" becomes index 2; a
            // non-numeric Tag makes Convert.ToInt32 throw.
            Button clickedButton = (Button)sender;
            string macroNum = clickedButton.Tag.ToString();

            int index = Convert.ToInt32(macroNum);
            index--;
            
            Native.editMacroIndex = index;

            MainWindow._Window1.LoadMacroData_X7_Cypress(index, Native.currentId);

            //set focus macro name

            int i = 0;
            // Walks the collection to the edited position to copy its title; if the index is past
            // the end, macroNameText keeps its previous value.
            foreach (HotkeyMacro macro in MainWindow._Window1._MacrosOsmium)
            {
                if (i == Native.editMacroIndex)
                {
                    MainWindow._Window1.macroNameText = macro.Title;
                    break;
                }
                i++;
            }

            MainWindow._Window1.viewList.SelectedIndex = 30;

            // Cleared only after the macro is loaded, so the flag starts false for the newly
            // opened macro.
            Native.hasChangeMacroDetails = false;


        }

        private void testclick(object sender, RoutedEventArgs e)
        {
            // Reloads the mouse settings, then appends the first ten MacroListString entries of
            // Native.StructMacro to log.txt in the current working directory. AppendText creates
            // the file if it does not exist.
            MainWindow._Window1.Load_Mouse_Settings();

            FileInfo SavePath = new FileInfo("log.txt");

            using (StreamWriter sw = SavePath.AppendText())
            {
                for (int i = 0; i < 10; i++)
                {
                    sw.WriteLine(Native.StructMacro[i].MacroListString);
                }
            }
        }

      
        /// <summary>
        /// Moves the highlight the same way the timer does: the previous image drops to 0.3 and the
        /// clicked one becomes fully opaque. The sender must be an Image, since the as-cast
        /// otherwise gives null and setting Opacity throws.
        /// </summary>
        private void Macro_change_focus(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;

            if (LastMacroImage != null)
            {
                LastMacroImage.Opacity = 0.3;
            }

            img.Opacity = 1.0;

            LastMacroImage = img;

        }
       
    }

}
