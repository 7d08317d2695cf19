// Stand-in for the maker's COM library Ixdalin.VideoSDK.MediaDatabase, which can't be had:
// only the time type that the control uses.
using System;

namespace Ixdalin.VideoSDK.MediaDatabase
{
    public interface Time64
    {
        DateTime UTC { get; set; }
    }

    public class Time64Class : Time64
    {
        private DateTime m_utc;

        public DateTime UTC { get { return m_utc; } set { m_utc = value; } }
    }
}
