using System.ComponentModel;
using System.Windows.Media;

namespace ObvoTra
{
    /// <summary>
    /// One list item: a macro step (Title, Image, key code in Id), a macro or a button function.
    /// The templates read the slot number (No) as Number or MacroID, the title as MacroName and
    /// the picture as Photo or MacroImage. Title and Id change after a save, so they notify.
    /// </summary>
    public class HotkeyMacro : INotifyPropertyChanged
    {
        private string title;
        private string id;

        public HotkeyMacro(string No, string Title, ImageSource Image, string row, string Id)
        {
            this.No = No;
            title = Title;
            this.Image = Image;
            Row = row;
            id = Id;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string No { get; }
        public string Number => No;
        public string MacroID => No;
        public ImageSource Image { get; }
        public ImageSource Photo => Image;
        public ImageSource MacroImage => Image;
        public string Row { get; }

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Title)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MacroName)));
            }
        }

        public string MacroName => Title;

        public string Id
        {
            get { return id; }
            set
            {
                id = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Id)));
            }
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
