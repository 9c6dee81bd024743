/*
 * WPF user control code-behind whose constructor only loads its XAML-declared layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
namespace ObvoTra.X7
{
    /// <summary>
    /// MacroListEditX7.xaml 的互動邏輯
    /// </summary>
    public partial class MacroListEditX7 : UserControl
    {
        public MacroListEditX7()
        {
            // Without this call, none of the XAML-declared child elements are created.
            InitializeComponent();
        }
    }
}
