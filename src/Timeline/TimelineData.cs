/*
 * Plain classes behind the timeline interfaces: fixed intervals and marks, list-backed
 * collections, tracks seeded from a media database, and lines. Only TLLineCollection acts on
 * change, by repainting its owning control.
 */
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.MediaDatabase;

namespace Ixdalin.VideoSDK.Timeline
{
    public class TimeInterval64 : ITimeInterval
    {
        private Time64 m_start;
        private Time64 m_end;

        /// <summary>
        /// Keeps the two Time64 objects as passed, so later changes to their UTC show through.
        /// </summary>
        public TimeInterval64(Time64 start, Time64 end)
        {
            m_start = start;
            m_end = end;
        }

        public Time64 Start { get { return m_start; } }
        public Time64 End { get { return m_end; } }
    }

    public class TLMark : IMark
    {
        private MarkTypes m_type;
        private ITimeInterval m_interval;

        public TLMark(MarkTypes type, ITimeInterval interval)
        {
            m_type = type;
            m_interval = interval;
        }

        public MarkTypes Type { get { return m_type; } }
        public ITimeInterval Interval { get { return m_interval; } }
    }

    /// <summary>
    /// Add, Count and the indexer come from Collection&lt;IMark&gt;, which satisfies
    /// IMarkCollection.
    /// </summary>
    public class TLMarkCollection : Collection<IMark>, IMarkCollection
    {
    }

    /// <summary>
    /// A recorded track: its marks start with one Recording mark over the span that the media
    /// database holds for the track.
    /// </summary>
    public class TLTrack : ITLTrack
    {
        private IMarkCollection m_marks = new TLMarkCollection();

        /// <summary>
        /// Reads the track's begin and end from the database once, at construction; later database
        /// changes are not picked up.
        /// </summary>
        public TLTrack(IMediaDatabase mdb, int trackIndex)
        {
            m_marks.Add(new TLMark(MarkTypes.Recording, new TimeInterval64(mdb.GetTrackBegin(trackIndex), mdb.GetTrackEnd(trackIndex))));
        }

        /// <summary>
        /// Setting Marks drops the collection holding the Recording mark, unless the new collection
        /// also holds it.
        /// </summary>
        public IMarkCollection Marks { get { return m_marks; } set { m_marks = value; } }
    }

    public class TLTrackCollection : Collection<ITLTrack>, ITLTrackCollection
    {
    }

    public class TLLine : ILine
    {
        private string m_deviceName;
        private ITLTrackCollection m_tracks;

        public TLLine(string deviceName, ITLTrackCollection tracks)
        {
            m_deviceName = deviceName;
            m_tracks = tracks;
        }

        public string DeviceName { get { return m_deviceName; } }
        public ITLTrackCollection Tracks { get { return m_tracks; } }
    }

    /// <summary>
    /// Lines of a panel; adding one repaints the panel that owns the collection.
    /// </summary>
    public class TLLineCollection : Collection<ILine>, ILineCollection
    {
        private Control m_owner;

        public TLLineCollection(Control owner)
        {
            m_owner = owner;
        }

        /// <summary>
        /// InsertItem backs both Add and Insert; a null owner means no repaint.
        /// </summary>
        protected override void InsertItem(int index, ILine item)
        {
            base.InsertItem(index, item);
            if (m_owner != null)
            {
                m_owner.Invalidate();
            }
        }
    }
}
