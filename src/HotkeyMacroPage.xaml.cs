/*
 * Lets the user choose what an assigned key does from three lists, and highlights the selected row
 * in each. On load the basic list is bound at once, and the macro and key-mapping lists are bound
 * two seconds later by a one-shot timer. Loading also records this page as view 7 in the shared
 * Native state. A double-click saves the chosen index for slot Native.now25Index and id
 * Native.currentId through MainWindow, then switches to view 12. Each SelectionChanged handler
 * remembers the last selected index, clears that row's highlight and paints the new row, finding
 * each row's Border through FindVisualChild and the item's data template.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Threading;
using Microsoft.Win32;
using System.Management;
using System.Security;

namespace ObvoTra
{
    public partial class HotkeyMacroPage : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Last selected row of the key-mapping list, whose highlight the next selection change
        /// clears; it starts at 0, so the first change looks for row 0.
        /// </summary>
        private int previousIndexKeyMapping;
        /// <summary>
        /// Last selected row of the basic list; -1 means no row has been highlighted yet.
        /// </summary>
        private int previousIndex = -1;
        /// <summary>
        /// Last selected row of the macro list; -1 means no row has been highlighted yet.
        /// </summary>
        private int previousIndexMacro = -1;
        /// <summary>
        /// Image painted as the background of the selected row in all three lists.
        /// </summary>
        ImageSource ImgBackground = new BitmapImage(new Uri(@"pics\hh.png", UriKind.Relative));
        System.Windows.Forms.Timer listsTimer;
        /// <summary>
        /// listsTimer acts as a one-shot 2-second delay: listsTimer_Tick disables itself, and OnLoad
        /// re-enables it on every load.
        /// </summary>
        public HotkeyMacroPage()
        {
            InitializeComponent();
            listsTimer = new System.Windows.Forms.Timer();
            listsTimer.Interval = 2000;
            listsTimer.Tick += new EventHandler(listsTimer_Tick);
        }
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // The basic list is bound only while it shows no items, so once it holds items later
            // loads keep the existing binding.
            if (listBoxBasic.Items.Count < 1)
            {
                listBoxBasic.ItemsSource = MainWindow._Window1._BasicsK7;
            }
            
            // The macro and key-mapping lists are bound only when the tick fires, so they keep
            // their previous contents for about two seconds after each load.
            listsTimer.Enabled = true;
            // Keeps the previous view index before marking this page as view 7.
            Native.lastSelectedIndex = Native.nowSelectedIndex;
            Native.nowSelectedIndex = 7;
        }
        private void listsTimer_Tick(object sender, EventArgs e)
        {
            // Disabled first so the tick acts once per load. The Windows Forms timer raises Tick
            // on the thread that created it, here the UI thread, so ItemsSource can be set
            // directly.
            listsTimer.Enabled = false;
            listBoxMacros.ItemsSource = MainWindow._Window1._MacrosK7;
            listBoxKeyMapping.ItemsSource = MainWindow._Window1._Keymapping;
        }
        private
        void Macro_double_click(object sender, MouseButtonEventArgs e)
        {
        }

        private
        void Basic_double_click(object sender, MouseButtonEventArgs e)
        {

        }

        private void listBoxBasic_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left double-click commits, and a single click falls through to normal
            // selection. The saved value is the list's SelectedIndex at the time of the second
            // click.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                // Stores the chosen entry for key slot Native.now25Index under Native.currentId.
                // It then clears doSwitchTab, calls showBack(false) and changeTabTitle, and
                // switches to view 12. The macro and mapping handlers repeat this sequence with
                // their own save call.
                MainWindow._Window1.save_K7_hotkey(Native.now25Index, listBoxBasic.SelectedIndex, Native.currentId);
                Native.doSwitchTab = false;
                MainWindow._Window1.showBack(false);
                MainWindow._Window1.changeTabTitle();
                MainWindow._Window1.setView(12);
            }
        }
        private void listBoxMacro_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                MainWindow._Window1.save_K7_macro(Native.now25Index, listBoxMacros.SelectedIndex,Native.currentId);
                Native.doSwitchTab = false;
                MainWindow._Window1.showBack(false);
                MainWindow._Window1.changeTabTitle();
                MainWindow._Window1.setView(12);
            }
        }
        private void listBoxMapping_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                MainWindow._Window1.save_K7_keymapping(Native.now25Index, listBoxKeyMapping.SelectedIndex, Native.currentId);
                Native.doSwitchTab = false;
                MainWindow._Window1.showBack(false);
                MainWindow._Window1.changeTabTitle();
                MainWindow._Window1.setView(12);
            }
        }

        private void editMacro(object sender, RoutedEventArgs e)
        {
            // Acts on the main window's view list, selecting its entry 3, rather than on this
            // page.
            MainWindow._Window1.viewList.SelectedIndex = 3;
        }

        private void Macro_change_focus(object sender, MouseButtonEventArgs e)
        {

        }

        private void MacroEdit_click(object sender, MouseButtonEventArgs e)
        {
        }

        private void listBoxMacro_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any failure in the lookup is swallowed. For example, a cleared selection (-1) has no
            // container, so FindVisualChild returns null and the dereference after it throws into
            // the empty catch.
            try
            {
                // A row's container exists only while it is generated. If the previous row has
                // none, there is nothing to clear.
                if (previousIndexMacro >= 0 && listBoxMacros.ItemContainerGenerator.ContainerFromIndex(previousIndexMacro) != null)
                {
                    ListBoxItem itPreMacro = (ListBoxItem)listBoxMacros.ItemContainerGenerator.ContainerFromIndex(previousIndexMacro);
                    ContentPresenter cpPreMacro = FindVisualChild<ContentPresenter>(itPreMacro);
                    DataTemplate dtPreMacro = cpPreMacro.ContentTemplate;
                    // The highlight sits on a Border named inside the item DataTemplate. It is
                    // found through the template applied to the row's ContentPresenter, not
                    // through the ListBoxItem itself.
                    Border bdPreMacro = (Border)dtPreMacro.FindName("itemBdMacro", cpPreMacro);
                    bdPreMacro.Background = null;
                }
                // Stored before the new row is painted, so the next change clears this row even if
                // painting fails.
                previousIndexMacro = listBoxMacros.SelectedIndex;
                ListBoxItem itCurrent = (ListBoxItem)listBoxMacros.ItemContainerGenerator.ContainerFromIndex(previousIndexMacro);
                ImageBrush bgNow = new ImageBrush();
                bgNow.ImageSource = ImgBackground;
                ContentPresenter cpCurrentMacro = FindVisualChild<ContentPresenter>(itCurrent);
                DataTemplate dtCurrentMacro = cpCurrentMacro.ContentTemplate;
                Border bdCurrentMacro = (Border)dtCurrentMacro.FindName("itemBdMacro", cpCurrentMacro);
                bdCurrentMacro.Background = bgNow;
            }
            catch
            {
            }
        }

        private void listBoxKeyMapping_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ImageBrush bgNow = new ImageBrush();
            bgNow.ImageSource = ImgBackground;
            // Looks up the same Border name as the macro list, itemBdMacro. Instead of a catch,
            // this handler returns early when there is no current row.
            if (previousIndexKeyMapping >= 0 && listBoxKeyMapping.ItemContainerGenerator.ContainerFromIndex(previousIndexKeyMapping) != null)
            {
                ListBoxItem itPreKeyMapping = (ListBoxItem)listBoxKeyMapping.ItemContainerGenerator.ContainerFromIndex(previousIndexKeyMapping);
                ContentPresenter cpPreKeyMapping = FindVisualChild<ContentPresenter>(itPreKeyMapping);
                DataTemplate dtPreKeyMapping = cpPreKeyMapping.ContentTemplate;
                Border bdPreKeyMapping = (Border)dtPreKeyMapping.FindName("itemBdMacro", cpPreKeyMapping);
                bdPreKeyMapping.Background = null;
            }
            previousIndexKeyMapping = listBoxKeyMapping.SelectedIndex;
            ListBoxItem itCurrent = (ListBoxItem)listBoxKeyMapping.ItemContainerGenerator.ContainerFromIndex(previousIndexKeyMapping);
            // A cleared selection (-1) or an item out of view has no container to highlight.
            if (itCurrent == null)
            {
                return;
            }
            ContentPresenter cpCurrentKeyMapping = FindVisualChild<ContentPresenter>(itCurrent);
            DataTemplate dtCurrentKeyMapping = cpCurrentKeyMapping.ContentTemplate;
            Border bdCurrentKeyMapping = (Border)dtCurrentKeyMapping.FindName("itemBdMacro", cpCurrentKeyMapping);
            bdCurrentKeyMapping.Background = bgNow;
        }
        private void listBoxBasic_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ImageBrush bgNow = new ImageBrush();
            bgNow.ImageSource = ImgBackground;
            // The basic list's item template names its Border itemBd.
            if (previousIndex >= 0 && listBoxBasic.ItemContainerGenerator.ContainerFromIndex(previousIndex) != null)
            {
                ListBoxItem itPre = (ListBoxItem)listBoxBasic.ItemContainerGenerator.ContainerFromIndex(previousIndex);
                ContentPresenter cpPre = FindVisualChild<ContentPresenter>(itPre);
                DataTemplate dtPre = cpPre.ContentTemplate;
                Border bdPre = (Border)dtPre.FindName("itemBd", cpPre);
                bdPre.Background = null;
            }
            previousIndex = listBoxBasic.SelectedIndex;
            ListBoxItem itCurrent = (ListBoxItem)listBoxBasic.ItemContainerGenerator.ContainerFromIndex(previousIndex);
            // A cleared selection (-1) or an item out of view has no container to highlight.
            if (itCurrent == null)
            {
                return;
            }
            ContentPresenter cpCurrent = FindVisualChild<ContentPresenter>(itCurrent);
            DataTemplate dtCurrent = cpCurrent.ContentTemplate;
            Border bdCurrent = (Border)dtCurrent.FindName("itemBd", cpCurrent);
            bdCurrent.Background = bgNow;
        }
        /// <summary>
        /// Depth-first, pre-order search: each child is tested before its own subtree, and the
        /// first match in visual order wins. It returns null when nothing matches, and also when
        /// obj is null or the walk throws, because the catch swallows the error.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            try
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                    if (child != null && child is childItem)
                    {
                        return (childItem)child;
                    }
                    else
                    {
                        childItem childOfChild = FindVisualChild<childItem>(child);
                        if (childOfChild != null)
                            return childOfChild;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Public entry point for choosing which tab of tab_HksMas the page shows.
        /// </summary>
        public void setPageIndex(int index)
        {
            tab_HksMas.SelectedIndex = index;
        }
    }
}
