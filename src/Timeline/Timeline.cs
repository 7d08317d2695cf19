/*
 * Declares the timeline's data model and contracts. It holds the mark-type flags, the size and
 * zoom enumerations, and the three event delegates. It also holds the interfaces for intervals,
 * marks, tracks, lines and their collections, plus the appearance and behaviour contracts that
 * TLPanel implements. Lines hold tracks, tracks hold marks, and each mark pairs a type with a time
 * interval.
 */
using System;
using System.Drawing;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.MediaDatabase;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// Flags so filters combine: All is 7, and a mark passes a filter when the bitwise AND is
    /// non-zero.
    /// </summary>
    [Flags]
    public enum MarkTypes
    {
        None = 0,
        Recording = 1,
        Alarm = 2,
        Motion = 4,
        All = Recording | Alarm | Motion
    }

    /// <summary>
    /// A row is 16 px times this high; rows stand 2 px times this apart.
    /// </summary>
    public enum Dimension
    {
        /// <summary>
        /// Dim2 and Dim3 count on to 2 and 3, so TLPanel's multiplication gives rows of 32 and 48
        /// px.
        /// </summary>
        Dim1 = 1,
        Dim2,
        Dim3
    }

    /// <summary>
    /// Seconds in view.
    /// </summary>
    public enum ZoomSteps
    {
        /// <summary>
        /// SetZoom uses these values directly as seconds in view.
        /// </summary>
        Minute = 60,
        Hour = 3600,
        Day = 86400,
        Week = 604800
    }

    public enum ScrollbarElements
    {
        /// <summary>
        /// The values 0 and 1 also index the panel's bitmap array.
        /// </summary>
        LeftButton,
        RightButton
    }

    /// <summary>
    /// eventType is the type of the mark under the pointer, or None; text is the line's device
    /// name, or null off the rows.
    /// </summary>
    public delegate void TimelineMouseHandler(ILineCollection lines, Time64 time, MarkTypes eventType, string text, Point pos);
    public delegate void SelectedTimeRangeHandler(ITimeInterval range);
    public delegate void SeekPerformedHandler(Time64 time);

    public interface ITimeInterval
    {
        Time64 Start { get; }
        Time64 End { get; }
    }

    public interface IMark
    {
        MarkTypes Type { get; }
        ITimeInterval Interval { get; }
    }

    public interface IMarkCollection
    {
        int Count { get; }
        IMark this[int index] { get; }
        void Add(IMark item);
    }

    public interface ITLTrack
    {
        /// <summary>
        /// Settable, so a track's marks can be replaced by another collection as a whole.
        /// </summary>
        IMarkCollection Marks { get; set; }
    }

    public interface ITLTrackCollection
    {
        int Count { get; }
        ITLTrack this[int index] { get; }
        void Add(ITLTrack item);
    }

    public interface ILine
    {
        string DeviceName { get; }
        ITLTrackCollection Tracks { get; }
    }

    public interface ILineCollection
    {
        int Count { get; }
        ILine this[int index] { get; }
        void Add(ILine item);
    }

    public interface ICustomAppearance
    {
        Color CameraAreaBackColor { get; set; }
        Color CameraAreaTextColor { get; set; }
        Font CameraAreaTextFont { get; set; }
        int CameraAreaWidth { get; set; }
        bool EnableSplitter { get; set; }
        Color HairlineColor { get; set; }
        Color ScaleBackColor { get; set; }
        Color ScaleForeColor { get; set; }
        Color ScaleTextColor { get; set; }
        Font ScaleTextFont { get; set; }
        Color ScrollbarBackColor { get; set; }
        void SetScrollbarElement(ScrollbarElements element, Bitmap bitmap);
        Color SplitterColor { get; set; }
        int SplitterWidth { get; set; }
        Color TimelineAreaBackColor { get; set; }
        Dimension TimlineItemHeight { get; set; }
        Dimension TimlineItemMargin { get; set; }
    }

    public interface ITimelinePanel
    {
        event TimelineMouseHandler RightMouseDown;
        event SelectedTimeRangeHandler SelectedTimeRangeChanged;
        event SeekPerformedHandler SeekPerformed;
        bool CollapsedView { get; set; }
        MarkTypes Filter { get; set; }
        MarkTypes TimelineSearchFilter { get; set; }
        MarkTypes HopFilter { get; set; }
        ILineCollection Lines { get; }
        PlaybackController PlaybackControler { get; set; }
        void SeekNextMark(MarkTypes mark);
        void SeekPreviousMark(MarkTypes mark);
        ILine SelectedLine { get; set; }
        ITimeInterval SelectedTimeRange { get; set; }
        void SetMarkColor(MarkTypes type, Color color);
        void SetSearchProgress(int progress, bool paintDirectionIsForward);
        void SetZoom(ZoomSteps range);
        void StartSearch(MarkTypes type, bool intern);
        void StopSearch();
        ITimeInterval Zoom { get; set; }
        void ZoomIn();
        void ZoomOut();
        int PreEventOffset { get; set; }
    }
}
