/*
 * Shows the current device's macro list and opens the macro editor for a chosen slot, sharing
 * state with the main window through static fields on Native and MainWindow._Window1. On load it
 * picks one of two macro collections based on the device id. It then marks the selected list item
 * by painting an image brush onto a Border inside that item's data template, clearing the
 * previously painted item first. The edit handler records the physical screen size and the
 * zero-based slot index in Native. It then loads that macro's data and switches the main window's
 * view list to entry 8.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Media = System.Windows.Media;
using Forms = System.Windows.Forms;
using System.Windows.Threading;

namespace ObvoTra
{
    /// <summary>
    /// Interaction logic for macrotab.xaml
    /// </summary>
    /// 
    public partial class MacroTab : System.Windows.Controls.UserControl
    {
        private int previousIndex = -1;
        /// <summary>
        /// Index of the list item whose Border currently carries the image background, or -1 when
        /// none does, so the next selection knows what to clear.
        /// </summary>
        private int previousIndexMacro = -1;
        /// <summary>
        /// A single image shared by every brush created for the highlight.
        /// </summary>
        BitmapImage ImgBackground = new BitmapImage(new Uri(@"pics\hh.png", UriKind.Relative));


        public MacroTab()
        {
            InitializeComponent();
            editbtn.Text = Native.edit;

        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            

                // The current value must be copied into lastSelectedIndex before being
                // overwritten, otherwise the earlier selection is lost.
                Native.lastSelectedIndex = Native.nowSelectedIndex;
                Native.nowSelectedIndex = 13;
                // A device id containing "7A04" binds _Macros, and any other id binds _MacrosK7.
                listBoxMacros.ItemsSource = Native.deviceId[Native.currentId].Contains("7A04") ? MainWindow._Window1._Macros : MainWindow._Window1._MacrosK7;
                MainWindow._Window1.showToggleButton(false);

            


        }


        private void listBoxMacro_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // -1 means nothing is highlighted yet, and an item scrolled out of view has no
            // container, so there is no old background to clear.
            if (previousIndexMacro >= 0 && listBoxMacros.ItemContainerGenerator.ContainerFromIndex(previousIndexMacro) != null)
            {
                var previousContainer = listBoxMacros.ItemContainerGenerator.ContainerFromIndex(previousIndexMacro) as ListBoxItem;
                // The Border belongs to the item's DataTemplate, so it is found by name through
                // the ContentPresenter rather than on the ListBoxItem itself.
                var previousContentPresenter = FindVisualChild<ContentPresenter>(previousContainer);
                var previousTemplate = previousContentPresenter.ContentTemplate;
                var previousBorder = previousTemplate.FindName("itemBdMacro", previousContentPresenter) as Border;
                previousBorder.Background = null; // Clear background
            }

            // Update previousIndexMacro to the new SelectedIndex
            previousIndexMacro = listBoxMacros.SelectedIndex;

            // Apply background to the currently selected item
            var selectedContainer = listBoxMacros.ItemContainerGenerator.ContainerFromIndex(previousIndexMacro) as ListBoxItem;
            // A cleared selection (-1) or an item out of view has no container to highlight.
            if (selectedContainer == null)
            {
                return;
            }
            // A fresh brush is built for each selection and applied to the new item's Border.
            var bgBrush = new ImageBrush();
            bgBrush.ImageSource = ImgBackground;
            var SelectContentPresenter = FindVisualChild<ContentPresenter>(selectedContainer);
            var selectTemplate = SelectContentPresenter.ContentTemplate;
            var editedBorder = selectTemplate.FindName("itemBdMacro", SelectContentPresenter) as Border;
            editedBorder.Background = bgBrush;




        }

        private void MacroEdit_click(object sender, MouseButtonEventArgs e)
        {

        }


        /// <summary>
        /// Depth-first, pre-order search that returns the first descendant of the requested type,
        /// or null if there is none.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                childItem childOfChild = FindVisualChild<childItem>(child);
                if (childOfChild != null)
                    return childOfChild;
            }
            return null;
        }



        private void editMacro(object sender, RoutedEventArgs e)
        {
            PresentationSource source = PresentationSource.FromVisual(MainWindow._Window1);
            // M11 and M22 are the DPI scale factors; at 150% scaling both are 1.5, so a
            // 1280-unit-wide screen gives 1920 physical pixels.
            Matrix m = source.CompositionTarget.TransformToDevice;
            double dpiFactorX = m.M11;
            double dpiFactorY = m.M22;

            double physicalWidth = SystemParameters.PrimaryScreenWidth * dpiFactorX;
            double physicalHeight = SystemParameters.PrimaryScreenHeight * dpiFactorY;


            // The cast truncates any fractional pixel count.
            Native.realX = (int)physicalWidth;
            Native.realY = (int)physicalHeight;
            MainWindow._Window1.hideTabs();
            MainWindow._Window1.showGoBackButton();
            Native.lastSelectedIndex = 9;

            // Both template buttons carry the same slot number in Tag, so either can raise this handler.
            var button = (Button)sender;
            // A missing Tag throws here, and a non-numeric Tag makes Convert.ToInt32 throw.
            string tag = button.Tag.ToString();
            // Tag holds the 1-based slot number; 1 becomes editor index 0.
            int index = Convert.ToInt32(tag) - 1;
            Native.editMacroIndex = index;
            
            // The slot index is stored in Native first, then the data for that slot and the
            // current device is loaded before the view switches.
            MainWindow._Window1.LoadMacroData(index, Native.currentId);
            MainWindow._Window1.viewList.SelectedIndex = 8;

        }
    }
}
