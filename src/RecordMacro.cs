/*
 * Edits one macro as an ordered list of steps: delays, mouse presses and releases, key presses and
 * releases, and screen points. The steps live in MainWindow._Window1._MacroDetails, a collection
 * shared with the main window, and listViewMacros displays it. Steps are added by dragging from a
 * palette, reordered by dragging inside the list, and edited on double-click; each of these goes
 * through a modal dialog that leaves its result in static Native fields. Recording, pause and mode
 * toggles write flags into Native and the main window, and saving copies the control's options
 * back before calling saveNewMacroData. Export turns the list into an INI-style file of byte
 * values: a header byte for the run and time modes, then tagged records. Import decodes that
 * format back into steps through SetMacroList.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ObvoTra
{
	public partial class RecordMacro : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// 1 means the record button starts recording on its next click and 0 means it stops it;
		/// Record_click flips the value and setStopRecord puts it back to 1.
		/// </summary>
		private int optionStartStop = 1;

		/// <summary>
		/// The palette of six draggable step kinds filled by InitSelectOptions; each entry's No,
		/// "1" to "6", is the value ListBox_Drop switches on to decide which dialog to open.
		/// </summary>
		protected System.Collections.ObjectModel.ObservableCollection<HotkeyMacro> _SelectOptions = new System.Collections.ObjectModel.ObservableCollection<HotkeyMacro>();

		/// <summary>
		/// Ticks every 600 ms while recording to blink txtRed; Record_click and setStopRecord turn
		/// it on and off.
		/// </summary>
		private System.Windows.Forms.Timer FlashRecordTimer;

		/// <summary>
		/// One-shot 500 ms delay started by OnLoad; its handler disables it before filling the view
		/// from the main window's current macro.
		/// </summary>
		private System.Windows.Forms.Timer LoadMacroDataTimer;

		/// <summary>
		/// One-shot 300 ms delay that opens the XY dialog for a double-clicked point step.
		/// </summary>
		private System.Windows.Forms.Timer XyTimer;

		/// <summary>
		/// Local change flag, set by drops and imports and cleared by both save paths;
		/// Native.hasChangeMacroDetails is kept separately.
		/// </summary>
		private bool hasChangeMacroDetails;

		/// <summary>
		/// Blink phase for FlashRecordTimer_Tick: true means the last tick made txtRed transparent.
		/// </summary>
		private bool bFlash;

		private bool isExistRecordingDlg;

		/// <summary>
		/// Input mode from 0 to 4, cycled by optionInput_MouseDown and copied into Native and the
		/// main window when recording starts or the macro is saved.
		/// </summary>
		private int optionKeyboardMouse;

		// The opened macro's modes, which the loader left on the main window.
		private int optionTimePeriod = MainWindow._Window1.optionTimePeriod;

		/// <summary>
		/// Index into Native.RunModeStr, cycled 0, 1, 2 by optionRun_MouseDown; together with
		/// optionTimePeriod it selects the header byte of an exported file.
		/// </summary>
		private int optionRun = MainWindow._Window1.optionRun;

		private int optionPause;

		private OpenFile OpenFileForm;

		/// <summary>
		/// Byte values read by ReadDataFromFile, sized from the file's count line and decoded by
		/// SetMacroList.
		/// </summary>
		private byte[] m_str_char;

		/// <summary>
		/// Set by SetMacroList to the last two-byte delay it decoded.
		/// </summary>
		private int m_timecount;

		/// <summary>
		/// Step icons are loaded once in the constructor and the same instances are shared by
		/// palette entries and list steps.
		/// </summary>
		private System.Windows.Media.Imaging.BitmapImage imgKeyDown;

		private System.Windows.Media.Imaging.BitmapImage imgKeyUp;

		private System.Windows.Media.Imaging.BitmapImage imgMouseDown;

		private System.Windows.Media.Imaging.BitmapImage imgMouseUp;

		private System.Windows.Media.Imaging.BitmapImage imgTime;

		private System.Windows.Media.Imaging.BitmapImage imgXYPoint;

		private ExportFile ExportFileForm;

		/// <summary>
		/// The palette list where the latest palette drag started.
		/// </summary>
		private System.Windows.Controls.ListBox dragSource;

		/// <summary>
		/// 0 when the current drag began on the palette and 1 when it began in listViewMacros;
		/// ListBox_Drop adds a new step for 0 and moves an existing step for 1.
		/// </summary>
		private int DropSourceType;

		/// <summary>
		/// The time dialog is created once and reused; the mouse and XY dialogs below are set back
		/// to null after each use, so each later use builds a new one.
		/// </summary>
		private DlgTime DlgTimeForm;

		private MouseDialogWpf MouseFormWpf;

		private XyFormWpf XyDlgWpf;

		/// <summary>
		/// The images are loaded before InitSelectOptions runs because it passes these fields into
		/// the palette entries, and until then they are null. InitStrings reads optionTimePeriod
		/// and optionRun, which the field initializers already took from the main window.
		/// </summary>
		public RecordMacro()
		{
			this.InitializeComponent();
			this.LoadMacroDataTimer = new System.Windows.Forms.Timer();
			this.LoadMacroDataTimer.Interval = 500;
			this.LoadMacroDataTimer.Tick += new System.EventHandler(this.LoadMacroDataTimer_Tick);
			this.FlashRecordTimer = new System.Windows.Forms.Timer();
			this.FlashRecordTimer.Interval = 600;
			this.FlashRecordTimer.Tick += new System.EventHandler(this.FlashRecordTimer_Tick);
			this.XyTimer = new System.Windows.Forms.Timer();
			this.XyTimer.Interval = 300;
			this.XyTimer.Tick += new System.EventHandler(this.XyTimer_Tick);
			this.imgKeyDown = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("..\\Pics\\Hotkey\\key-press.png", System.UriKind.Relative));
			this.imgKeyUp = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("..\\Pics\\Hotkey\\key-release.png", System.UriKind.Relative));
			this.imgMouseUp = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("..\\Pics\\Hotkey\\release.png", System.UriKind.Relative));
			this.imgMouseDown = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("..\\Pics\\Hotkey\\click.png", System.UriKind.Relative));
			this.imgXYPoint = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("..\\Pics\\Hotkey\\xy-axis-normal.png", System.UriKind.Relative));
			this.imgTime = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("..\\Pics\\Hotkey\\time.png", System.UriKind.Relative));
			this.InitSelectOptions();
			this.InitStrings();
		}

		/// <summary>
		/// Saves the previously selected page index, marks this page as index 8, and sets
		/// isRecordPeriodTime, which is false only for time mode 2. Filling the list is deferred to
		/// LoadMacroDataTimer.
		/// </summary>
		private void OnLoad(object sender, System.Windows.RoutedEventArgs e)
		{
			Native.lastSelectedIndex = Native.nowSelectedIndex;
			Native.nowSelectedIndex = 8;
			Native.isRecordPeriodTime = this.optionTimePeriod != 2;
			this.LoadMacroDataTimer.Enabled = true;
		}

		/// <summary>
		/// The time label index is (optionTimePeriod + 1) % 3, so mode 0 shows entry 1, mode 1
		/// shows entry 2 and mode 2 shows entry 0; optionTime_MouseDown and SetMacroList use the
		/// same mapping.
		/// </summary>
		private void InitStrings()
		{
			this.txtPause.Text = Native.Pause2Stop ? Native.UsePauseStr : Native.NotUsePauseStr;
			this.txtRecord.Text = Native.StartStr;
			this.txtDeleteAll.Text = Native.DeleteAllStr;
			this.txtDeleteOne.Text = Native.DeleteStr;
			this.txtExport.Text = Native.ExportStr;
			this.txtImport.Text = Native.ImportStr;
			this.txtEditSave.Text = Native.SaveStr[0];
			this.txtInputOption.Text = Native.KeyboardMouseXYStr[0];
			this.txtTimeOption.Text = Native.TimeIntervalStr[(this.optionTimePeriod + 1) % 3];
			this.txtRunOption.Text = Native.RunModeStr[this.optionRun];
		}

		/// <summary>
		/// Disables itself first, so it runs once for each OnLoad. The icon name uses the one-based
		/// macro number, for example editMacroIndex 2 loads macro-3.png. When the parsed name is
		/// empty, the name becomes MacroListStr[1] followed by "--3" for the same macro.
		/// </summary>
		private void LoadMacroDataTimer_Tick(object sender, System.EventArgs e)
		{
			this.LoadMacroDataTimer.Enabled = false;
			this.ImgMacroSelected.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("..\\Pics\\Macro\\macro-" + (Native.editMacroIndex + 1).ToString() + ".png", UriKind.Relative));
			this.listViewMacros.ItemsSource = MainWindow._Window1._MacroDetails;
			this.macroName.Text = MainWindow._Window1.parseMacroName(Native.StructMacro[Native.editMacroIndex].MacroListString);
			if (macroName.Text.Length < 1)
			{
				this.macroName.Text = Native.MacroListStr[1] + "--" + (Native.editMacroIndex + 1).ToString();
			}

			// Moves the main window's bottom tab control to its first tab.
			MainWindow._Window1.bottomTab.SelectedIndex = 0;
		}

		/// <summary>
		/// Drops are ignored while recording. Otherwise the change flags are set, even when the
		/// drop ends up changing nothing.
		/// </summary>
		private void ListBox_Drop(object sender, System.Windows.DragEventArgs e)
		{
			if (Native.isRecording) return;
			this.hasChangeMacroDetails = true;
			System.Windows.Controls.ListBox listBox = (System.Windows.Controls.ListBox)sender;
			// Palette drop: each kind opens its dialog modally and, after it closes, appends a
			// step built from values the dialog left in Native. Kinds 4 and 5 only open the main
			// window's keyboard dialog and add nothing here.
			if (this.DropSourceType == 0)
			{
				object item = e.Data.GetData(typeof(HotkeyMacro));
				HotkeyMacro option = (HotkeyMacro)item;
				if (option.No == "1")
				{

					MainWindow._Window1.selectOptionNo = 1;
					Native.dropOption = 1;
					if (this.DlgTimeForm == null)
					{
						this.DlgTimeForm = new DlgTime();
					}
					MainWindow._Window1.getMainXY();
					this.DlgTimeForm.changePos();
					this.DlgTimeForm.ShowDialog();
					// ShowDialog blocks until the dialog closes, so Native.newTimeInterval already
					// holds the chosen value. The title has the form TimeStr[0] + interval +
					// TimeStr[1], which SaveDataToFile and ModifyOneMacroItem match on.
					MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0] + Native.newTimeInterval.ToString() + Native.TimeStr[1], this.imgTime, "", ""));
				}
				else if (option.No == "2")
				{
					Native.dropOption = 2;
					if (this.MouseFormWpf == null)
					{
						this.MouseFormWpf = new MouseDialogWpf();
					}
					MainWindow._Window1.getMainXY();
					this.MouseFormWpf.InitForm();
					this.MouseFormWpf.ShowDialog();
					Native.dropOption = -1;
					// The dialog's left/right answer picks MouseString[0] or MouseString[2] for a
					// press; the release branch below picks MouseString[1] or MouseString[3].
					if (Native.isMouseLeft)
					{
						MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[0], this.imgMouseDown, "", ""));
					}
					else
					{
						MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[2], this.imgMouseDown, "", ""));
					}
					this.MouseFormWpf = null;
				}
				else if (option.No == "3")
				{
					Native.dropOption = 3;
					if (this.MouseFormWpf == null)
					{
						this.MouseFormWpf = new MouseDialogWpf();
					}
					MainWindow._Window1.getMainXY();
					this.MouseFormWpf.InitForm();
					this.MouseFormWpf.ShowDialog();
					Native.dropOption = -1;
					if (Native.isMouseLeft)
					{
						MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[1], this.imgMouseUp, "", ""));
					}
					else
					{
						MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[3], this.imgMouseUp, "", ""));
					}
					this.MouseFormWpf = null;
				}
				else if (option.No == "4")
				{
					MainWindow._Window1.selectOptionNo = 4;
					Native.dropOption = 4;
					MainWindow._Window1.setKeyboardDialog();
				}
				else if (option.No == "5")
				{

					MainWindow._Window1.selectOptionNo = 5;
					Native.dropOption = 5;
					MainWindow._Window1.setKeyboardDialog();
				}
				else if (option.No == "6")
				{
					Native.dropOption = 6;
					if (this.XyDlgWpf == null)
					{
						this.XyDlgWpf = new XyFormWpf();
					}
					MainWindow._Window1.getMainXY();
					this.XyDlgWpf.InitForm();
					this.XyDlgWpf.ShowDialog();
					Native.dropOption = -1;
					// The title "X:<x>,Y:<y>" is parsed back into numbers by the point branch of
					// SaveDataToFile.
					string pointTitle = "X:" + Native.newXPos + ",Y:" + Native.newYPos;
					MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", pointTitle, this.imgXYPoint, "", ""));
					this.XyDlgWpf = null;
				}
			}
			else
			{
				// Reorder: the target's index is read before the dragged step is removed. With
				// [A,B,C], dragging A onto C gives index 2, and removing then inserting gives
				// [B,C,A]. Dragging C onto A gives [C,A,B], and dropping a step onto itself leaves
				// the order unchanged. Nothing moves when the drop point is not over a step.
				HotkeyMacro draggedItem = e.Data.GetData(typeof(HotkeyMacro)) as HotkeyMacro;
				HotkeyMacro hotkeyMacro = RecordMacro.GetObjectDataFromPoint(listBox, e.GetPosition(listBox)) as HotkeyMacro;
				if (draggedItem != null && hotkeyMacro != null)
				{
					int selectedIndex = MainWindow._Window1._MacroDetails.IndexOf(hotkeyMacro);

					MainWindow._Window1._MacroDetails.Remove(draggedItem);
					MainWindow._Window1._MacroDetails.Insert(selectedIndex, draggedItem);

					this.listViewMacros.SelectedItem = draggedItem;
				}
			}
			Native.hasChangeMacroDetails = true;
		}

		private void editMacro(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Palette numbers map to icons: 1 time, 2 press, 3 release, 4 key down, 5 key up, 6 XY
		/// point.
		/// </summary>
		private void InitSelectOptions()
		{
			this._SelectOptions.Add(new HotkeyMacro("1", "", this.imgTime, "", ""));
			this._SelectOptions.Add(new HotkeyMacro("2", "", this.imgMouseDown, "", ""));
			this._SelectOptions.Add(new HotkeyMacro("3", "", this.imgMouseUp, "", ""));
			this._SelectOptions.Add(new HotkeyMacro("4", "", this.imgKeyDown, "", ""));
			this._SelectOptions.Add(new HotkeyMacro("5", "", this.imgKeyUp, "", ""));
			this._SelectOptions.Add(new HotkeyMacro("6", "", this.imgXYPoint, "", ""));
			this.ListBoxSelectOptions.ItemsSource = this._SelectOptions;
		}

		/// <summary>
		/// Empties the collection the main window also holds, then binds the list to that same
		/// collection again.
		/// </summary>
		private void click_removeAllMacros(object sender, System.Windows.RoutedEventArgs e)
		{
			MainWindow._Window1._MacroDetails.Clear();
			this.listViewMacros.ItemsSource = MainWindow._Window1._MacroDetails;
		}

		/// <summary>
		/// Does nothing when no step is selected.
		/// </summary>
		private void click_removeOneMacro(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.listViewMacros.SelectedIndex < 0)
			{
				return;
			}
			object selectedItem = this.listViewMacros.SelectedItem;
			HotkeyMacro item = selectedItem as HotkeyMacro;
			MainWindow._Window1._MacroDetails.Remove(item);
		}

		/// <summary>
		/// Case 1 starts recording: the control's modes are copied into Native and the main window
		/// before isRecording becomes true. recordInputOption is 0 for input modes 0 and 1 and
		/// otherwise the mode itself, and bRecordMousePoint is false only for modes 1 and 4, the
		/// same mapping optionInput_MouseDown applies. Case 0 stops recording.
		/// </summary>
		private void Record_click(object sender, System.Windows.RoutedEventArgs e)
		{
			switch (optionStartStop)
			{
				case 0:
					txtRecord.Text = Native.StartStr;
					optionStartStop = 1;
					Native.isRecording = false;
					FlashRecordTimer.Enabled = false;

					// Stopping from this button also enables the main window's RemoveItemsTimer;
					// setStopRecord does not.
					MainWindow._Window1.RemoveItemsTimer.Enabled = true;
					txtRed.Foreground = Brushes.Transparent;
					break;
				case 1:
					txtRecord.Text = Native.StopStr;
					optionStartStop = 0;
					Native.optionKeyboardMouse = this.optionKeyboardMouse;
					Native.recordInputOption = this.optionKeyboardMouse <= 1 ? 0 : this.optionKeyboardMouse;
					MainWindow._Window1.bRecordMousePoint = this.optionKeyboardMouse != 1 && this.optionKeyboardMouse != 4;
					Native.optionTimePeriod = this.optionTimePeriod;
					MainWindow._Window1.optionTimePeriod = this.optionTimePeriod;
					MainWindow._Window1.bTimerStart = false;
					Native.isRecording = true;
					FlashRecordTimer.Enabled = true;

					this.txtRed.Foreground = System.Windows.Media.Brushes.Red;
					break;
			}
		}

		/// <summary>
		/// Alternates red and transparent on each 600 ms tick. The final check forces transparent
		/// once isRecording is false, so a tick that arrives after a stop cannot leave the dot red.
		/// </summary>
		private void FlashRecordTimer_Tick(object sender, System.EventArgs e)
		{
			if (this.bFlash)
			{
				this.bFlash = false;
				this.txtRed.Foreground = System.Windows.Media.Brushes.Red;
			}
			else
			{
				this.bFlash = true;
				this.txtRed.Foreground = System.Windows.Media.Brushes.Transparent;

			}
			if (!Native.isRecording)
			{
				this.txtRed.Foreground = System.Windows.Media.Brushes.Transparent;
			}
		}

		/// <summary>
		/// Rebinds the list. When it holds more than seven steps, it scrolls the last one into
		/// view; for example, with 8 steps it scrolls to item 7.
		/// </summary>
		public void setMacros()
		{
			this.listViewMacros.ItemsSource = MainWindow._Window1._MacroDetails;
			if (MainWindow._Window1._MacroDetails.Count<HotkeyMacro>() > 7)
			{
				object item = this.listViewMacros.Items.GetItemAt(MainWindow._Window1._MacroDetails.Count<HotkeyMacro>() - 1);
				this.listViewMacros.ScrollIntoView(item);
			}
		}

		/// <summary>
		/// Copies the control's name, count and modes into the main window and then calls
		/// saveNewMacroData. Unlike saveEditData_click, it sets existAlrorix, does not check for
		/// recording, and leaves Native.hasChangeMacroDetails as it is.
		/// </summary>
		public void saveNewMacroInfo()
		{
			Native.existAlrorix = true;
			MainWindow._Window1.listViewMacrosItemsCount = this.listViewMacros.Items.Count;
			MainWindow._Window1.macroNameText = this.macroName.Text;
			MainWindow._Window1.optionRun = this.optionRun;
			MainWindow._Window1.optionKeyboardMouse = this.optionKeyboardMouse;
			MainWindow._Window1.optionTimePeriod = this.optionTimePeriod;
			MainWindow._Window1.saveNewMacroData();
			this.hasChangeMacroDetails = false;
		}

		private void saveEditData_click(object sender, System.EventArgs e)
		{
			// While recording, a warning is shown with Native.isExistRecordingDlg true for as long
			// as the box is open, and nothing is saved. Export and import use the same guard.
			if (Native.isRecording)
			{
				Native.isExistRecordingDlg = true;
				System.Windows.MessageBox.Show("Recording...", "Warning!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
				Native.isExistRecordingDlg = false;
				return;
			}
			// Moves keyboard focus to the zero-size btnFocusTarget, away from the name box and the
			// lists.
			Keyboard.Focus(this.btnFocusTarget);
			MainWindow._Window1.setBlock(true);
			MainWindow._Window1.listViewMacrosItemsCount = this.listViewMacros.Items.Count;
			MainWindow._Window1.macroNameText = this.macroName.Text;
			MainWindow._Window1.optionRun = this.optionRun;
			MainWindow._Window1.optionKeyboardMouse = this.optionKeyboardMouse;
			MainWindow._Window1.optionTimePeriod = this.optionTimePeriod;
			MainWindow._Window1.saveNewMacroData();
			this.hasChangeMacroDetails = false;
			Native.hasChangeMacroDetails = false;
		}

		/// <summary>
		/// Toggles Native.Pause2Stop and shows the matching label, the same choice InitStrings
		/// makes at startup.
		/// </summary>
		private void pause_click(object sender, System.Windows.RoutedEventArgs e)
		{
			Native.Pause2Stop = !Native.Pause2Stop;
			if (Native.Pause2Stop)
			{
				txtPause.Text = Native.UsePauseStr;
			}
			else
			{
				txtPause.Text = Native.NotUsePauseStr;
			}
		}

		/// <summary>
		/// Exports the list as byte values: one header byte, then one record per step whose title
		/// matches a known form. An empty list returns before any dialog is shown.
		/// </summary>
		private void SaveDataToFile(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.listViewMacros.Items.Count < 1)
			{
				return;
			}
			// The main window's position is stored in Native before the export dialog's changePos
			// is called.
			Native.XPos = System.Windows.Application.Current.MainWindow.Left;
			Native.YPos = System.Windows.Application.Current.MainWindow.Top;
			if (Native.isRecording)
			{
				Native.isExistRecordingDlg = true;
				System.Windows.MessageBox.Show("Recording...", "Warning!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
				Native.isExistRecordingDlg = false;
				return;
			}
			string exportFileName = "default.ini";
			// Cleared before the dialog opens, so an empty name afterwards means no file was
			// chosen and the export stops.
			Native.exportFileName = "";
			if (this.ExportFileForm == null)
			{
				this.ExportFileForm = new ExportFile();
			}
			this.ExportFileForm.changePos();
			this.ExportFileForm.ShowDialog();
			if (Native.exportFileName.Length < 1)
			{
				return;
			}
			exportFileName = Native.exportFileName;
			// A fixed 4096-byte buffer prefilled with 255, so any padding byte not set explicitly
			// is 255.
			byte[] array = new byte[4096];
			int num = 0;
			for (int i = 0; i < 4096; i++)
			{
				array[i] = 255;
			}
			// Header byte from the run and time modes: run 0 gives 128, 129, 130, run 1 gives 136,
			// 137, 138, and run 2 gives 140, 141, 142, for time modes 0, 1, 2 respectively.
			// SetMacroList maps these back. Any other run value leaves the byte at 255.
			if (this.optionRun == 0)
			{
				if (this.optionTimePeriod == 0)
				{
					array[0] = 128;
				}
				else if (this.optionTimePeriod == 1)
				{
					array[0] = 129;
				}
				else
				{
					array[0] = 130;
				}
			}
			else if (this.optionRun == 1)
			{
				if (this.optionTimePeriod == 0)
				{
					array[0] = 136;
				}
				else if (this.optionTimePeriod == 1)
				{
					array[0] = 137;
				}
				else
				{
					array[0] = 138;
				}
			}
			else if (this.optionRun == 2)
			{
				if (this.optionTimePeriod == 0)
				{
					array[0] = 140;
				}
				else if (this.optionTimePeriod == 1)
				{
					array[0] = 141;
				}
				else
				{
					array[0] = 142;
				}
			}
			// num is the next free index in the buffer; the header takes index 0.
			num++;
			using (System.Collections.Generic.IEnumerator<HotkeyMacro> enumerator = MainWindow._Window1._MacroDetails.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					HotkeyMacro current = enumerator.Current;
					// Titles are tested in this order with IndexOf, so a title that contains an
					// earlier branch's string is handled by that branch. Steps that match no
					// branch write nothing.
					if (current.Title.IndexOf(Native.KeyboardString[1]) > -1)
					{
						int keyId = 0;
						keyId = Convert.ToInt32(current.Id);
						// A key-down step whose Id is one of these sixteen values and whose title
						// has no "Alt" or "ALT" is written as tag 50 and the Id in little-endian
						// order: 548 gives 50, 36, 2. Any other key gives 34, the Id's low byte,
						// and 255.
						bool isConsumerKey = keyId == 176 || keyId == 205 || keyId == 548 || keyId == 549 || keyId == 226 || keyId == 394 || keyId == 183 || keyId == 547 || keyId == 554 || keyId == 545 || keyId == 387 || keyId == 233 || keyId == 234 || keyId == 181 || keyId == 182 || keyId == 402;
						if (isConsumerKey && current.Title.IndexOf("Alt") < 0 && current.Title.IndexOf("ALT") < 0)
						{
							array[num] = 50;
							num++;
							byte[] idBytes = new byte[2];
							idBytes[0] = (byte)(keyId & 255);
							idBytes[1] = (byte)(keyId >> 8 & 255);
							array[num] = idBytes[0];
							num++;
							array[num] = idBytes[1];
							num++;
						}
						else
						{
							array[num] = 34;
							num++;
							array[num] = (byte)(keyId & 255);
							num++;
							array[num] = 255;
							num++;
						}
					}
					else if (current.Title.IndexOf(Native.KeyboardString[2]) > -1)
					{
						if (current.Title.IndexOf("Multi-Media") > 0)
						{
							array[num] = 82;
							num++;
							array[num] = 0;
							num++;
							array[num] = 0;
							num++;
						}
						else
						{
							int keyId = 0;
							keyId = Convert.ToInt32(current.Id);
							bool isConsumerKey = keyId == 176 || keyId == 205 || keyId == 548 || keyId == 549 || keyId == 226 || keyId == 394 || keyId == 183 || keyId == 547 || keyId == 554 || keyId == 545 || keyId == 387 || keyId == 233 || keyId == 234 || keyId == 181 || keyId == 182 || keyId == 402;
							if (isConsumerKey && current.Title.IndexOf("Alt") < 0 && current.Title.IndexOf("ALT") < 0)
							{
								array[num] = 82;
								num++;
								array[num] = 0;
								num++;
								array[num] = 0;
								num++;
							}
							else
							{
								array[num] = 40;
								num++;
								array[num] = (byte)(keyId & 255);
								num++;
								array[num] = 255;
								num++;
							}
						}
					}
					else if (current.Title.IndexOf(Native.MouseString[0]) > -1)
					{
						array[num] = 17;
						num++;
						array[num] = 255;
						num++;
					}
					else if (current.Title.IndexOf(Native.MouseString[1]) > -1)
					{
						array[num] = 26;
						num++;
						array[num] = 255;
						num++;
						array[num] = 255;
						num++;
						array[num] = 255;
						num++;
						array[num] = 255;
						num++;
						array[num] = 255;
						num++;
					}
					else if (current.Title.IndexOf(Native.MouseString[2]) > -1)
					{
						array[num] = 18;
						num++;
						array[num] = 255;
						num++;
					}
					else if (current.Title.IndexOf(Native.MouseString[3]) > -1)
					{
						array[num] = 27;
						num++;
						array[num] = 255;
						num++;
					}
					else if (current.Title.IndexOf(Native.MouseString[4]) > -1)
					{
						array[num] = 20;
						num++;
						array[num] = 255;
						num++;
					}
					else if (current.Title.IndexOf(Native.MouseString[5]) > -1)
					{
						array[num] = 29;
						num++;
						array[num] = 255;
						num++;
					}
					else if (current.Title.IndexOf(Native.MouseString[6]) > -1)
					{
						array[num] = 24;
						num++;
						array[num] = 255;
						num++;
					}
					else if (current.Title.IndexOf(Native.MouseString[7]) > -1)
					{
						array[num] = 33;
						num++;
						array[num] = 255;
						num++;
					}
					else if (current.Title.IndexOf(Native.MouseString[8]) > -1)
					{
						array[num] = 32;
						num++;
						array[num] = 255;
						num++;
					}
					else if (current.Title.IndexOf(Native.MouseString[9]) > -1)
					{
						array[num] = 41;
						num++;
						array[num] = 255;
						num++;
					}
					else if (current.Title.IndexOf(Native.MouseString[10]) > -1)
					{
						array[num] = 80;
						num++;
						array[num] = 255;
						num++;
					}
					else if (current.Title.IndexOf(Native.MouseString[11]) > -1)
					{
						array[num] = 48;
						num++;
						array[num] = 255;
						num++;
					}
					else if (current.Title.IndexOf("X:") > -1)
					{
						// A point is written as tag 26, then x and y scaled to 0 to 32767 of
						// Native.realX and realY, each low byte first, then 255. For "X:960,Y:540"
						// on a screen 1920 wide, 960 * 32767 / 1920 = 16383, which is written as
						// 255, 63.
						int monitorWidth = Native.realX;
						int monitorHeight = Native.realY;
						int commaIndex = current.Title.IndexOf(",");
						// The x text lies between "X:" and the comma; the y text runs from just
						// after "Y:" to the end of the title, for example "540" in "X:960,Y:540".
						string xText = current.Title.Substring(2, commaIndex - 2);
						array[num] = 26;
						num++;
						int x = Convert.ToInt32(xText);
						int scaledX = x * 32767 / monitorWidth;
						int xLow = scaledX % 256;
						int xHigh = scaledX / 256;
						array[num] = (byte)xLow;
						num++;
						array[num] = (byte)xHigh;
						num++;
						int yIndex = current.Title.IndexOf("Y:");
						string yText = current.Title.Substring(yIndex + 2, current.Title.Length - (yIndex + 1) - 1);
						int y = Convert.ToInt32(yText);
						int scaledY = y * 32767 / monitorHeight;
						int yLow = scaledY % 256;
						int yHigh = scaledY / 256;
						array[num] = (byte)yLow;
						num++;
						array[num] = (byte)yHigh;
						num++;
						array[num] = 255;
						num++;
					}
					else if (current.Title.IndexOf(Native.TimeStr[0]) > -1)
					{
						// The number is the text between TimeStr[0] and TimeStr[1]. Values above
						// 255 are written as tag 67 then high byte then low byte: 1000 gives 67,
						// 3, 232. Smaller values give 65, the value, and 0.
						string delayText = current.Title.Substring(Native.TimeStr[0].Length, current.Title.Length - Native.TimeStr[0].Length - Native.TimeStr[1].Length);
						if (Convert.ToInt32(delayText) > 255)
						{
							array[num] = 67;
							num++;
							int delay = Convert.ToInt32(delayText);
							byte[] delayBytes = new byte[2];
							delayBytes[0] = (byte)(delay & 255);
							delayBytes[1] = (byte)(delay >> 8 & 255);
							array[num] = delayBytes[1];
							num++;
							array[num] = delayBytes[0];
							num++;
						}
						else
						{
							array[num] = 65;
							num++;
							array[num] = (byte)(Convert.ToInt32(delayText) & 255);
							num++;
							array[num] = 0;
							num++;
						}
					}
				}
			}
			// The file is written only when num > 2, that is, when at least one record was added.
			// Any existing file is deleted first, so AppendText starts from an empty file. The
			// layout is "[MacroK]", "count=N", then "i=value" for i from 0 to N-1, the format
			// ReadDataFromFile expects.
			if (num > 2)
			{
				FileInfo fileInfo = new FileInfo(exportFileName);
				if (System.IO.File.Exists(exportFileName))
				{
					fileInfo.Delete();
				}
				using (StreamWriter streamWriter = fileInfo.AppendText())
				{
					streamWriter.WriteLine("[MacroK]");
					streamWriter.WriteLine("count=" + num.ToString());
					for (int j = 0; j < num; j++)
					{
						streamWriter.WriteLine(j.ToString() + "=" + array[j].ToString());
					}
				}
			}
		}

		private void ReadDataFromFile(object sender, System.EventArgs e)
		{
			if (Native.isRecording)
			{
				Native.isExistRecordingDlg = true;
				System.Windows.MessageBox.Show("Recording...", "Warning!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
				Native.isExistRecordingDlg = false;
				return;
			}
			Native.XPos = System.Windows.Application.Current.MainWindow.Left;
			Native.YPos = System.Windows.Application.Current.MainWindow.Top;
			string fileName = "";
			int byteCount = 0;
			// Cleared before the open dialog runs, so an empty name afterwards means no file was
			// chosen.
			Native.importFileName = "";
			if (this.OpenFileForm == null)
			{
				this.OpenFileForm = new OpenFile();
			}
			this.OpenFileForm.changePos();
			this.OpenFileForm.ShowDialog();
			if (Native.importFileName.Length < 1)
			{
				return;
			}
			fileName = Native.importFileName;
			using (StreamReader streamReader = new StreamReader(fileName))
			{
				string line = "";
				// Nothing changes unless the first line is exactly "[MacroK]". The count is the
				// text after '=' on the second line, and a count of 0 returns with the list
				// untouched.
				if (streamReader.ReadLine() != "[MacroK]")
				{
					return;
				}
				line = streamReader.ReadLine();
				int countSeparator = line.IndexOf("=");
				byteCount = Convert.ToInt32(line.Substring(countSeparator + 1, line.Length - countSeparator - 1));
				if (byteCount == 0)
				{
					return;
				}
				this.m_str_char = new byte[byteCount];
				int separator = 0;
				int byteValue = 0;
				int byteIndex = 0;
				// Each following line's value after '=' is stored in file order; the number before
				// '=' is never read. Values are cast to byte, so 300 would become 44.
				while ((line = streamReader.ReadLine()) != null)
				{
					separator = line.IndexOf("=");
					byteValue = Convert.ToInt32(line.Substring(separator + 1, line.Length - separator - 1));
					this.m_str_char[byteIndex] = (byte)byteValue;
					byteIndex++;
				}
			}
			// The list is rebuilt only after the whole file has been read and the reader closed.
			this.SetMacroList(byteCount);
			this.hasChangeMacroDetails = true;
		}
		
		/// <summary>
		/// Rebuilds the shared list from m_str_char. The header byte at index 0 sets the run and
		/// time modes; a header matching none of the nine values leaves the current modes in place.
		/// </summary>
		private void SetMacroList(int total)
		{
			MainWindow._Window1._MacroDetails.Clear();
			this.listViewMacros.ItemsSource = MainWindow._Window1._MacroDetails;
			if (this.m_str_char[0] == 128)
			{
				this.optionRun = 0;
				this.optionTimePeriod = 0;
			}
			else if (this.m_str_char[0] == 129)
			{
				this.optionRun = 0;
				this.optionTimePeriod = 1;
			}
			else if (this.m_str_char[0] == 130)
			{
				this.optionRun = 0;
				this.optionTimePeriod = 2;
			}
			else if (this.m_str_char[0] == 136)
			{
				this.optionRun = 1;
				this.optionTimePeriod = 0;
			}
			else if (this.m_str_char[0] == 137)
			{
				this.optionRun = 1;
				this.optionTimePeriod = 1;
			}
			else if (this.m_str_char[0] == 138)
			{
				this.optionRun = 1;
				this.optionTimePeriod = 2;
			}
			else if (this.m_str_char[0] == 140)
			{
				this.optionRun = 2;
				this.optionTimePeriod = 0;
			}
			else if (this.m_str_char[0] == 141)
			{
				this.optionRun = 2;
				this.optionTimePeriod = 1;
			}
			else if (this.m_str_char[0] == 142)
			{
				this.optionRun = 2;
				this.optionTimePeriod = 2;
			}
			// The labels and the recorders take the header's options, as at the start.
			this.txtTimeOption.Text = Native.TimeIntervalStr[(this.optionTimePeriod + 1) % 3];
			this.txtRunOption.Text = Native.RunModeStr[this.optionRun];
			Native.isRecordPeriodTime = this.optionTimePeriod != 2;
			StringBuilder stringBuilder = new StringBuilder(100);
			System.Windows.Media.Imaging.BitmapImage image = null;
			// Walks the bytes from index 1. Each branch advances i past its own payload. Bytes
			// that match no tag, such as the 255 after a key record or the 0 after a short delay,
			// are passed over by the loop's own increment.
			for (int i = 1; i < total; i++)
			{
				if (this.m_str_char[i] == 34)
				{
					i++;
					// The stored byte goes through MapCodeMKandHW. The low byte of the result,
					// shifted left 16, becomes the lParam for GetKeyNameText; the 57344 mask test
					// and two exact lParam values add bits first. The title is KeyboardString[1]
					// plus the key name, and the stored byte becomes the step's Id that
					// SaveDataToFile converts again.
					int keyCode = MainWindow._Window1.MapCodeMKandHW(true, this.m_str_char[i]);
					int lParam = (byte)keyCode << 16;
					if ((keyCode & 57344) > 0)
					{
						lParam |= 16777216;
					}
					if (lParam == 4521984)
					{
						lParam |= 16777216;
					}
					if (lParam == 12910592)
					{
						lParam |= 4521984;
					}
					Win32.GetKeyNameText(lParam, stringBuilder, 100);
					MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.KeyboardString[1].ToString() + " " + stringBuilder.ToString(), this.imgKeyDown, "", ((int)this.m_str_char[i]).ToString()));
				}
				else if (this.m_str_char[i] == 40)
				{
					i++;
					int keyCode = MainWindow._Window1.MapCodeMKandHW(true, this.m_str_char[i]);
					int lParam = (byte)keyCode << 16;
					if ((keyCode & 57344) > 0)
					{
						lParam |= 16777216;
					}
					if (lParam == 4521984)
					{
						lParam |= 16777216;
					}
					if (lParam == 12910592)
					{
						lParam |= 4521984;
					}
					Win32.GetKeyNameText(lParam, stringBuilder, 100);
					MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.KeyboardString[2].ToString() + " " + stringBuilder.ToString(), this.imgKeyUp, "", ((int)this.m_str_char[i]).ToString()));
				}
				else if (this.m_str_char[i] == 50 || this.m_str_char[i] == 82)
				{
					byte[] codeBytes = new byte[2];
					i++;
					codeBytes[0] = this.m_str_char[i];
					i++;
					codeBytes[1] = this.m_str_char[i];
					// The two bytes are read little-endian: 36, 2 gives 36 + 2 * 256 = 548, which
					// is kept as the step's Id.
					int low = codeBytes[0];
					int high = codeBytes[1] * 256;
					int key = low + high;
					// The release encodings (tag 82, or 50/82 with a zero low byte) become a
					// Multi-Media release entry. Otherwise the two bytes form the consumer key,
					// kept as the entry's Id.
					if (low == 0)
					{
						MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.KeyboardString[2].ToString() + " Multi-Media", this.imgMouseDown, "", ""));
					}
					else
					{
						MainWindow._Window1.sc_convert_consumer_key(key);
						MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.KeyboardString[1].ToString() + " Multi-Media", this.imgMouseDown, "", key.ToString()));
					}
				}
				else if (this.m_str_char[i] == 17)
				{
					MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[0].ToString(), this.imgMouseDown, "", ""));
				}
				else if (this.m_str_char[i] == 26)
				{
					// Reads five payload bytes. If all are 255, the step is MouseString[1].
					// Otherwise it is a point: x = (high * 256 + low) * realX / 32767, plus 1 when
					// the scaled value is nonzero. 16383 on a screen 1920 wide gives 959 and then
					// 960, the value that was exported.
					byte[] pointBytes = new byte[5];
					i++;
					pointBytes[0] = this.m_str_char[i];
					i++;
					pointBytes[1] = this.m_str_char[i];
					i++;
					pointBytes[2] = this.m_str_char[i];
					i++;
					pointBytes[3] = this.m_str_char[i];
					i++;
					pointBytes[4] = this.m_str_char[i];
					if (pointBytes[0] == 255 && pointBytes[1] == 255 && pointBytes[2] == 255 && pointBytes[3] == 255 && pointBytes[4] == 255)
					{
						MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[1].ToString(), this.imgMouseUp, "", ""));
					}
					else
					{
						int monitorWidth = Native.realX;
						int monitorHeight = Native.realY;
						byte xLow = pointBytes[0];
						byte xHigh = pointBytes[1];
						int scaledX = xHigh * 256 + xLow;
						int x = scaledX * monitorWidth / 32767;
						byte yLow = pointBytes[2];
						byte yHigh = pointBytes[3];
						int scaledY = yHigh * 256 + yLow;
						int y = scaledY * monitorHeight / 32767;
						if (xLow != 0 || xHigh != 0)
						{
							x++;
						}
						if (yLow != 0 || yHigh != 0)
						{
							y++;
						}
						MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", "X:" + x.ToString() + ",Y:" + y.ToString(), this.imgXYPoint, "", ""));
					}
				}
				else if (this.m_str_char[i] == 18)
				{
					// These mouse tags have no payload and their steps get no image.
					MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[2].ToString(), image, "", ""));
				}
				else if (this.m_str_char[i] == 27)
				{
					MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[3].ToString(), image, "", ""));
				}
				else if (this.m_str_char[i] == 20)
				{
					MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[4].ToString(), image, "", ""));
				}
				else if (this.m_str_char[i] == 29)
				{
					MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[5].ToString(), image, "", ""));
				}
				else if (this.m_str_char[i] == 24)
				{
					MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[6].ToString(), image, "", ""));
				}
				else if (this.m_str_char[i] == 33)
				{
					MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[7].ToString(), image, "", ""));
				}
				else if (this.m_str_char[i] == 32)
				{
					MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[8].ToString(), image, "", ""));
				}
				else if (this.m_str_char[i] == 41)
				{
					MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[9].ToString(), image, "", ""));
				}
				else if (this.m_str_char[i] == 80)
				{
					MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[10].ToString(), image, "", ""));
				}
				else if (this.m_str_char[i] == 48)
				{
					MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[11].ToString(), image, "", ""));
				}
				else if (this.m_str_char[i] == 67)
				{
					byte[] delayBytes = new byte[2];
					i++;
					delayBytes[0] = this.m_str_char[i];
					i++;
					delayBytes[1] = this.m_str_char[i];
					// Long delays are read big-endian: 3, 232 gives 3 * 256 + 232 = 1000, which is
					// also kept in m_timecount.
					int low = delayBytes[1];
					int high = delayBytes[0] * 256;
					int delay = low + high;
					MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0].ToString() + delay.ToString() + Native.TimeStr[1].ToString(), this.imgTime, "", ""));
					this.m_timecount = delay;
				}
				else if (this.m_str_char[i] == 65)
				{
					i++;
					// A short delay takes one byte; the 0 written after it is left for the loop to
					// pass over.
					int delay = this.m_str_char[i];
					MainWindow._Window1._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0].ToString() + delay.ToString() + Native.TimeStr[1].ToString(), this.imgTime, "", ""));
				}
			}
			this.listViewMacros.ItemsSource = MainWindow._Window1._MacroDetails;
		}

		/// <summary>
		/// Finds the palette entry under the pointer and starts a move drag with DropSourceType 0.
		/// DoDragDrop returns only when the drag ends, so focus moves to btnFocusTarget after the
		/// drop has been handled.
		/// </summary>
		private void ListBox_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			System.Windows.Controls.ListBox listBox = (System.Windows.Controls.ListBox)sender;
			this.dragSource = listBox;
			object dataFromListBox = RecordMacro.GetDataFromListBox(this.dragSource, e.GetPosition(listBox));
			if (dataFromListBox != null)
			{
				this.DropSourceType = 0;
				System.Windows.DragDrop.DoDragDrop(listBox, dataFromListBox, System.Windows.DragDropEffects.Move);
				Keyboard.Focus(this.btnFocusTarget);
			}
		}

		private void listViewMacros_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// A double-click edits the selected step; a single press over a step starts a reorder
			// drag with DropSourceType 1.
			if (e.ChangedButton == System.Windows.Input.MouseButton.Left && e.ClickCount == 2)
			{
				this.ModifyOneMacroItem();
				return;
			}
			System.Windows.Controls.ListBox listBox = sender as System.Windows.Controls.ListBox;
			HotkeyMacro hotkeyMacro = RecordMacro.GetObjectDataFromPoint(listBox, e.GetPosition(listBox)) as HotkeyMacro;
			if (hotkeyMacro != null)
			{
				this.DropSourceType = 1;
				System.Windows.DragDrop.DoDragDrop(listBox, hotkeyMacro, System.Windows.DragDropEffects.Move);
			}
		}

		/// <summary>
		/// Hit-tests the point, then walks up the visual parents until ItemFromContainer returns
		/// the data item for a container. It returns null when nothing is hit or when the walk
		/// reaches the ListBox itself.
		/// </summary>
		private static object GetObjectDataFromPoint(System.Windows.Controls.ListBox source, System.Windows.Point point)
		{
			System.Windows.UIElement uIElement = source.InputHitTest(point) as System.Windows.UIElement;
			if (uIElement != null)
			{
				object obj = System.Windows.DependencyProperty.UnsetValue;
				while (obj == System.Windows.DependencyProperty.UnsetValue)
				{
					obj = source.ItemContainerGenerator.ItemFromContainer(uIElement);
					if (obj == System.Windows.DependencyProperty.UnsetValue)
					{
						uIElement = (System.Windows.Media.VisualTreeHelper.GetParent(uIElement) as System.Windows.UIElement);
					}
					if (uIElement == source)
					{
						return null;
					}
				}
				if (obj != System.Windows.DependencyProperty.UnsetValue)
				{
					return obj;
				}
			}
			return null;
		}

		/// <summary>
		/// Same walk as GetObjectDataFromPoint; it is used for presses on the palette.
		/// </summary>
		private static object GetDataFromListBox(System.Windows.Controls.ListBox source, System.Windows.Point point)
		{
			System.Windows.UIElement uIElement = source.InputHitTest(point) as System.Windows.UIElement;
			if (uIElement != null)
			{
				object obj = System.Windows.DependencyProperty.UnsetValue;
				while (obj == System.Windows.DependencyProperty.UnsetValue)
				{
					obj = source.ItemContainerGenerator.ItemFromContainer(uIElement);
					if (obj == System.Windows.DependencyProperty.UnsetValue)
					{
						uIElement = (System.Windows.Media.VisualTreeHelper.GetParent(uIElement) as System.Windows.UIElement);
					}
					if (uIElement == source)
					{
						return null;
					}
				}
				if (obj != System.Windows.DependencyProperty.UnsetValue)
				{
					return obj;
				}
			}
			return null;
		}

		/// <summary>
		/// Picks the editor from the title, in this order: time, MouseString[0] to [3], key down,
		/// key up, point. Each branch removes the step and inserts its replacement at the saved
		/// index, so [A,T,B] with T edited stays in the form [A,T',B]. Press steps reopen the press
		/// dialog and release steps the release dialog, and the left/right answer can change which
		/// string the step ends up with.
		/// </summary>
		private void ModifyOneMacroItem()
		{
			if (this.listViewMacros.SelectedIndex < 0)
			{
				return;
			}
			object selectedItem = this.listViewMacros.SelectedItem;
			HotkeyMacro item = selectedItem as HotkeyMacro;
			int selectedIndex = this.listViewMacros.SelectedIndex;
			if (item.Title.IndexOf(Native.TimeStr[0]) > -1)
			{
				MainWindow._Window1.selectOptionNo = 1;
				Native.dropOption = 1;
				if (this.DlgTimeForm == null)
				{
					this.DlgTimeForm = new DlgTime();
				}
				// These branches store the main window's position in Native themselves, where the
				// drop handler calls getMainXY.
				Native.XPos = System.Windows.Application.Current.MainWindow.Left;
				Native.YPos = System.Windows.Application.Current.MainWindow.Top;
				this.DlgTimeForm.changePos();
				this.DlgTimeForm.ShowDialog();
				MainWindow._Window1._MacroDetails.Remove(item);
				HotkeyMacro replacement = new HotkeyMacro("", Native.TimeStr[0] + Native.newTimeInterval.ToString() + Native.TimeStr[1], this.imgTime, "", "");
				MainWindow._Window1._MacroDetails.Insert(selectedIndex, replacement);
				return;
			}
			if (item.Title.IndexOf(Native.MouseString[0]) > -1)
			{
				Native.dropOption = 2;
				if (this.MouseFormWpf == null)
				{
					this.MouseFormWpf = new MouseDialogWpf();
				}
				Native.XPos = System.Windows.Application.Current.MainWindow.Left;
				Native.YPos = System.Windows.Application.Current.MainWindow.Top;
				this.MouseFormWpf.InitForm();
				this.MouseFormWpf.ShowDialog();
				Native.dropOption = -1;
				MainWindow._Window1._MacroDetails.Remove(item);
				if (Native.isMouseLeft)
				{
					HotkeyMacro replacement = new HotkeyMacro("", Native.MouseString[0], this.imgMouseDown, "", "");
					MainWindow._Window1._MacroDetails.Insert(selectedIndex, replacement);
				}
				else
				{
					HotkeyMacro replacement = new HotkeyMacro("", Native.MouseString[2], this.imgMouseDown, "", "");
					MainWindow._Window1._MacroDetails.Insert(selectedIndex, replacement);
				}
				this.MouseFormWpf = null;
				return;
			}
			if (item.Title.IndexOf(Native.MouseString[1]) > -1)
			{
				Native.dropOption = 3;
				if (this.MouseFormWpf == null)
				{
					this.MouseFormWpf = new MouseDialogWpf();
				}
				Native.XPos = System.Windows.Application.Current.MainWindow.Left;
				Native.YPos = System.Windows.Application.Current.MainWindow.Top;
				this.MouseFormWpf.InitForm();
				this.MouseFormWpf.ShowDialog();
				Native.dropOption = -1;
				MainWindow._Window1._MacroDetails.Remove(item);
				if (Native.isMouseLeft)
				{
					HotkeyMacro replacement = new HotkeyMacro("", Native.MouseString[1], this.imgMouseUp, "", "");
					MainWindow._Window1._MacroDetails.Insert(selectedIndex, replacement);
				}
				else
				{
					HotkeyMacro replacement = new HotkeyMacro("", Native.MouseString[3], this.imgMouseUp, "", "");
					MainWindow._Window1._MacroDetails.Insert(selectedIndex, replacement);
				}
				this.MouseFormWpf = null;
				return;
			}
			if (item.Title.IndexOf(Native.MouseString[2]) > -1)
			{
				Native.dropOption = 2;
				if (this.MouseFormWpf == null)
				{
					this.MouseFormWpf = new MouseDialogWpf();
				}
				Native.XPos = System.Windows.Application.Current.MainWindow.Left;
				Native.YPos = System.Windows.Application.Current.MainWindow.Top;
				this.MouseFormWpf.InitForm();
				this.MouseFormWpf.ShowDialog();
				Native.dropOption = -1;
				MainWindow._Window1._MacroDetails.Remove(item);
				if (Native.isMouseLeft)
				{
					HotkeyMacro replacement = new HotkeyMacro("", Native.MouseString[0], this.imgMouseDown, "", "");
					MainWindow._Window1._MacroDetails.Insert(selectedIndex, replacement);
				}
				else
				{
					HotkeyMacro replacement = new HotkeyMacro("", Native.MouseString[2], this.imgMouseDown, "", "");
					MainWindow._Window1._MacroDetails.Insert(selectedIndex, replacement);
				}
				this.MouseFormWpf = null;
				return;
			}
			if (item.Title.IndexOf(Native.MouseString[3]) > -1)
			{
				Native.dropOption = 3;
				if (this.MouseFormWpf == null)
				{
					this.MouseFormWpf = new MouseDialogWpf();
				}
				Native.XPos = System.Windows.Application.Current.MainWindow.Left;
				Native.YPos = System.Windows.Application.Current.MainWindow.Top;
				this.MouseFormWpf.InitForm();
				this.MouseFormWpf.ShowDialog();
				Native.dropOption = -1;
				MainWindow._Window1._MacroDetails.Remove(item);
				if (Native.isMouseLeft)
				{
					HotkeyMacro replacement = new HotkeyMacro("", Native.MouseString[1], this.imgMouseUp, "", "");
					MainWindow._Window1._MacroDetails.Insert(selectedIndex, replacement);
				}
				else
				{
					HotkeyMacro replacement = new HotkeyMacro("", Native.MouseString[3], this.imgMouseUp, "", "");
					MainWindow._Window1._MacroDetails.Insert(selectedIndex, replacement);
				}
				this.MouseFormWpf = null;
				return;
			}
			if (item.Title.IndexOf(Native.KeyboardString[1]) > -1)
			{
				// Keyboard edits use options 14/15, unlike 4/5 for a new drop. The entry is replaced
				// by MainWindow once the key is captured.
				MainWindow._Window1.selectOptionNo = 14;
				Native.dropOption = 14;
				MainWindow._Window1.setKeyboardDialog();
				return;
			}
			if (item.Title.IndexOf(Native.KeyboardString[2]) > -1)
			{
				MainWindow._Window1.selectOptionNo = 15;
				Native.dropOption = 15;
				MainWindow._Window1.setKeyboardDialog();
				return;
			}
			// Any title containing both "X" and "Y" that failed the earlier tests reaches this
			// branch.
			if (item.Title.IndexOf("X") > -1 && item.Title.IndexOf("Y") > -1)
			{
				Native.dropOption = 6;
				// The XY dialog opens from XyTimer_Tick 300 ms later, not from inside this
				// mouse handler, so its hook does not take the release of this double-click.
				this.XyTimer.Enabled = true;
			}
		}

		/// <summary>
		/// Disables itself, so it runs once. After the XY dialog closes, it replaces whichever step
		/// is selected at that moment with the new "X:...,Y:..." title.
		/// </summary>
		private void XyTimer_Tick(object sender, System.EventArgs e)
		{
			this.XyTimer.Enabled = false;
			if (this.XyDlgWpf == null)
			{
				this.XyDlgWpf = new XyFormWpf();
			}
			MainWindow._Window1.getMainXY();
			this.XyDlgWpf.InitForm();
			this.XyDlgWpf.ShowDialog();
			Native.dropOption = -1;
			this.XyDlgWpf = null;
			HotkeyMacro item = this.listViewMacros.SelectedItem as HotkeyMacro;
			int selectedIndex = this.listViewMacros.SelectedIndex;
			MainWindow._Window1._MacroDetails.Remove(item);
			MainWindow._Window1._MacroDetails.Insert(selectedIndex, new HotkeyMacro("", "X:" + Native.newXPos + ",Y:" + Native.newYPos, this.imgXYPoint, "", ""));
		}

		/// <summary>
		/// Cycles the run mode 0 to 1 to 2 and back to 0, shows RunModeStr for the new value, and
		/// copies it to the main window, all between setBlock(true) and setBlock(false).
		/// </summary>
		private void optionRun_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			MainWindow._Window1.setBlock(true);
			int num = this.optionRun;
			if (num != 0)
			{
				if (num != 1)
				{
					if (num == 2)
					{
						this.txtRunOption.Text = Native.RunModeStr[0];
						this.optionRun = 0;
					}
				}
				else
				{
					this.txtRunOption.Text = Native.RunModeStr[2];
					this.optionRun = 2;
				}
			}
			else
			{
				this.txtRunOption.Text = Native.RunModeStr[1];
				this.optionRun = 1;
			}
			MainWindow._Window1.optionRun = this.optionRun;
			MainWindow._Window1.setBlock(false);
		}

		/// <summary>
		/// Cycles the time mode 0 to 1 to 2 and back to 0, with the label index (mode + 1) % 3 as
		/// in InitStrings. Mode 1 also opens the time dialog and stores the chosen interval as text
		/// in the main window's NewPeriodTime. isRecordPeriodTime ends up false only in mode 2.
		/// </summary>
		private void optionTime_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			MainWindow._Window1.setBlock(true);
			int num = this.optionTimePeriod;
			if (num != 0)
			{
				if (num != 1)
				{
					if (num == 2)
					{
						this.txtTimeOption.Text = Native.TimeIntervalStr[1];
						this.optionTimePeriod = 0;
						Native.isRecordPeriodTime = true;
					}
				}
				else
				{
					this.txtTimeOption.Text = Native.TimeIntervalStr[0];
					this.optionTimePeriod = 2;
					Native.isRecordPeriodTime = false;
				}
			}
			else
			{
				this.txtTimeOption.Text = Native.TimeIntervalStr[2];
				this.optionTimePeriod = 1;
				Native.isRecordPeriodTime = true;
			}
			MainWindow._Window1.optionTimePeriod = this.optionTimePeriod;
			switch (this.optionTimePeriod)
			{
			case 0:
				Native.isRecordPeriodTime = true;
				break;
			case 1:
				Native.dropOption = 1;
				if (this.DlgTimeForm == null)
				{
					this.DlgTimeForm = new DlgTime();
				}
				Native.XPos = System.Windows.Application.Current.MainWindow.Left;
				Native.YPos = System.Windows.Application.Current.MainWindow.Top;
				this.DlgTimeForm.changePos();
				this.DlgTimeForm.ShowDialog();
				MainWindow._Window1.NewPeriodTime = Native.newTimeInterval.ToString();
				break;
			case 2:
				Native.isRecordPeriodTime = false;
				break;
			}
			MainWindow._Window1.setBlock(false);
		}

		private void optionInput_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			MainWindow._Window1.setBlock(true);
			// Cycles 0..4. The second switch sets bRecordMousePoint (false for modes 1 and 4) and
			// recordInputOption (0 for modes 0 and 1, else the mode number).
			switch (this.optionKeyboardMouse)
			{
				case 0:
					this.optionKeyboardMouse = 1;
					this.txtInputOption.Text = Native.KeyboardMouseXYStr[1];
					break;
				case 1:
					this.optionKeyboardMouse = 2;
					this.txtInputOption.Text = Native.KeyboardMouseXYStr[2];
					break;
				case 2:
					this.optionKeyboardMouse = 3;
					this.txtInputOption.Text = Native.KeyboardMouseXYStr[3];
					break;
				case 3:
					this.optionKeyboardMouse = 4;
					this.txtInputOption.Text = Native.KeyboardMouseXYStr[4];
					break;
				case 4:
					this.optionKeyboardMouse = 0;
					this.txtInputOption.Text = Native.KeyboardMouseXYStr[0];
					break;
			}

			switch (this.optionKeyboardMouse)
			{
				case 0:
					MainWindow._Window1.bRecordMousePoint = true;
					Native.recordInputOption = 0;
					break;
				case 1:
					MainWindow._Window1.bRecordMousePoint = false;
					Native.recordInputOption = 0;
					break;
				case 2:
					MainWindow._Window1.bRecordMousePoint = true;
					Native.recordInputOption = 2;
					break;
				case 3:
					MainWindow._Window1.bRecordMousePoint = true;
					Native.recordInputOption = 3;
					break;
				case 4:
					MainWindow._Window1.bRecordMousePoint = false;
					Native.recordInputOption = 4;
					break;
			}
			MainWindow._Window1.optionKeyboardMouse = this.optionKeyboardMouse;
			MainWindow._Window1.setBlock(false);
		}

		/// <summary>
		/// Resets the same state as the stop branch of Record_click, but does not enable the main
		/// window's RemoveItemsTimer; it is public, so code outside the control can call it.
		/// </summary>
		public void setStopRecord()
		{
			this.FlashRecordTimer.Enabled = false;
			Native.isRecording = false;
			this.optionStartStop = 1;
			this.txtRecord.Text = Native.StartStr;
			this.txtRed.Foreground = System.Windows.Media.Brushes.Transparent;
		}

		/// <summary>
		/// Returns -1 when no step is selected, which is the ListBox convention.
		/// </summary>
		public int getSelectedIndex()
		{
			return this.listViewMacros.SelectedIndex;
		}

		/// <summary>
		/// Returns null when no step is selected.
		/// </summary>
		public object getSelectedObject()
		{
			return this.listViewMacros.SelectedItem;
		}
	}
}
