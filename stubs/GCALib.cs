// Stand-in for the maker's COM library Ixdalin.VideoSDK.GCALib, the recorder's client library,
// which can't be had: a media database that a host fills in place of a recorder, and a player
// that shows nothing and only keeps its position.
using System;
using System.Collections.Generic;
using Ixdalin.VideoSDK.MediaDatabase;

namespace Ixdalin.VideoSDK.GCALib
{
    public interface IMediaDatabase
    {
        Time64 GetTrackBegin(int trackIndex);
        Time64 GetTrackEnd(int trackIndex);
    }

    public class MediaDatabaseClass : IMediaDatabase
    {
        private Dictionary<int, Time64[]> m_tracks = new Dictionary<int, Time64[]>();

        public void AddTrack(int trackIndex, Time64 begin, Time64 end)
        {
            m_tracks[trackIndex] = new Time64[] { begin, end };
        }

        public Time64 GetTrackBegin(int trackIndex) { return m_tracks[trackIndex][0]; }

        public Time64 GetTrackEnd(int trackIndex) { return m_tracks[trackIndex][1]; }
    }

    public interface PlaybackController
    {
        Time64 Position { get; }
        void Seek(Time64 time);
    }

    public class PlaybackControllerClass : PlaybackController
    {
        private Time64 m_position = new Time64Class();

        public PlaybackControllerClass()
        {
            m_position.UTC = DateTime.UtcNow;
        }

        public Time64 Position { get { return m_position; } }

        public void Seek(Time64 time)
        {
            m_position = time;
        }
    }
}
