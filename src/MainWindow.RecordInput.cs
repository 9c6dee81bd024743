/*
 * Turns raw mouse button and keyboard events into HotkeyMacro entries appended to _MacroDetails
 * while a macro is being recorded. MouseInputParser writes each button step as an optional delay
 * entry, an optional cursor entry and a button entry, then refreshes whichever macro page f is
 * showing. KeyboardInputParser filters key events so each physical stroke reaches adddata as one
 * press and one release, and lets Pause stop recording. The mouse path shares timing state across
 * calls: CreateTimer samples the clock into currentTime, each step copies it into endTime to close
 * a gap and into startTime to open the next, and bTimerStart says whether a gap is open.
 */
namespace ObvoTra
{
    using System;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Resources;
    using ObvoTra.Krypton;
    using ObvoTra.Osmium;

    public partial class MainWindow
    {
        /// <summary>
        /// Records one mouse button event as macro entries. buttonType is a single transition bit:
        /// 1, 4 and 16 are presses and 2, 8 and 32 are releases, matching MouseString indexes 0 to
        /// 5. A value with more than one bit set, or any other value, matches no case and records
        /// nothing. Each case runs the same steps in order: delay entry, optional cursor entry,
        /// button entry, page refresh, then restart timing.
        /// </summary>
        private void MouseInputParser(int buttonType)
        {
            // buttonType is matched exactly, so each call records at most one button transition; a
            // value such as 0, 3 or 64 leaves _MacroDetails, topTitle, lastPoint and every timing
            // field untouched.
            switch (buttonType)
            {
                case 1:
                    // topTitle toggles between this case's tag and empty each time the case runs.
                    // RecordItemsCount is captured only on the toggle to the tag, before this
                    // step's entries are added, so it marks the index where the step begins.
                    if (!this.topTitle.Text.Equals("1"))
                    {
                        // Tracing a normal click: topTitle starts empty, this press sets "1" and
                        // captures the count, and the release in case 2 sets "2". The next press
                        // again sees a value other than "1" and captures again, so in plain
                        // press/release alternation every left press captures.
                        this.topTitle.Text = "1";
                        // Count is taken before the delay entry is added, so the delay belongs to
                        // this step's range.
                        this.RecordItemsCount = Enumerable.Count<HotkeyMacro>(this._MacroDetails);
                    }
                    else
                    {
                        // Three left presses with no left release between them go "" to "1"
                        // (capture), "1" to "" (no capture), then "" to "1" (capture again), so
                        // only every second repeated press skips the capture.
                        this.topTitle.Text = "";
                    }

                    // This closes the gap since the previous step with a delay entry. It is
                    // written before the position and button entries so that, on replay, the wait
                    // comes before the action. It runs only while timing is started and either
                    // isRecordPeriodTime is set or optionTimePeriod is not 2.
                    if ((this.bTimerStart && Native.isRecordPeriodTime) || (this.bTimerStart && this.optionTimePeriod != 2))
                    {
                        // bTimerStart is cleared first so that the restart test at the end of this
                        // case sees false and opens a new gap; if it stayed true, the restart
                        // would be skipped and the next step would measure from the zeroed
                        // startTime.
                        this.bTimerStart = false;
                        // CreateTimer has to run before endTime is read, because currentTime
                        // otherwise still holds the sample taken by the previous restart.
                        this.CreateTimer();
                        this.endTime = this.currentTime;
            
                        string NowPressTime = "";
                        // Option 2 reaches this point only when isRecordPeriodTime is set, and
                        // then both ifs are skipped, so the delay entry carries no number between
                        // the TimeStr parts.
                        if(this.optionTimePeriod == 0)
                        {
                            // DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds.
                            // For example, 1,500,000 ticks gives 150. Integer division truncates,
                            // so 9,999 ticks gives 0.
                            NowPressTime = ((int)((this.endTime - this.startTime) / 10000)).ToString();
                        }else if (this.optionTimePeriod == 1)
                        {
                            // Option 1 writes the fixed NewPeriodTime text instead of a measured
                            // gap. Any other option leaves nothing between the two TimeStr parts.
                            NowPressTime = this.NewPeriodTime;
                        }

                        // With option 0 and a 150 ms gap, the entry text is TimeStr[0], then
                        // "150", then TimeStr[1], shown with the imgTime icon; every entry built
                        // in this method passes empty strings for the first and last two
                        // arguments.
                        this._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0] + NowPressTime + Native.TimeStr[1], this.imgTime, "", ""));
                        // Both ends are zeroed once the gap is written; startTime gets a real
                        // value again only from the restart block at the end of the case.
                        this.startTime = 0;
                        this.endTime = 0;
                    }

                    // With bRecordMousePoint off, presses neither write position entries nor
                    // update lastPoint, so after it is switched on, a release can still write a
                    // point stored by an earlier press.
                    if (this.bRecordMousePoint)
                    {

                        // A press reads the live cursor and keeps it in lastPoint. The matching
                        // release reuses that point instead of reading again, so a drag records
                        // both ends at the press position.
                        var pt = new POINT();
                        // The position is read when this press is handled, so it reflects the
                        // cursor at that moment and not necessarily where it was when the button
                        // went down.
                        Win32.GetCursorPos(out pt);
                        // Left, right and middle presses all write this same field, which is what
                        // lets every release case below reuse it.
                        this.lastPoint = new Point(pt.X, pt.Y);

                        // The Point coordinates come from integers here, so the casts back to int
                        // lose nothing.
                        int x = (int)pt.X;
                        int y = (int)pt.Y;
                        // A cursor at 640, 360 gives "X:640,Y:360", with no spaces; every case
                        // builds its position text the same way.
                        string XYPoint = "X:" + x + ",Y:" + y;
                        // Added after the delay entry and before the button entry, so a recorded
                        // step always reads delay, then position, then button.
                        this._MacroDetails.Add(new HotkeyMacro("", XYPoint, this.imgXYPoint, "", ""));
                    }
                    // The button entry is added whatever bRecordMousePoint and the timing options
                    // say, so each handled transition yields at least this one entry.
                    this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[0], this.imgMouseDown, "", ""));

                    // The Krypton and Osmium checks must stay ahead of the plain "editmacros"
                    // check. Both of those source names contain "editmacros", so if they were
                    // tested later their pages would be cast to EditMacros and throw
                    // InvalidCastException. Lowercasing makes the match case-insensitive. Only
                    // these four pages are refreshed; any other page gets no refresh. A null
                    // CurrentSource throws NullReferenceException at ToString, and each cast
                    // throws if Content is not the page type its source name implies.
                    if (this.f.CurrentSource.ToString().ToLower().Contains("editmacroskrypton"))
                    {
                    // Each branch fetches the page object from f.Content and calls its setMacros
                    // only after all of this step's entries are already in _MacroDetails.
                    Object obj_krypton = this.f.Content;
                    ((EditMacrosKrypton)obj_krypton).setMacros();
                    }else if (this.f.CurrentSource.ToString().ToLower().Contains("editmacrososmium"))
                    {
                    Object obj_osmium = this.f.Content;
                    ((EditMacrosOsmium)obj_osmium).setMacros();
                    }
                    else if(this.f.CurrentSource.ToString().ToLower().Contains("editmacros"))
                    {
                    // Reached only when the source contains "editmacros" but neither of the two
                    // longer names, which keeps this cast from ever seeing the Krypton or Osmium
                    // page.
                    Object obj = this.f.Content;
                    ((EditMacros)obj).setMacros();
                    }else if(this.f.CurrentSource.ToString().ToLower().Contains("recordmacro"))
                    {
                    // RecordMacro is tested last, so a source name that also contained
                    // "editmacros" would take an earlier branch instead.
                    Object obj = this.f.Content;
                    ((RecordMacro)obj).setMacros();
                    }
                    // The start time is taken after the page refresh, so the refresh's own
                    // duration is not counted in the next delay. This test sees bTimerStart false
                    // whenever the closing branch above ran, so timing restarts after every
                    // recorded step that was timed.
                    if ((!this.bTimerStart && Native.isRecordPeriodTime) || (!this.bTimerStart && this.optionTimePeriod != 2))
                    {
                        // After the closing block has run, bTimerStart is always false here, so
                        // timing restarts whenever the options allow it; with optionTimePeriod 2
                        // and isRecordPeriodTime off, neither block runs and no delay entries are
                        // written.
                        this.CreateTimer();
                        this.startTime = this.currentTime;
                        this.bTimerStart = true;
                        // The break inside this block and the one after it both leave the switch;
                        // the inner one only ends the case one statement earlier.
                        break;
                    }
                    break;
                // A left release leaves RecordItemsCount alone, so the index captured at the press
                // stays in place while the release entries are added after it.
                case 2:
                    if (!this.topTitle.Text.Equals("2"))
                    {
                        // The release tag differs from the press tag, so a press and its release
                        // never cancel each other; each simply overwrites the other's value.
                        this.topTitle.Text = "2";
                    }
                    else
                    {
                        this.topTitle.Text = "";
                    }

                    // The gap closed here runs from the restart at the end of the previous step,
                    // so after a left press it is the hold time: startTime 5,000,000 and endTime
                    // 7,000,000 give 2,000,000 / 10000 = 200.
                    if ((this.bTimerStart && Native.isRecordPeriodTime) || (this.bTimerStart && this.optionTimePeriod != 2))
                    {
                        this.bTimerStart = false;
                        this.CreateTimer();
                        this.endTime = this.currentTime;
  
                        string NowPressTime = "";
                        if (this.optionTimePeriod == 0)
                        {
                            // endTime and startTime are long tick counts; only the millisecond
                            // quotient is cast to int.
                            NowPressTime = ((int)((this.endTime - this.startTime) / 10000)).ToString();
                        }
                        else if (this.optionTimePeriod == 1)
                        {
                            NowPressTime = this.NewPeriodTime;
                        }
                        // The delay entry is written ahead of the position and release entries, so
                        // on replay the wait comes before letting go.
                        this._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0] + NowPressTime + Native.TimeStr[1], this.imgTime, "", ""));
                        this.startTime = 0;
                        this.endTime = 0;
                    }

                    if (this.bRecordMousePoint)
                    {
                        // The release takes lastPoint, which holds the most recent press of any
                        // button rather than this button's press. A right press between a left
                        // press and its release gives the left release the right press's position.
                        var pt = this.lastPoint;
                        int x = (int)pt.X;
                        int y = (int)pt.Y;
                        // The stored coordinates came from integer cursor values, so this text
                        // matches the text written at the press exactly.
                        string XYPoint = "X:" + x + ",Y:" + y;
                        this._MacroDetails.Add(new HotkeyMacro("", XYPoint, this.imgXYPoint, "", ""));
                    }

                    // The release entry uses imgMouseUp where the press used imgMouseDown;
                    // MouseString[1] is the left-release text.
                    this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[1], this.imgMouseUp, "", ""));
                    // Releases refresh the shown page with the same test order as presses, for the
                    // same reason.
                    if (this.f.CurrentSource.ToString().ToLower().Contains("editmacroskrypton"))
                    {
                    Object obj_krypton = this.f.Content;
                    ((EditMacrosKrypton)obj_krypton).setMacros();
                    }
                    else if(this.f.CurrentSource.ToString().ToLower().Contains("editmacrososmium"))
                    {
                    Object obj_osmium = this.f.Content;
                    ((EditMacrosOsmium)obj_osmium).setMacros();
                    }
                    else if (this.f.CurrentSource.ToString().ToLower().Contains("editmacros"))
                    {
                    Object obj = this.f.Content;
                    ((EditMacros)obj).setMacros();
                    }else if(this.f.CurrentSource.ToString().ToLower().Contains("recordmacro"))
                    {
                    Object obj = this.f.Content;
                    ((RecordMacro)obj).setMacros();
                    }
                    // This restart opens the gap that the next call to this method closes,
                    // whichever button that call is for.
                    if ((!this.bTimerStart && Native.isRecordPeriodTime) || (!this.bTimerStart && this.optionTimePeriod != 2))
                    {
                        this.CreateTimer();
                        this.startTime = this.currentTime;
                        this.bTimerStart = true;
                        break;
                    }
                    break;
                // The right press follows the same steps as the left press: tag toggle with count
                // capture, delay, a fresh cursor read, then MouseString[2].
                case 4:
                    // The right press uses its own tag, so toggling it does not disturb the left
                    // button's "1"/"2" tags.
                    if (!this.topTitle.Text.Equals("rightd"))
                    {
                        this.topTitle.Text = "rightd";
                        // Since each button has its own tag, a right press that follows a left
                        // press sees "1", not "rightd", so it still captures the count at the
                        // start of its own entries.
                        this.RecordItemsCount = Enumerable.Count<HotkeyMacro>(this._MacroDetails);
                    }
                    else
                    {
                        // Two right presses with no right release between them leave topTitle
                        // empty after the second one, and that second press skips the capture.
                        this.topTitle.Text = "";
                    }
                    // The gap before a right press is measured from whatever step last restarted
                    // timing, which may have been a left or middle event.
                    if ((this.bTimerStart && Native.isRecordPeriodTime) || (this.bTimerStart && this.optionTimePeriod != 2))
                    {
                        this.bTimerStart = false;
                        this.CreateTimer();
                        this.endTime = this.currentTime;
                        string NowPressTime = "";
                        if (this.optionTimePeriod == 0)
                        {
                            NowPressTime = ((int)((this.endTime - this.startTime) / 10000)).ToString();
                        }
                        else if (this.optionTimePeriod == 1)
                        {
                            NowPressTime = this.NewPeriodTime;
                        }
                        this._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0] + NowPressTime + Native.TimeStr[1], this.imgTime, "", ""));
                        this.startTime = 0;
                        this.endTime = 0;
                    }

                    if (this.bRecordMousePoint)
                    {
                        var pt = new POINT();
                        Win32.GetCursorPos(out pt);
                        // This overwrites the point stored by any earlier press, including one
                        // from a different button that is still held.
                        this.lastPoint = new Point(pt.X, pt.Y);

                        int x = (int)pt.X;
                        int y = (int)pt.Y;
                        string XYPoint = "X:" + x + ",Y:" + y;
                        this._MacroDetails.Add(new HotkeyMacro("", XYPoint, this.imgXYPoint, "", ""));
                    }
                    // MouseString[2] is the right-press text.
                    this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[2], this.imgMouseDown, "", ""));
                    if (this.f.CurrentSource.ToString().ToLower().Contains("editmacroskrypton"))
                    {
                    Object obj_krypton = this.f.Content;
                    ((EditMacrosKrypton)obj_krypton).setMacros();
                    }
                    else if(this.f.CurrentSource.ToString().ToLower().Contains("editmacrososmium"))
                    {
                    Object obj_osmium = this.f.Content;
                    ((EditMacrosOsmium)obj_osmium).setMacros();
                    }
                    else if (this.f.CurrentSource.ToString().ToLower().Contains("editmacros"))
                    {
                    Object obj = this.f.Content;
                    ((EditMacros)obj).setMacros();
                    }else if(this.f.CurrentSource.ToString().ToLower().Contains("recordmacro"))
                    {
                    Object obj = this.f.Content;
                    ((RecordMacro)obj).setMacros();
                    }
                    // Restarting after the refresh keeps the page update's own time out of the
                    // next measured gap, as in the left cases.
                    if ((!this.bTimerStart && Native.isRecordPeriodTime) || (!this.bTimerStart && this.optionTimePeriod != 2))
                    {
                        this.CreateTimer();
                        this.startTime = this.currentTime;
                        this.bTimerStart = true;
                        break;
                    }
                    break;
                // The right release mirrors the left release, with the tag "rightu" and
                // MouseString[3], and it also leaves RecordItemsCount unchanged.
                case 8:
                    if (!this.topTitle.Text.Equals("rightu"))
                    {
                        this.topTitle.Text = "rightu";
                    }
                    else
                    {
                        this.topTitle.Text = "";
                    }
                    // This gap belongs to the right press only if no other button step was handled
                    // in between; otherwise it runs from that later step's restart.
                    if ((this.bTimerStart && Native.isRecordPeriodTime) || (this.bTimerStart && this.optionTimePeriod != 2))
                    {
                        this.bTimerStart = false;
                        this.CreateTimer();
                        this.endTime = this.currentTime;
                        string NowPressTime = "";
                        if (this.optionTimePeriod == 0)
                        {
                            NowPressTime = ((int)((this.endTime - this.startTime) / 10000)).ToString();
                        }
                        else if (this.optionTimePeriod == 1)
                        {
                            NowPressTime = this.NewPeriodTime;
                        }
                        this._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0] + NowPressTime + Native.TimeStr[1], this.imgTime, "", ""));
                        this.startTime = 0;
                        this.endTime = 0;
                    }

                    if (this.bRecordMousePoint)
                    {
                        // Takes the position stored by the most recent press of any button, just
                        // as the left release does.
                        var pt = this.lastPoint;
                        int x = (int)pt.X;
                        int y = (int)pt.Y;
                        string XYPoint = "X:" + x + ",Y:" + y;
                        this._MacroDetails.Add(new HotkeyMacro("", XYPoint, this.imgXYPoint, "", ""));
                    }

                    // MouseString[3] is the right-release text.
                    this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[3], this.imgMouseUp, "", ""));
                    if (this.f.CurrentSource.ToString().ToLower().Contains("editmacroskrypton"))
                    {
                    Object obj_krypton = this.f.Content;
                    ((EditMacrosKrypton)obj_krypton).setMacros();
                    }
                    else if(this.f.CurrentSource.ToString().ToLower().Contains("editmacrososmium"))
                    {
                    Object obj_osmium = this.f.Content;
                    ((EditMacrosOsmium)obj_osmium).setMacros();
                    }
                    else if (this.f.CurrentSource.ToString().ToLower().Contains("editmacros"))
                    {
                    Object obj = this.f.Content;
                    ((EditMacros)obj).setMacros();
                    }else if(this.f.CurrentSource.ToString().ToLower().Contains("recordmacro"))
                    {
                    Object obj = this.f.Content;
                    ((RecordMacro)obj).setMacros();
                    }
                    if ((!this.bTimerStart && Native.isRecordPeriodTime) || (!this.bTimerStart && this.optionTimePeriod != 2))
                    {
                        this.CreateTimer();
                        this.startTime = this.currentTime;
                        this.bTimerStart = true;
                        break;
                    }
                    break;
                case 16:
                    // A middle press always records RecordItemsCount and never touches topTitle.
                    this.RecordItemsCount = Enumerable.Count<HotkeyMacro>(this._MacroDetails);
                    // The middle button takes part in the same shared gap, so the delay before it
                    // is measured from the last restart by any button.
                    if ((this.bTimerStart && Native.isRecordPeriodTime) || (this.bTimerStart && this.optionTimePeriod != 2))
                    {
                        this.bTimerStart = false;
                        this.CreateTimer();
                        this.endTime = this.currentTime;
                        string NowPressTime = "";
                        if (this.optionTimePeriod == 0)
                        {
                            NowPressTime = ((int)((this.endTime - this.startTime) / 10000)).ToString();
                        }
                        else if (this.optionTimePeriod == 1)
                        {
                            NowPressTime = this.NewPeriodTime;
                        }
                        this._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0] + NowPressTime + Native.TimeStr[1], this.imgTime, "", ""));
                        this.startTime = 0;
                        this.endTime = 0;
                    }

                    if (this.bRecordMousePoint)
                    {
                        var pt = new POINT();
                        Win32.GetCursorPos(out pt);
                        // Middle presses share lastPoint with the other buttons, so a later left
                        // or right release can write this position.
                        this.lastPoint = new Point(pt.X, pt.Y);

                        int x = (int)pt.X;
                        int y = (int)pt.Y;
                        string XYPoint = "X:" + x + ",Y:" + y;
                        this._MacroDetails.Add(new HotkeyMacro("", XYPoint, this.imgXYPoint, "", ""));
                    }

                    // MouseString[4] is the middle-press text.
                    this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[4], this.imgMouseDown, "", ""));
                    if (this.f.CurrentSource.ToString().ToLower().Contains("editmacroskrypton"))
                    {
                    Object obj_krypton = this.f.Content;
                    ((EditMacrosKrypton)obj_krypton).setMacros();
                    }
                    else if(this.f.CurrentSource.ToString().ToLower().Contains("editmacrososmium"))
                    {
                    Object obj_osmium = this.f.Content;
                    ((EditMacrosOsmium)obj_osmium).setMacros();
                    }
                    else if (this.f.CurrentSource.ToString().ToLower().Contains("editmacros"))
                    {
                    Object obj = this.f.Content;
                    ((EditMacros)obj).setMacros();
                    }else if(this.f.CurrentSource.ToString().ToLower().Contains("recordmacro"))
                    {
                    Object obj = this.f.Content;
                    ((RecordMacro)obj).setMacros();
                    }
                    if ((!this.bTimerStart && Native.isRecordPeriodTime) || (!this.bTimerStart && this.optionTimePeriod != 2))
                    {
                        this.CreateTimer();
                        this.startTime = this.currentTime;
                        this.bTimerStart = true;
                        break;
                    }
                    break;
                // The middle release neither toggles topTitle nor captures the count; it only
                // closes the gap, writes the stored position and MouseString[5], refreshes, and
                // restarts timing.
                case 32:
                    if ((this.bTimerStart && Native.isRecordPeriodTime) || (this.bTimerStart && this.optionTimePeriod != 2))
                    {
                        this.bTimerStart = false;
                        this.CreateTimer();
                        this.endTime = this.currentTime;
                        string NowPressTime = "";
                        if (this.optionTimePeriod == 0)
                        {
                            NowPressTime = ((int)((this.endTime - this.startTime) / 10000)).ToString();
                        }
                        else if (this.optionTimePeriod == 1)
                        {
                            NowPressTime = this.NewPeriodTime;
                        }
                        this._MacroDetails.Add(new HotkeyMacro("", Native.TimeStr[0] + NowPressTime + Native.TimeStr[1], this.imgTime, "", ""));
                        this.startTime = 0;
                        this.endTime = 0;
                    }
                    if (this.bRecordMousePoint)
                    {
                        // Reuses the last press position of any button, not necessarily the middle
                        // button's own press.
                        var pt = this.lastPoint;
                        int x = (int)pt.X;
                        int y = (int)pt.Y;
                        string XYPoint = "X:" + x + ",Y:" + y;
                        this._MacroDetails.Add(new HotkeyMacro("", XYPoint, this.imgXYPoint, "", ""));
                    }
                    // MouseString[5] is the middle-release text, shown with imgMouseUp.
                    this._MacroDetails.Add(new HotkeyMacro("", Native.MouseString[5], this.imgMouseUp, "", ""));
                    if (this.f.CurrentSource.ToString().ToLower().Contains("editmacroskrypton"))
                    {
                    Object obj_krypton = this.f.Content;
                    ((EditMacrosKrypton)obj_krypton).setMacros();
                    }
                    else if(this.f.CurrentSource.ToString().ToLower().Contains("editmacrososmium"))
                    {
                    Object obj_osmium = this.f.Content;
                    ((EditMacrosOsmium)obj_osmium).setMacros();
                    }
                    else if (this.f.CurrentSource.ToString().ToLower().Contains("editmacros"))
                    {
                    Object obj = this.f.Content;
                    ((EditMacros)obj).setMacros();
                    }else if(this.f.CurrentSource.ToString().ToLower().Contains("recordmacro"))
                    {
                    Object obj = this.f.Content;
                    ((RecordMacro)obj).setMacros();
                    }

                    // Restarting here means the next call measures its gap from the end of this
                    // middle release.
                    if ((!this.bTimerStart && Native.isRecordPeriodTime) || (!this.bTimerStart && this.optionTimePeriod != 2))
                    {
                        this.CreateTimer();
                        this.startTime = this.currentTime;
                        this.bTimerStart = true;
                        break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Turns one raw keyboard event into at most one macro entry via adddata. The Pause stop
        /// check runs first, then per-key once-per-press tracking for modifiers and special keys,
        /// then the generic repeat filter for everything else. The held marks live in Native, so
        /// they carry over between calls.
        /// </summary>
        private void KeyboardInputParser(RAWINPUT raw, int type)
        {
            // Pause arrives as two raw events: first make code 29 with VKey 19, then make code
            // 0x45 with VKey 0xff. Either one stops recording when Pause2Stop is set. When
            // Pause2Stop is off, the first event falls through to the generic branch and the
            // second to the lastMessage branch. Left Ctrl shares make code 29 but has VKey 0x11, so
            // it never matches here.
            if ((raw.Keyboard.MakeCode == 29) && (raw.Keyboard.VKey == 19) && Native.Pause2Stop)
            {
                // StopRecord runs instead of logging, so this Pause event never reaches adddata.
                StopRecord();
            }
            else if ((raw.Keyboard.MakeCode == 0x45) && (raw.Keyboard.VKey == 0xff) && Native.Pause2Stop)
            {
                // Each half of Pause calls StopRecord on its own, so one Pause stroke with
                // Pause2Stop set makes two calls.
                StopRecord();
            }
            else
            {
                // Raw Input sets bit 0 of Flags on key release and bit 1 (value 2) for an
                // E0-prefixed key. So 0 and 1 are press and release of the plain key, and 2 and 3
                // are press and release of its E0 form. Each key below gets three branches in this
                // order. A release while marked held is logged and the mark cleared. A press while
                // already held (auto-repeat), or a release never seen pressed, is dropped. A press
                // while not held is logged and marked. The result is exactly one press and one
                // release per physical stroke, however long the key is held.
                if ((((raw.Keyboard.MakeCode == 0x2a) && (
                    raw.Keyboard.VKey == 0x10)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags == 1) && Native.isleftshift))
                {
                    // Both Shift branches match VKey 0x10, so only the make code, 0x2a here and
                    // 0x36 below, decides whether isleftshift or isrightshift is used.
                    Native.isleftshift = false;
                    // adddata receives the raw make code, flags, message and VKey unchanged; the
                    // branches only decide whether it is called and which held mark changes.
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x2a) && (
                    raw.Keyboard.VKey == 0x10)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags != 0) || Native.isleftshift))
                {
                }
                else if ((((raw.Keyboard.MakeCode == 0x2a) && (
                    raw.Keyboard.VKey == 0x10)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags == 0) && !Native.isleftshift))
                {
                    // Holding this key gives Flags 0, 0, 0, 0, 1: the first 0 is logged and sets
                    // the mark, the next three match the drop branch, and the 1 is logged and
                    // clears the mark.
                    Native.isleftshift = true;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x36) && (
                    raw.Keyboard.VKey == 0x10)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags == 1) && Native.isrightshift))
                {
                    // Right shift has its own mark, so releasing it never clears isleftshift, even
                    // while both are held.
                    Native.isrightshift = false;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x36) && (
                    raw.Keyboard.VKey == 0x10)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags != 0) || Native.isrightshift))
                {
                }
                else if ((((raw.Keyboard.MakeCode == 0x36) && (
                    raw.Keyboard.VKey == 0x10)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags == 0) && !Native.isrightshift))
                {
                    // Setting isrightshift here lets both Shift presses be logged while both keys
                    // are held.
                    Native.isrightshift = true;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x1d) && (
                    raw.Keyboard.VKey == 0x11)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags == 1) && Native.isleftctrl))
                {
                    // Left and right Ctrl share make code 0x1d and VKey 0x11, so the Flags pair,
                    // 0/1 here and 2/3 for isrightctrl, is what separates them.
                    Native.isleftctrl = false;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x1d) && (
                    raw.Keyboard.VKey == 0x11)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags != 0) || Native.isleftctrl))
                {
                }
                else if ((((raw.Keyboard.MakeCode == 0x1d) && (
                    raw.Keyboard.VKey == 0x11)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags == 0) && !Native.isleftctrl))
                {
                    // Marked before logging, so the auto-repeats that follow fall into the drop
                    // branch until the release clears the mark.
                    Native.isleftctrl = true;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x1d) && (
                    raw.Keyboard.VKey == 0x11)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags == 3) && Native.isrightctrl))
                {
                    // isrightctrl uses the E0 pair, so its release arrives as Flags 3 and its
                    // press as Flags 2.
                    Native.isrightctrl = false;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x1d) && (
                    raw.Keyboard.VKey == 0x11)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags != 2) || Native.isrightctrl))
                {
                }
                else if ((((raw.Keyboard.MakeCode == 0x1d) && (
                    raw.Keyboard.VKey == 0x11)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags == 2) && !Native.isrightctrl))
                {
                    // The E0 press sets only isrightctrl, leaving isleftctrl as it was.
                    Native.isrightctrl = true;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x38) && (
                    raw.Keyboard.VKey == 0x12)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags == 1) && Native.isleftalt))
                {
                    // This follows the Ctrl pattern: make code 0x38 with VKey 0x12, where Flags
                    // 0/1 drive isleftalt and Flags 2/3 drive isrightalt.
                    Native.isleftalt = false;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x38) && (
                    raw.Keyboard.VKey == 0x12)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags != 0) || Native.isleftalt))
                {
                }
                else if ((((
                    raw.Keyboard.MakeCode == 0x38) &&
                    (raw.Keyboard.VKey == 0x12)) &&
                    ((raw.Keyboard.Flags == 0) ||
                    (raw.Keyboard.Flags == 1))) &&
                    ((raw.Keyboard.Flags == 0) &&
                    !Native.isleftalt))
                {
                    // Pressing sets isleftalt so that held repeats with Flags 0 are dropped until
                    // a Flags 1 release arrives.
                    Native.isleftalt = true;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x38) && (
                    raw.Keyboard.VKey == 0x12)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags == 3) && Native.isrightalt))
                {
                    // A Flags 3 release is logged only while isrightalt is set; a release with no
                    // recorded press is dropped.
                    Native.isrightalt = false;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x38) && (
                    raw.Keyboard.VKey == 0x12)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags != 2) || Native.isrightalt))
                {
                }
                else if ((((raw.Keyboard.MakeCode == 0x38) && (
                    raw.Keyboard.VKey == 0x12)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags == 2) && !Native.isrightalt))
                {
                    // The E0 press marks isrightalt alone.
                    Native.isrightalt = true;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x5b) && (
                    raw.Keyboard.VKey == 0x5b)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags == 3) && Native.islwin))
                {
                    // islwin and isrwin are matched only with Flags 2 or 3 and with make code
                    // equal to VKey, 0x5b and 0x5c; an event with these codes and Flags 0 or 1
                    // skips them and goes to the generic filter.
                    Native.islwin = false;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x5b) && (
                    raw.Keyboard.VKey == 0x5b)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags != 2) || Native.islwin))
                {
                }
                else if ((((raw.Keyboard.MakeCode == 0x5b) && (
                    raw.Keyboard.VKey == 0x5b)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags == 2) && !Native.islwin))
                {
                    // The mark set here keeps auto-repeats of this key out of the log until its
                    // Flags 3 release.
                    Native.islwin = true;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x5c) && (
                    raw.Keyboard.VKey == 0x5c)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags == 3) && Native.isrwin))
                {
                    // Clearing isrwin lets the next Flags 2 press of this key be logged again.
                    Native.isrwin = false;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x5c) && (
                    raw.Keyboard.VKey == 0x5c)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags != 2) || Native.isrwin))
                {
                }
                else if ((((raw.Keyboard.MakeCode == 0x5c) && (
                    raw.Keyboard.VKey == 0x5c)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags == 2) && !Native.isrwin))
                {
                    // isrwin is independent of islwin, so both presses are logged when both keys
                    // are held.
                    Native.isrwin = true;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((
                    raw.Keyboard.MakeCode == 0x1c) &&
                    (raw.Keyboard.VKey == 0x0d)) && (
                    (raw.Keyboard.Flags == 0) ||
                    (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags == 1) &&
                    Native.isenter))
                {
                    // isHitEnter is set in all three isenter branches, including the drop branch,
                    // so it turns true even for events that write nothing.
                    this.isHitEnter = true;
                    Native.isenter = false;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((
                    raw.Keyboard.MakeCode == 0x1c) &&
                    (raw.Keyboard.VKey == 0x0d)) && (
                    (raw.Keyboard.Flags == 0) ||
                    (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags != 0) ||
                    Native.isenter))
                {
                    // This drop branch covers held repeats and a release never seen pressed; it
                    // skips adddata and the mark but still sets isHitEnter.
                    this.isHitEnter = true;
                }
                else if ((((
                    raw.Keyboard.MakeCode == 0x1c) &&
                    (raw.Keyboard.VKey == 0x0d)) && (
                    (raw.Keyboard.Flags == 0) ||
                    (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags == 0) &&
                    !Native.isenter))
                {
                    // The first plain press is logged and marked, so its repeats reach only the
                    // drop branch above.
                    this.isHitEnter = true;
                    Native.isenter = true;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x1c) && (
                    raw.Keyboard.VKey == 0x0d)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags == 3) && Native.isnumenter))
                {
                    // isnumenter tracks the E0 form of make code 0x1c apart from isenter, so
                    // holding both keys does not let one clear the other's mark.
                    this.isHitEnter = true;
                    Native.isnumenter = false;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x1c) && (
                    raw.Keyboard.VKey == 0x0d)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags != 2) || Native.isnumenter))
                {
                    // As with the plain form, a dropped E0 event still sets isHitEnter.
                    this.isHitEnter = true;
                }
                else if ((((raw.Keyboard.MakeCode == 0x1c) && (
                    raw.Keyboard.VKey == 0x0d)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags == 2) && !Native.isnumenter))
                {
                    // The E0 press is logged once and marked until its Flags 3 release.
                    this.isHitEnter = true;
                    Native.isnumenter = true;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 72) && (
                    raw.Keyboard.VKey == 38)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags == 3) && Native.isup))
                {
                    // isup, isdown, isleft and isright are matched only in their E0 form, Flags 2
                    // or 3; the same make code and VKey with Flags 0 or 1 skip these branches and
                    // go to the generic filter.
                    Native.isup = false;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 72) && (
                    raw.Keyboard.VKey == 38)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags != 2) || Native.isup))
                {
                }
                else if ((((raw.Keyboard.MakeCode == 72) && (
                    raw.Keyboard.VKey == 38)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags == 2) && !Native.isup))
                {
                    // Marked on the first E0 press so that held repeats are dropped.
                    Native.isup = true;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 80) && (
                    raw.Keyboard.VKey == 40)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags == 3) && Native.isdown))
                {
                    // Releasing clears isdown, so the next press of this key is logged again.
                    Native.isdown = false;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 80) && (
                    raw.Keyboard.VKey == 40)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags != 2) || Native.isdown))
                {
                }
                else if ((((raw.Keyboard.MakeCode == 80) && (
                    raw.Keyboard.VKey == 40)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags == 2) && !Native.isdown))
                {
                    // The first E0 press of this key is logged; its repeats are dropped until
                    // release.
                    Native.isdown = true;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x4b) && (
                    raw.Keyboard.VKey == 0x25)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags == 3) && Native.isleft))
                {
                    // isleft is cleared only by an E0 release, Flags 3.
                    Native.isleft = false;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x4b) && (
                    raw.Keyboard.VKey == 0x25)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags != 2) || Native.isleft))
                {
                }
                else if ((((raw.Keyboard.MakeCode == 0x4b) && (
                    raw.Keyboard.VKey == 0x25)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags == 2) && !Native.isleft))
                {
                    // Marked on the first E0 press, make code 0x4b with VKey 0x25.
                    Native.isleft = true;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x4d) && (
                    raw.Keyboard.VKey == 0x27)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags == 3) && Native.isright))
                {
                    // isright is cleared by its Flags 3 release, which is logged.
                    Native.isright = false;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x4d) && (
                    raw.Keyboard.VKey == 0x27)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags != 2) || Native.isright))
                {
                }
                else if ((((raw.Keyboard.MakeCode == 0x4d) && (
                    raw.Keyboard.VKey == 0x27)) && (
                    (raw.Keyboard.Flags == 2) || (raw.Keyboard.Flags == 3))) && (
                    (raw.Keyboard.Flags == 2) && !Native.isright))
                {
                    // The first E0 press of make code 0x4d with VKey 0x27 is logged and marked.
                    Native.isright = true;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 15) && (
                    raw.Keyboard.VKey == 9)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags == 1) && Native.istab))
                {
                    // istab uses the plain pair, Flags 0/1, like the Shift and isenter branches.
                    Native.istab = false;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 15) && (
                    raw.Keyboard.VKey == 9)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags != 0) || Native.istab))
                {
                }
                else if ((((raw.Keyboard.MakeCode == 15) && (
                    raw.Keyboard.VKey == 9)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags == 0) && !Native.istab))
                {
                    // Marked before logging, so holding this key records one press however many
                    // repeats arrive.
                    Native.istab = true;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 1) && (
                    raw.Keyboard.VKey == 27)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags == 1) && Native.isesc))
                {
                    // isesc is cleared by the Flags 1 release, which is logged.
                    Native.isesc = false;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 1) && (
                    raw.Keyboard.VKey == 27)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags != 0) || Native.isesc))
                {
                }
                else if ((((raw.Keyboard.MakeCode == 1) && (
                    raw.Keyboard.VKey == 27)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags == 0) && !Native.isesc))
                {
                    // The first plain press of make code 1 with VKey 27 is logged and marked.
                    Native.isesc = true;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x0e) && (
                    raw.Keyboard.VKey == 0x08)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags == 1) && Native.isback))
                {
                    // isback is cleared on its release, letting the next press be logged.
                    Native.isback = false;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x0e) && (
                    raw.Keyboard.VKey == 0x08)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags != 0) || Native.isback))
                {
                }
                else if ((((raw.Keyboard.MakeCode == 0x0e) && (
                    raw.Keyboard.VKey == 0x08)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags == 0) && !Native.isback))
                {
                    // Marking here drops the repeats of this key until its release arrives.
                    Native.isback = true;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x2b) && (
                    raw.Keyboard.VKey == 0xdc)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags == 1) && Native.isslash))
                {
                    // isslash needs make code 0x2b and VKey 0xdc together; an event matching only
                    // one of them skips these branches.
                    Native.isslash = false;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((((raw.Keyboard.MakeCode == 0x2b) && (
                    raw.Keyboard.VKey == 0xdc)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags != 0) || Native.isslash))
                {
                }
                else if ((((raw.Keyboard.MakeCode == 0x2b) && (
                    raw.Keyboard.VKey == 0xdc)) && (
                    (raw.Keyboard.Flags == 0) || (raw.Keyboard.Flags == 1))) && (
                    (raw.Keyboard.Flags == 0) && !Native.isslash))
                {
                    // The first plain press is logged and marks isslash until the Flags 1 release.
                    Native.isslash = true;
                    adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                }
                else if ((raw.Keyboard.MakeCode == 0x45) &&
                     (raw.Keyboard.VKey == 0xff))
                {
                    // This key is logged only when its window message differs from the last one
                    // logged here. A held key therefore yields one down and one up entry, and
                    // repeats with the same message are dropped.
                    if (lastMessage != (int)raw.Keyboard.Message)
                    {
                        // lastMessage is written only in this branch, so other keys never reset
                        // it; messages down, down, down, up give log, skip, skip, log, and the
                        // next down is logged again.
                        lastMessage = (int)raw.Keyboard.Message;
                        adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                    }
                }
                else if ((raw.Keyboard.MakeCode != this.lastMakeCode) || (this.lastFlags != raw.Keyboard.Flags))
                {
                    // Events with VKey 0xff are skipped without touching lastMakeCode or lastFlags, so
                    // they do not break the repeat check for the next real key.
                    if (raw.Keyboard.VKey != 0xff)
                    {
                        // Only this branch updates lastMakeCode and lastFlags. After a key with
                        // make code M is logged here, a Shift press logged above, then another M
                        // event with Flags 0, that event still matches the stored pair and is
                        // dropped.
                        this.lastMakeCode = raw.Keyboard.MakeCode;
                        // The filter compares with just the last logged pair, so a press, its
                        // release and a new press of the same key are all logged, since each
                        // differs in Flags from the one before.
                        this.lastFlags = raw.Keyboard.Flags;

                        // Make code 0x39 sets isHitEnter as the Enter keys do. It happens here
                        // only when the event passes the repeat check.
                        if (lastMakeCode == 0x39)
                        {
                            // This check comes before the optionKeyboardMouse gate, so isHitEnter
                            // is set even when the event is not recorded.
                            this.isHitEnter = true;
                        }

                        // Keys are logged only for optionKeyboardMouse 0, 1 or 2. For other values
                        // the repeat state still advances, but nothing is recorded.
                        if ((Native.optionKeyboardMouse == 0) || (Native.optionKeyboardMouse == 1) || (Native.optionKeyboardMouse == 2))
                        {
                            // The optionKeyboardMouse gate applies only to this generic branch;
                            // keys handled by the tracked branches above reach adddata whatever
                            // its value.
                            adddata(raw.Keyboard.MakeCode, raw.Keyboard.Flags, raw.Keyboard.Message, raw.Keyboard.VKey);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Samples the wall clock into currentTime, and callers copy it into startTime or endTime
        /// right after. DateTime.Now follows the local clock, so a clock change between two steps
        /// shifts the measured delay by the same amount.
        /// </summary>
        private void CreateTimer()
        {

            // Ticks is a long count of 100 ns units, so two samples subtract without overflow, and
            // the mouse path divides the difference by 10000 to get milliseconds.
            currentTime = DateTime.Now.Ticks;
        }

    }
}
