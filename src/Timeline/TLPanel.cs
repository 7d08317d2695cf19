/*
 * Draws a timeline and handles its mouse input. The camera area names each line, then comes the
 * splitter, and then the timeline area, where each mark of each track is a coloured bar placed by
 * its start and end in the current zoom interval. A time scale runs above and two scroll buttons
 * sit below. Rows() flattens lines into rows on every paint and every mouse press, so edits to
 * lines, tracks or marks show at the next repaint. XOf and TimeAt map between time and pixels
 * through the zoom interval. Most setters call Invalidate so the next OnPaint uses the new state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.MediaDatabase;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// The timeline: camera area | splitter | timeline area; the scale on top, the scrollbar at the
    /// bottom and, between them, one row per track of each line, or one row per line when
    /// CollapsedView.
    /// </summary>
    public class TLPanel : UserControl, ICustomAppearance, ITimelinePanel
    {
        /// <summary>
        /// Rows start below this band; RowTop adds it before the first margin.
        /// </summary>
        private const int ScaleHeight = 20;
        private const int ScrollbarHeight = 16;
        /// <summary>
        /// Candidate tick spacings in seconds, in ascending order; OnPaint takes the first one that
        /// leaves at least 80 px between ticks.
        /// </summary>
        private static readonly int[] s_tickSeconds = { 1, 5, 10, 30, 60, 300, 600, 1800, 3600, 10800, 21600, 43200, 86400, 604800 };

        private Color m_cameraAreaBackColor;
        private Color m_cameraAreaTextColor;
        private Font m_cameraAreaTextFont = DefaultFont;
        private int m_cameraAreaWidth = 100;
        private bool m_enableSplitter = true;
        private Color m_hairlineColor;
        private Color m_scaleBackColor;
        private Color m_scaleForeColor;
        private Color m_scaleTextColor;
        private Font m_scaleTextFont = DefaultFont;
        private Color m_scrollbarBackColor;
        /// <summary>
        /// Indexed by ScrollbarElements (0 left, 1 right); a null entry paints that button as a
        /// plain square in ScaleForeColor.
        /// </summary>
        private Bitmap[] m_scrollbarElements = new Bitmap[2];
        private Color m_splitterColor;
        private int m_splitterWidth = 5;
        private Color m_timelineAreaBackColor;
        private Dimension m_timlineItemHeight = Dimension.Dim1;
        private Dimension m_timlineItemMargin = Dimension.Dim1;
        /// <summary>
        /// Looked up by exact type value, so a mark whose type combines flags, or has no entry, is
        /// painted in ForeColor.
        /// </summary>
        private Dictionary<MarkTypes, Color> m_markColors = new Dictionary<MarkTypes, Color>
        {
            { MarkTypes.Recording, Color.FromArgb(90, 150, 210) },
            { MarkTypes.Alarm, Color.FromArgb(220, 60, 60) },
            { MarkTypes.Motion, Color.FromArgb(240, 180, 50) }
        };

        private bool m_collapsedView;
        private MarkTypes m_filter = MarkTypes.All;
        private MarkTypes m_timelineSearchFilter = MarkTypes.All;
        /// <summary>
        /// Marks with any type in here are passed over by SeekMark even when asked for; the default
        /// None passes over nothing.
        /// </summary>
        private MarkTypes m_hopFilter;
        private ILineCollection m_lines;
        private PlaybackController m_playbackControler;
        private ILine m_selectedLine;
        private ITimeInterval m_selectedTimeRange;
        private ITimeInterval m_zoom;
        /// <summary>
        /// Seconds added to the playback position before looking for a mark and taken off the found
        /// start, so the seek lands that many seconds early and the next search from there skips
        /// the mark just reached.
        /// </summary>
        private int m_preEventOffset;

        /// <summary>
        /// Set from StartSearch until StopSearch; while set, marks of m_searchTypes are framed and
        /// a progress bar is drawn from the position.
        /// </summary>
        private bool m_searching;
        private MarkTypes m_searchTypes;
        private int m_searchProgress;
        private bool m_searchForward;

        /// <summary>
        /// X of a pending left press in the timeline area, or -1; OnMouseUp turns it into a seek or
        /// a selection.
        /// </summary>
        private int m_pressX = -1;
        /// <summary>
        /// Distance of the press from the splitter's left edge during a splitter drag, or -1; kept
        /// so the splitter does not jump to the pointer.
        /// </summary>
        private int m_splitterGrab = -1;

        public TLPanel()
        {
            // The collection repaints this panel whenever a line is added.
            m_lines = new TLLineCollection(this);
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public event TimelineMouseHandler RightMouseDown;
        public event SelectedTimeRangeHandler SelectedTimeRangeChanged;
        public event SeekPerformedHandler SeekPerformed;

        #region ICustomAppearance

        public Color CameraAreaBackColor { get { return m_cameraAreaBackColor; } set { m_cameraAreaBackColor = value; Invalidate(); } }
        public Color CameraAreaTextColor { get { return m_cameraAreaTextColor; } set { m_cameraAreaTextColor = value; Invalidate(); } }
        public Font CameraAreaTextFont { get { return m_cameraAreaTextFont; } set { m_cameraAreaTextFont = value; Invalidate(); } }
        public int CameraAreaWidth { get { return m_cameraAreaWidth; } set { m_cameraAreaWidth = value; Invalidate(); } }
        public bool EnableSplitter { get { return m_enableSplitter; } set { m_enableSplitter = value; Invalidate(); } }
        public Color HairlineColor { get { return m_hairlineColor; } set { m_hairlineColor = value; Invalidate(); } }
        public Color ScaleBackColor { get { return m_scaleBackColor; } set { m_scaleBackColor = value; Invalidate(); } }
        public Color ScaleForeColor { get { return m_scaleForeColor; } set { m_scaleForeColor = value; Invalidate(); } }
        public Color ScaleTextColor { get { return m_scaleTextColor; } set { m_scaleTextColor = value; Invalidate(); } }
        public Font ScaleTextFont { get { return m_scaleTextFont; } set { m_scaleTextFont = value; Invalidate(); } }
        public Color ScrollbarBackColor { get { return m_scrollbarBackColor; } set { m_scrollbarBackColor = value; Invalidate(); } }
        public Color SplitterColor { get { return m_splitterColor; } set { m_splitterColor = value; Invalidate(); } }
        public int SplitterWidth { get { return m_splitterWidth; } set { m_splitterWidth = value; Invalidate(); } }
        public Color TimelineAreaBackColor { get { return m_timelineAreaBackColor; } set { m_timelineAreaBackColor = value; Invalidate(); } }
        public Dimension TimlineItemHeight { get { return m_timlineItemHeight; } set { m_timlineItemHeight = value; Invalidate(); } }
        public Dimension TimlineItemMargin { get { return m_timlineItemMargin; } set { m_timlineItemMargin = value; Invalidate(); } }

        public void SetScrollbarElement(ScrollbarElements element, Bitmap bitmap)
        {
            m_scrollbarElements[(int)element] = bitmap;
            Invalidate();
        }

        #endregion

        #region ITimelinePanel

        public bool CollapsedView { get { return m_collapsedView; } set { m_collapsedView = value; Invalidate(); } }
        public MarkTypes Filter { get { return m_filter; } set { m_filter = value; Invalidate(); } }
        /// <summary>
        /// Masks the types StartSearch looks for; no repaint, since it only counts at the next
        /// search.
        /// </summary>
        public MarkTypes TimelineSearchFilter { get { return m_timelineSearchFilter; } set { m_timelineSearchFilter = value; } }
        public MarkTypes HopFilter { get { return m_hopFilter; } set { m_hopFilter = value; } }
        public ILineCollection Lines { get { return m_lines; } }
        public PlaybackController PlaybackControler { get { return m_playbackControler; } set { m_playbackControler = value; Invalidate(); } }
        public ILine SelectedLine { get { return m_selectedLine; } set { m_selectedLine = value; Invalidate(); } }
        public ITimeInterval Zoom { get { return m_zoom; } set { m_zoom = value; Invalidate(); } }
        public int PreEventOffset { get { return m_preEventOffset; } set { m_preEventOffset = value; } }

        /// <summary>
        /// The event is raised on every set, including the same value or null, after the repaint is
        /// requested.
        /// </summary>
        public ITimeInterval SelectedTimeRange
        {
            get
            {
                return m_selectedTimeRange;
            }
            set
            {
                m_selectedTimeRange = value;
                Invalidate();
                if (SelectedTimeRangeChanged != null)
                {
                    SelectedTimeRangeChanged(value);
                }
            }
        }

        public void SetMarkColor(MarkTypes type, Color color)
        {
            m_markColors[type] = color;
            Invalidate();
        }

        public void SetZoom(ZoomSteps range)
        {
            // Centres the new span on the playback position when there is a controller, else on
            // the view's centre; ZoomSteps values are seconds, so Hour with the position at 0
            // gives -1800..1800 s.
            ShowSpan(m_playbackControler != null ? m_playbackControler.Position.UTC : ZoomCentre, (double)range);
        }

        public void ZoomIn()
        {
            // Halves the span about the view centre: -1800..1800 s becomes -900..900 s.
            ShowSpan(ZoomCentre, ZoomSeconds / 2);
        }

        public void ZoomOut()
        {
            ShowSpan(ZoomCentre, ZoomSeconds * 2);
        }

        public void SeekNextMark(MarkTypes mark)
        {
            SeekMark(mark, true);
        }

        public void SeekPreviousMark(MarkTypes mark)
        {
            SeekMark(mark, false);
        }

        public void StartSearch(MarkTypes type, bool intern)
        {
            m_searching = true;
            // Only types also in TimelineSearchFilter are searched, framed and sought; asking for
            // All with the filter at Motion searches Motion only.
            m_searchTypes = type & m_timelineSearchFilter;
            SetSearchProgress(0, true);
            // An intern search finishes at once: it seeks to the next mark of those types and
            // shows full progress, but m_searching stays set until StopSearch.
            if (intern)
            {
                SeekMark(m_searchTypes, true);
                SetSearchProgress(100, true);
            }
        }

        /// <summary>
        /// progress is a percentage of the way from the position to the edge painted toward;
        /// OnPaint turns it into the bar.
        /// </summary>
        public void SetSearchProgress(int progress, bool paintDirectionIsForward)
        {
            m_searchProgress = progress;
            m_searchForward = paintDirectionIsForward;
            Invalidate();
        }

        public void StopSearch()
        {
            m_searching = false;
            Invalidate();
        }

        #endregion

        /// <summary>
        /// Midpoint of the zoom interval; ZoomSeconds is its length, so a 0..581 s view has its
        /// centre at 290.5 s.
        /// </summary>
        private DateTime ZoomCentre { get { return m_zoom.Start.UTC.AddSeconds(ZoomSeconds / 2); } }
        private double ZoomSeconds { get { return (m_zoom.End.UTC - m_zoom.Start.UTC).TotalSeconds; } }
        /// <summary>
        /// Left edge of the timeline area: the 100 px camera area plus the 5 px splitter gives 105
        /// by default.
        /// </summary>
        private int TimelineLeft { get { return m_cameraAreaWidth + (m_enableSplitter ? m_splitterWidth : 0); } }
        /// <summary>
        /// Dim1, Dim2 and Dim3 give rows of 16, 32 and 48 px with margins of 2, 4 and 6 px.
        /// </summary>
        private int RowHeight { get { return 16 * (int)m_timlineItemHeight; } }
        private int RowMargin { get { return 2 * (int)m_timlineItemMargin; } }

        /// <summary>
        /// Builds a new Time64 for each time handed to the controller, the events and new
        /// intervals.
        /// </summary>
        private static Time64 ToTime64(DateTime utc)
        {
            Time64 time = new Time64Class();
            time.UTC = utc;
            return time;
        }

        /// <summary>
        /// Replaces the zoom interval with one of the given length centred on centre; the Zoom
        /// setter repaints.
        /// </summary>
        private void ShowSpan(DateTime centre, double seconds)
        {
            Zoom = new TimeInterval64(ToTime64(centre.AddSeconds(-seconds / 2)), ToTime64(centre.AddSeconds(seconds / 2)));
        }

        /// <summary>
        /// Linear map from time to x over the zoom interval. At 581 px for 581 s each second is one
        /// pixel, so 225 s lands at 105 + 225. Results are clamped to one pixel outside the area on
        /// either side, so marks far out of view become stubs at the edges, and the camera area and
        /// splitter paint over the left one.
        /// </summary>
        private int XOf(DateTime utc)
        {
            double x = TimelineLeft + (utc - m_zoom.Start.UTC).TotalSeconds / ZoomSeconds * (Width - TimelineLeft);
            return (int)Math.Max(TimelineLeft - 1, Math.Min(Width + 1, x));
        }

        /// <summary>
        /// Inverse of XOf without clamping, so a point left of the area yields a time before the
        /// zoom start.
        /// </summary>
        private DateTime TimeAt(int x)
        {
            return m_zoom.Start.UTC.AddSeconds((x - TimelineLeft) * ZoomSeconds / (Width - TimelineLeft));
        }

        /// <summary>
        /// At Dim1 the row tops are 22, 40 and 58 px: one margin below the scale, and one margin
        /// between rows.
        /// </summary>
        private int RowTop(int row)
        {
            return ScaleHeight + RowMargin + row * (RowHeight + RowMargin);
        }

        /// <summary>
        /// Both buttons are ScrollbarHeight squares in the bottom band; the left one starts at the
        /// timeline area's left edge, and the right one ends at the control's right edge.
        /// </summary>
        private Rectangle ButtonBounds(ScrollbarElements element)
        {
            int x = element == ScrollbarElements.LeftButton ? TimelineLeft : Width - ScrollbarHeight;
            return new Rectangle(x, Height - ScrollbarHeight, ScrollbarHeight, ScrollbarHeight);
        }

        /// <summary>
        /// A row: its line and the marks of the tracks it shows.
        /// </summary>
        private class Row : List<IMark>
        {
            public ILine Line;
        }

        /// <summary>
        /// Each line opens a row, and each track after the first opens another unless
        /// CollapsedView; every track's marks go to the last row opened. Line A with two tracks and
        /// line B with one give rows A, A, B, or A, B when collapsed. A line with no tracks still
        /// gets one empty row.
        /// </summary>
        private List<Row> Rows()
        {
            List<Row> rows = new List<Row>();
            for (int i = 0; i < m_lines.Count; i++)
            {
                ILine line = m_lines[i];
                rows.Add(new Row { Line = line });
                for (int t = 0; t < line.Tracks.Count; t++)
                {
                    if (t > 0 && !m_collapsedView)
                    {
                        rows.Add(new Row { Line = line });
                    }
                    IMarkCollection marks = line.Tracks[t].Marks;
                    for (int m = 0; m < marks.Count; m++)
                    {
                        rows[rows.Count - 1].Add(marks[m]);
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Finds the mark start nearest the offset position in the chosen direction, strictly after
        /// or strictly before it. Only marks with a type in types and none in the hop filter count.
        /// With no match, nothing happens.
        /// </summary>
        private void SeekMark(MarkTypes types, bool forward)
        {
            if (m_playbackControler == null)
            {
                return;
            }
            // Example: position 0 s, offset 5 s, starts at 100, 200 and 300 s give from = 5 and a
            // seek to 95 s. From there, from is 100, so the next search skips the 100 s mark.
            DateTime from = m_playbackControler.Position.UTC.AddSeconds(m_preEventOffset);
            DateTime? found = null;
            foreach (Row row in Rows())
            {
                foreach (IMark mark in row)
                {
                    DateTime start = mark.Interval.Start.UTC;
                    if ((mark.Type & types) != 0 && (mark.Type & m_hopFilter) == 0 && (forward ? start > from : start < from)
                        && (found == null || (forward ? start < found : start > found)))
                    {
                        found = start;
                    }
                }
            }
            if (found != null)
            {
                SeekTo(found.Value.AddSeconds(-m_preEventOffset));
            }
        }

        /// <summary>
        /// Callers check for a playback controller first. A time outside the view recentres it at
        /// the same span: seeking to 95 s from a 1000..1100 s view shows 45..145 s. SeekPerformed
        /// gets the same Time64 that was passed to Seek.
        /// </summary>
        private void SeekTo(DateTime utc)
        {
            Time64 time = ToTime64(utc);
            m_playbackControler.Seek(time);
            if (utc < m_zoom.Start.UTC || utc > m_zoom.End.UTC)
            {
                ShowSpan(utc, ZoomSeconds);
            }
            Invalidate();
            if (SeekPerformed != null)
            {
                SeekPerformed(time);
            }
        }

        /// <summary>
        /// The brush, like the pen in Frame, is disposed right after the one draw.
        /// </summary>
        private static void Fill(Graphics g, Color color, int x, int y, int width, int height)
        {
            using (SolidBrush brush = new SolidBrush(color))
            {
                g.FillRectangle(brush, x, y, width, height);
            }
        }

        private static void Frame(Graphics g, Color color, int x, int y, int width, int height)
        {
            using (Pen pen = new Pen(color))
            {
                g.DrawRectangle(pen, x, y, width, height);
            }
        }

        /// <summary>
        /// Painting order matters. Marks and the selection come first, then the camera area and
        /// splitter over their left edge, then the scale and the scrollbar. The hairline comes last
        /// so it lies on top.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int left = TimelineLeft;
            int bottom = Height - ScrollbarHeight;
            List<Row> rows = Rows();

            Fill(g, m_timelineAreaBackColor, left, ScaleHeight, Width - left, bottom - ScaleHeight);
            for (int i = 0; i < rows.Count; i++)
            {
                foreach (IMark mark in rows[i])
                {
                    if ((mark.Type & m_filter) == 0)
                    {
                        continue;
                    }
                    int x = XOf(mark.Interval.Start.UTC);
                    // At least one pixel wide, so a very short or clamped mark stays visible.
                    int width = Math.Max(1, XOf(mark.Interval.End.UTC) - x);
                    Color color;
                    Fill(g, m_markColors.TryGetValue(mark.Type, out color) ? color : ForeColor, x, RowTop(i), width, RowHeight);
                    if (m_searching && (mark.Type & m_searchTypes) != 0)
                    {
                        // DrawRectangle covers width + 1 by height + 1 pixels, hence the minus one
                        // to stay inside the bar.
                        Frame(g, m_hairlineColor, x, RowTop(i), width - 1, RowHeight - 1);
                    }
                }
            }
            if (m_selectedTimeRange != null)
            {
                int x = XOf(m_selectedTimeRange.Start.UTC);
                // The selection frame spans the full height between the scale and the scrollbar.
                Frame(g, m_scaleTextColor, x, ScaleHeight, XOf(m_selectedTimeRange.End.UTC) - x, bottom - ScaleHeight - 1);
            }

            Fill(g, m_cameraAreaBackColor, 0, 0, m_cameraAreaWidth, Height);
            int first = -1;
            int last = -1;
            using (SolidBrush text = new SolidBrush(m_cameraAreaTextColor))
            {
                for (int i = 0; i < rows.Count; i++)
                {
                    // The device name is written only on the first row of each line.
                    if (i == 0 || rows[i - 1].Line != rows[i].Line)
                    {
                        g.DrawString(rows[i].Line.DeviceName, m_cameraAreaTextFont, text, 4, RowTop(i));
                    }
                    // first and last span all rows of the selected line, so the frame surrounds
                    // every track row of it.
                    if (rows[i].Line == m_selectedLine)
                    {
                        first = first < 0 ? i : first;
                        last = i;
                    }
                }
            }
            if (first >= 0)
            {
                Frame(g, m_cameraAreaTextColor, 1, RowTop(first) - 1, m_cameraAreaWidth - 3, RowTop(last) + RowHeight - RowTop(first) + 1);
            }
            if (m_enableSplitter)
            {
                Fill(g, m_splitterColor, m_cameraAreaWidth, 0, m_splitterWidth, Height);
            }

            Fill(g, m_scaleBackColor, left, 0, Width - left, ScaleHeight);
            // Stays at the largest spacing if even a week leaves ticks under 80 px apart.
            int step = s_tickSeconds[s_tickSeconds.Length - 1];
            foreach (int seconds in s_tickSeconds)
            {
                // 581 px showing 581 s needs at least 80 s, which gives 300 s ticks; an hour on
                // the same width needs about 496 s, which gives 600 s.
                if (seconds * (Width - left) >= 80 * ZoomSeconds)
                {
                    step = seconds;
                    break;
                }
            }
            long stepTicks = step * TimeSpan.TicksPerSecond;
            // Labels show seconds only for steps under a minute, and the date for steps of a day
            // or more.
            string format = step < 60 ? "HH:mm:ss" : step < 86400 ? "HH:mm" : "dd.MM.yyyy";
            using (Pen tick = new Pen(m_scaleForeColor))
            using (SolidBrush text = new SolidBrush(m_scaleTextColor))
            {
                // Starts at the first multiple of the step strictly after the zoom start, counted
                // in ticks from DateTime's zero, so steps that divide a day fall on round clock
                // times.
                for (long t = (m_zoom.Start.UTC.Ticks / stepTicks + 1) * stepTicks; t <= m_zoom.End.UTC.Ticks; t += stepTicks)
                {
                    int x = XOf(new DateTime(t));
                    g.DrawLine(tick, x, ScaleHeight - 6, x, ScaleHeight - 1);
                    g.DrawString(new DateTime(t).ToString(format), m_scaleTextFont, text, x + 2, 2);
                }
            }

            Fill(g, m_scrollbarBackColor, left, bottom, Width - left, ScrollbarHeight);
            for (int i = 0; i < 2; i++)
            {
                Rectangle button = ButtonBounds((ScrollbarElements)i);
                if (m_scrollbarElements[i] != null)
                {
                    g.DrawImage(m_scrollbarElements[i], button);
                }
                else
                {
                    Fill(g, m_scaleForeColor, button.X + 2, button.Y + 2, button.Width - 4, button.Height - 4);
                }
            }

            if (m_playbackControler != null)
            {
                DateTime position = m_playbackControler.Position.UTC;
                int x = XOf(position);
                if (m_searching)
                {
                    // Bar length is the given percentage of the distance from the position to the
                    // right edge when forward, or to the timeline's left edge when backward, where
                    // it is negative. With x 300 on a 686 px control at 50 %, forward gives 193 px
                    // and backward gives (105 - 300) * 50 / 100 = -97 px.
                    int width = ((m_searchForward ? Width : left) - x) * m_searchProgress / 100;
                    // Min and Abs turn a negative width into a bar to the left of the position.
                    Fill(g, m_hairlineColor, Math.Min(x, x + width), ScaleHeight - 4, Math.Abs(width), 4);
                }
                // The hairline is drawn only while the position is in view; the search bar above
                // is drawn regardless.
                if (position >= m_zoom.Start.UTC && position <= m_zoom.End.UTC)
                {
                    using (Pen hairline = new Pen(m_hairlineColor))
                    {
                        g.DrawLine(hairline, x, 0, x, bottom - 1);
                    }
                }
            }
        }

        /// <summary>
        /// A press left of the timeline area starts a splitter drag only inside the splitter. A
        /// press in the bottom band acts only on the two buttons. Any other press is hit-tested for
        /// a row and a time.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            int left = TimelineLeft;
            if (e.X < left)
            {
                if (m_enableSplitter && e.X >= m_cameraAreaWidth && e.Button == MouseButtons.Left)
                {
                    m_splitterGrab = e.X - m_cameraAreaWidth;
                }
                return;
            }
            if (e.Y >= Height - ScrollbarHeight)
            {
                if (e.Button == MouseButtons.Left && ButtonBounds(ScrollbarElements.LeftButton).Contains(e.Location))
                {
                    // A button scrolls by half the span: in a 0..581 s view, the right button
                    // centres on 581 s and shows 290.5..871.5 s.
                    ShowSpan(ZoomCentre.AddSeconds(-ZoomSeconds / 2), ZoomSeconds);
                }
                else if (e.Button == MouseButtons.Left && ButtonBounds(ScrollbarElements.RightButton).Contains(e.Location))
                {
                    ShowSpan(ZoomCentre.AddSeconds(ZoomSeconds / 2), ZoomSeconds);
                }
                return;
            }
            List<Row> rows = Rows();
            // Integer division assigns the margin below each row to that row: at Dim1, y 22..39 is
            // row 0, and y 30 hits it.
            int row = e.Y < RowTop(0) ? -1 : (e.Y - RowTop(0)) / (RowHeight + RowMargin);
            ILine line = row >= 0 && row < rows.Count ? rows[row].Line : null;
            DateTime time = TimeAt(e.X);
            if (e.Button == MouseButtons.Left)
            {
                // Only a left press over the rows area records m_pressX, so releases after
                // scrollbar or camera-area presses neither seek nor select.
                m_pressX = e.X;
                if (line != null)
                {
                    SelectedLine = line;
                }
            }
            else if (e.Button == MouseButtons.Right && RightMouseDown != null)
            {
                // A new collection with no owner, so adding to it repaints nothing; it stays empty
                // when no row was hit.
                TLLineCollection lines = new TLLineCollection(null);
                MarkTypes type = MarkTypes.None;
                if (line != null)
                {
                    lines.Add(line);
                    foreach (IMark mark in rows[row])
                    {
                        // Each filtered-in mark covering the time overwrites type, so the last one
                        // in row order wins. At 225 s the recording (100..400) and the alarm
                        // (200..250) both cover it, and Alarm, added later, is reported.
                        if ((mark.Type & m_filter) != 0 && mark.Interval.Start.UTC <= time && time <= mark.Interval.End.UTC)
                        {
                            type = mark.Type;
                        }
                    }
                }
                // text is null when no row was hit.
                RightMouseDown(lines, ToTime64(time), type, line != null ? line.DeviceName : null, e.Location);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_splitterGrab >= 0)
            {
                // Keeps the grab offset: a press at 102 with the camera area at 100, then a move
                // to 152, gives a width of 150; the width never goes below zero.
                CameraAreaWidth = Math.Max(0, e.X - m_splitterGrab);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (m_pressX >= 0 && e.Button == MouseButtons.Left)
            {
                // A release within 2 px of the press is a click and seeks. A longer drag selects
                // the range between the two x values in time order, so pressing at 300 s and
                // releasing at 100 s selects 100..300 s.
                if (Math.Abs(e.X - m_pressX) < 3)
                {
                    if (m_playbackControler != null)
                    {
                        SeekTo(TimeAt(e.X));
                    }
                }
                else
                {
                    SelectedTimeRange = new TimeInterval64(ToTime64(TimeAt(Math.Min(m_pressX, e.X))), ToTime64(TimeAt(Math.Max(m_pressX, e.X))));
                }
            }
            // Both drags end on any button release.
            m_pressX = -1;
            m_splitterGrab = -1;
        }
    }
}
