// A host's part: a form holding the control, two camera lines over a media database, and the
// control's three events written to the console.
using System;
using System.Windows.Forms;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.MediaDatabase;
using Ixdalin.VideoSDK.Timeline;
using Ixdalin.VideoSDK.TimelineCom;

static class Program
{
    [STAThread]
    static void Main()
    {
        TimelineCom timeline = new TimelineCom();
        timeline.Dock = DockStyle.Fill;
        DateTime now = DateTime.UtcNow;
        Func<double, Time64> at = hours => timeline.CreateTime64(now.AddHours(hours));

        MediaDatabaseClass mdb = new MediaDatabaseClass();
        mdb.AddTrack(0, at(-20), at(-2));
        mdb.AddTrack(1, at(-14), at(4));

        // Camera 1 adds its alarms to the track's own marks.
        ITLTrackCollection tracks = timeline.CreateTLTrackCollection();
        ITLTrack track = timeline.CreateTLTrack(mdb, 0);
        track.Marks.Add(timeline.CreateMark(MarkTypes.Alarm, timeline.CreateTimeInterval(at(-9), at(-8))));
        track.Marks.Add(timeline.CreateMark(MarkTypes.Alarm, timeline.CreateTimeInterval(at(-4), at(-3.5))));
        tracks.Add(track);
        timeline.Lines.Add(timeline.CreateLine("Camera 1", tracks));

        // Camera 2 sets a collection of its own: the recording and its motion.
        tracks = timeline.CreateTLTrackCollection();
        track = timeline.CreateTLTrack(mdb, 1);
        IMarkCollection marks = timeline.CreateMarkCollection();
        marks.Add(track.Marks[0]);
        marks.Add(timeline.CreateMark(MarkTypes.Motion, timeline.CreateTimeInterval(at(-6), at(-5))));
        marks.Add(timeline.CreateMark(MarkTypes.Motion, timeline.CreateTimeInterval(at(1), at(2))));
        track.Marks = marks;
        tracks.Add(track);
        timeline.Lines.Add(timeline.CreateLine("Camera 2", tracks));

        timeline.RightMouseDown += (lines, time, type, text, pos) => Console.WriteLine("RightMouseDown {0} {1:u} {2} at {3}", text, time.UTC, type, pos);
        timeline.SelectedTimeRangeChanged += range => Console.WriteLine("SelectedTimeRangeChanged {0:u} - {1:u}", range.Start.UTC, range.End.UTC);
        timeline.SeekPerformed += time => Console.WriteLine("SeekPerformed {0:u}", time.UTC);

        Form form = new Form();
        form.Text = "TimelineCom";
        form.ClientSize = new System.Drawing.Size(800, 200);
        form.Controls.Add(timeline);
        Application.Run(form);
    }
}
