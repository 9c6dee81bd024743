// Krypton/SettingsMode.xaml.cs imports this namespace but uses nothing from it; the declaration
// makes the using resolve.
namespace ObvoTra.CsCode
{
}
