/*
 * Tests the control through its public members and the panel's protected mouse handlers. They
 * cover factories, OLE colours, the safety and registration calls, painting, zoom, seeking,
 * searching and mouse gestures. Each test gets a fresh 686 x 150 px control with one line of one
 * track. The recording runs 100..400 s after T0, with an alarm at 200..250 s and a motion mark at
 * 300..320 s. The view shows 0..581 s with playback at T0, so one second is one pixel.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.MediaDatabase;
using Ixdalin.VideoSDK.Timeline;
using Ixdalin.VideoSDK.TimelineCom;
using Microsoft.Win32;
using Xunit;

public class TimelineComTests
{
    // At 686 x 150 px the timeline area starts at 105 px: 581 s in view make x = 105 + seconds
    // from T0. The first row lies between y = 22 and y = 38.
    static readonly DateTime T0 = new DateTime(2026, 12, 1, 12, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// xUnit creates a new instance for each test, so no state carries between tests.
    /// </summary>
    readonly TimelineCom m_com = new TimelineCom();
    readonly ILine m_line;

    public TimelineComTests()
    {
        // 686 - 105 leaves 581 px of timeline area, matching the 581 s zoom set below.
        m_com.Size = new Size(686, 150);
        MediaDatabaseClass mdb = new MediaDatabaseClass();
        mdb.AddTrack(3, At(100), At(400));
        ITLTrackCollection tracks = m_com.CreateTLTrackCollection();
        ITLTrack track = m_com.CreateTLTrack(mdb, 3);
        track.Marks.Add(m_com.CreateMark(MarkTypes.Alarm, m_com.CreateTimeInterval(At(200), At(250))));
        track.Marks.Add(m_com.CreateMark(MarkTypes.Motion, m_com.CreateTimeInterval(At(300), At(320))));
        tracks.Add(track);
        m_line = m_com.CreateLine("Cam", tracks);
        m_com.Lines.Add(m_line);
        m_com.Zoom = m_com.CreateTimeInterval(At(0), At(581));
        // Playback starts at T0, so the seek and mouse tests count from 0 s.
        m_com.PlaybackControler.Seek(At(0));
    }

    Time64 At(double seconds)
    {
        return m_com.CreateTime64(T0.AddSeconds(seconds));
    }

    double Seconds(Time64 time)
    {
        return (time.UTC - T0).TotalSeconds;
    }

    [Fact]
    public void FactoryMakesTimesIntervalsLinesAndFonts()
    {
        Assert.Equal(T0, m_com.CreateTime64(T0).UTC);
        // One day and one second past the count's start gives 86400 + 1.
        Assert.Equal(86401u, m_com.CreateTimeSec2000Utc(new DateTime(2000, 1, 2, 0, 0, 1)));
        Assert.Equal(new DateTime(2000, 1, 2, 0, 0, 1), m_com.CreateTime(86401));
        ITimeInterval interval = m_com.CreateTimeInterval(At(1), At(2));
        Assert.Equal(1, Seconds(interval.Start));
        Assert.Equal(2, Seconds(interval.End));

        IMarkCollection marks = m_line.Tracks[0].Marks;
        // The Recording mark taken from the database comes first, followed by the two added marks.
        Assert.Equal(3, marks.Count);
        Assert.Equal(MarkTypes.Recording, marks[0].Type);
        Assert.Equal(100, Seconds(marks[0].Interval.Start));
        Assert.Equal(400, Seconds(marks[0].Interval.End));
        IMarkCollection own = m_com.CreateMarkCollection();
        own.Add(marks[2]);
        // Adding a mark to another collection keeps the same object.
        Assert.Same(marks[2], own[0]);

        Font font = m_com.CreateFont("Arial", 9, (int)FontStyle.Bold, (int)GraphicsUnit.Pixel);
        Assert.True(font.Bold && font.Unit == GraphicsUnit.Pixel);
    }

    [Fact]
    public void OleColoursAreBgrInts()
    {
        // OLE colours are 0x00BBGGRR, so 0x0000FF reads as red, and blue comes back as 0xFF0000.
        m_com.ScaleTextColorOle = 0x0000FF;
        Assert.Equal(Color.Red.ToArgb(), m_com.ScaleTextColor.ToArgb());
        m_com.SplitterColor = Color.Blue;
        Assert.Equal(0xFF0000, m_com.SplitterColorOle);
    }

    [Fact]
    public void ObjectSafetyReportsSafeForScripting()
    {
        Guid iid = Guid.Empty;
        int supported, enabled;
        // The call returns 0, and both the supported and enabled masks report the two lowest
        // option bits.
        Assert.Equal(0, m_com.GetInterfaceSafetyOptions(ref iid, out supported, out enabled));
        Assert.Equal(3, supported);
        Assert.Equal(3, enabled);
    }

    [Fact]
    public void RegistrationMarksAControlAndUnregistrationUndoesIt()
    {
        // A random CLSID key keeps the test apart from other registrations; the finally block
        // removes the whole tree.
        string clsid = @"CLSID\{" + Guid.NewGuid() + "}";
        Registry.ClassesRoot.CreateSubKey(clsid + @"\InprocServer32").Close();
        try
        {
            TimelineCom.RegisterClass(@"HKEY_CLASSES_ROOT\" + clsid);
            Assert.NotNull(Registry.ClassesRoot.OpenSubKey(clsid + @"\Control"));
            // Registration writes the assembly's CodeBase under InprocServer32; unregistration
            // removes that value while the key stays.
            Assert.Equal(typeof(TimelineCom).Assembly.CodeBase, Registry.ClassesRoot.OpenSubKey(clsid + @"\InprocServer32").GetValue("CodeBase"));

            TimelineCom.UnregisterClass(@"HKEY_CLASSES_ROOT\" + clsid);
            Assert.Null(Registry.ClassesRoot.OpenSubKey(clsid + @"\Control"));
            Assert.Null(Registry.ClassesRoot.OpenSubKey(clsid + @"\InprocServer32").GetValue("CodeBase"));
        }
        finally
        {
            Registry.ClassesRoot.DeleteSubKeyTree(clsid, false);
        }
    }

    // Mono's DrawToBitmap leaves out child controls, so the panel, which fills the control, draws itself.
    Bitmap Draw()
    {
        Bitmap bitmap = new Bitmap(m_com.Width, m_com.Height);
        m_com.Controls[0].DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
        return bitmap;
    }

    [Fact]
    public void PaintsMarksInTheirColourOnlyWhenFilteredInAndTheHairline()
    {
        Color alarm = Color.FromArgb(10, 200, 30);
        m_com.SetMarkColorOle(MarkTypes.Alarm, ColorTranslator.ToOle(alarm));
        m_com.HairlineColor = Color.FromArgb(250, 0, 250);
        m_com.PlaybackControler.Seek(At(500));
        Bitmap bitmap = Draw();
        // x 330 is 225 s, inside the alarm, and y 30 is in row 0. The hairline at 500 s is checked
        // at y 100, below the row.
        Assert.Equal(alarm.ToArgb(), bitmap.GetPixel(105 + 225, 30).ToArgb());
        Assert.Equal(m_com.HairlineColor.ToArgb(), bitmap.GetPixel(105 + 500, 100).ToArgb());

        m_com.Filter = MarkTypes.Recording | MarkTypes.Motion;
        // With Alarm filtered out, the recording bar beneath shows at that pixel instead.
        Assert.NotEqual(alarm.ToArgb(), Draw().GetPixel(105 + 225, 30).ToArgb());
    }

    [Fact]
    public void ZoomStepsHalveAndDoubleAboutTheCentre()
    {
        m_com.SetZoom(ZoomSteps.Hour);
        // Hour centres on the playback position at 0 s, giving -1800..1800.
        Assert.Equal(-1800, Seconds(m_com.Zoom.Start));
        Assert.Equal(1800, Seconds(m_com.Zoom.End));
        // ZoomIn halves the span to 1800 s; two ZoomOuts then give 7200 s, which ends at +3600.
        m_com.ZoomIn();
        Assert.Equal(-900, Seconds(m_com.Zoom.Start));
        m_com.ZoomOut();
        m_com.ZoomOut();
        Assert.Equal(3600, Seconds(m_com.Zoom.End));
    }

    [Fact]
    public void SeekingLandsBeforeTheNextOrPreviousMarkAndHopsOverHopFilter()
    {
        double seek = double.NaN;
        m_com.SeekPerformed += time => seek = Seconds(time);
        m_com.PreEventOffset = 5;
        // A view far from the marks checks that seeking also brings the found time into view.
        m_com.Zoom = m_com.CreateTimeInterval(At(1000), At(1100));

        m_com.SeekNextMark(MarkTypes.All);
        // From 0 + 5 s, the next start is the recording at 100 s; taking off the offset gives 95.
        Assert.Equal(95, seek);
        Assert.Equal(95, Seconds(m_com.PlaybackControler.Position));
        Assert.True(Seconds(m_com.Zoom.Start) <= 95 && 95 <= Seconds(m_com.Zoom.End));

        m_com.HopFilter = MarkTypes.Alarm;
        // From 95 + 5 = 100 s, the alarm at 200 s is hopped, and the motion mark at 300 s gives
        // 295.
        m_com.SeekNextMark(MarkTypes.Alarm | MarkTypes.Motion);
        Assert.Equal(295, seek);
        // From 300 s no mark starts later, so no seek happens and the position stays.
        m_com.SeekNextMark(MarkTypes.All);
        Assert.Equal(295, Seconds(m_com.PlaybackControler.Position));
        // Backward from 300 s, the alarm is hopped again, which leaves the recording at 100 s.
        m_com.SeekPreviousMark(MarkTypes.All);
        Assert.Equal(95, seek);
    }

    [Fact]
    public void InternSearchSeeksToTheFilteredTypeAndSelectionIsReported()
    {
        m_com.TimelineSearchFilter = MarkTypes.Motion;
        // The Motion filter narrows All to Motion, so the intern search seeks to 300 s, with no
        // offset set.
        m_com.StartSearch(MarkTypes.All, true);
        Assert.Equal(300, Seconds(m_com.PlaybackControler.Position));

        ITimeInterval reported = null;
        m_com.SelectedTimeRangeChanged += range => reported = range;
        m_com.SelectedTimeRange = m_com.CreateTimeInterval(At(1), At(2));
        Assert.Same(m_com.SelectedTimeRange, reported);
    }

    void Mouse(string handler, MouseButtons button, int x, int y)
    {
        // Reflection calls the protected handler on the panel; the virtual call reaches TLPanel's
        // overrides without real window messages.
        typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(m_com.Controls[0], new object[] { new MouseEventArgs(button, 1, x, y, 0) });
    }

    [Fact]
    public void RightPressReportsTheLineTimeAndMarkUnderTheMouse()
    {
        ILineCollection lines = null;
        MarkTypes type = MarkTypes.All;
        string text = null;
        m_com.RightMouseDown += (l, time, t, s, pos) => { lines = l; type = t; text = s; };
        // At 225 s both the recording and the alarm cover the time, and the alarm, added later, is
        // reported.
        Mouse("OnMouseDown", MouseButtons.Right, 105 + 225, 30);
        Assert.Same(m_line, lines[0]);
        Assert.Equal(MarkTypes.Alarm, type);
        Assert.Equal("Cam", text);
        // At 50 s no mark covers the time.
        Mouse("OnMouseDown", MouseButtons.Right, 105 + 50, 30);
        Assert.Equal(MarkTypes.None, type);
    }

    [Fact]
    public void ClickSeeksDragSelectsAndButtonsScroll()
    {
        double seek = double.NaN;
        m_com.SeekPerformed += time => seek = Seconds(time);
        // A press and release at the same x is a click: it seeks and selects the line under it.
        Mouse("OnMouseDown", MouseButtons.Left, 105 + 400, 30);
        Mouse("OnMouseUp", MouseButtons.Left, 105 + 400, 30);
        Assert.Equal(400, seek);
        Assert.Same(m_line, m_com.SelectedLine);

        // A drag from right to left still yields a range in time order.
        Mouse("OnMouseDown", MouseButtons.Left, 105 + 300, 30);
        Mouse("OnMouseUp", MouseButtons.Left, 105 + 100, 30);
        Assert.Equal(100, Seconds(m_com.SelectedTimeRange.Start));
        Assert.Equal(300, Seconds(m_com.SelectedTimeRange.End));

        // (680, 145) lies in the right button (x 670..685, y 134..149), which scrolls by half of
        // 581 s.
        Mouse("OnMouseDown", MouseButtons.Left, 680, 145);
        Assert.Equal(290.5, Seconds(m_com.Zoom.Start));

        // x 102 lies in the splitter, 2 px past its left edge, so moving to 152 makes the camera
        // area 150 px wide.
        Mouse("OnMouseDown", MouseButtons.Left, 102, 30);
        Mouse("OnMouseMove", MouseButtons.Left, 152, 30);
        Assert.Equal(150, m_com.CameraAreaWidth);
    }
}
