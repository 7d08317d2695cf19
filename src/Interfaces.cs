/*
 * Declares the COM-facing contracts of the timeline component: an imported IObjectSafety interface
 * with its option flags, interfaces for integer-encoded color settings and for creating timeline
 * objects, a dispatch event interface, and version constants. Nothing here holds state or logic,
 * and the GUIDs and dispatch ids fix the identities that COM clients bind to.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Ixdalin.VideoSDK.Timeline;
using Ixdalin.VideoSDK.MediaDatabase;

namespace Ixdalin.VideoSDK.TimelineCom
{
    /// <summary>
    /// ComImport with the standard IObjectSafety IID binds to the existing COM interface rather
    /// than defining a new one, so the GUID and method order must stay as they are.
    /// </summary>
    [ComImport]
    [Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectSafety
    {
        /// <summary>
        /// PreserveSig hands the HRESULT back as the return value instead of turning failures into
        /// exceptions.
        /// </summary>
        [PreserveSig]
        [MethodImpl(MethodImplOptions.PreserveSig)]
        long GetInterfaceSafetyOptions(ref Guid iid, out int pdwSupportedOptions, out int pdwEnabledOptions);
        [PreserveSig]
        [MethodImpl(MethodImplOptions.PreserveSig)]
        long SetInterfaceSafetyOptions(ref Guid iid, int dwOptionSetMask, int dwEnabledOptions);
    }

    /// <summary>
    /// Each member is a single bit, so options combine with bitwise OR into the masks used by
    /// SetInterfaceSafetyOptions.
    /// </summary>
    [ComVisible(true)]
    [Serializable]
    public enum ObjectSafetyOptions
    {
        INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001,
        INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002,
        INTERFACE_USES_DISPEX = 0x00000004,
        INTERFACE_USES_SECURITY_MANAGER = 0x00000008
    }

    /// <summary>
    /// Colors cross the boundary as plain int values, and mark colors go through a method keyed by
    /// MarkTypes, one color per type.
    /// </summary>
    [Guid("2E72F3EA-506F-43e9-9367-CEEAB9C66F49")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface TLColorSettingsOle
    {
        int CameraAreaBackColorOle { get; set;  }
        int CameraAreaTextColorOle { get; set;  }
        int HairlineColorOle { get; set;  }
        int ScaleBackColorOle { get; set;  }
        int ScaleForeColorOle { get; set;  }
        int ScaleTextColorOle { get; set;  }
        int ScrollbarBackColorOle { get; set;  }
        int SplitterColorOle { get; set;  }
        int TimelineAreaBackColorOle { get; set;  }
        void SetMarkColorOle(MarkTypes type, int color);
    }

    /// <summary>
    /// One object through which COM clients create tracks, lines, marks, intervals, times and
    /// fonts.
    /// </summary>
    [Guid("835CC664-7A51-48a0-B881-2501A09503FC")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface TLFactory
    {
        ITLTrack CreateTLTrack(Ixdalin.VideoSDK.GCALib.IMediaDatabase mdb, int trackIndex);
        ITLTrackCollection CreateTLTrackCollection();
        ILine CreateLine(string deviceName, ITLTrackCollection tracks);
        IMark CreateMark(MarkTypes type, ITimeInterval interval);
        IMarkCollection CreateMarkCollection();
        ITimeInterval CreateTimeInterval(Time64 start, Time64 end);
        Time64 CreateTime64(System.DateTime timeUTC);
        System.DateTime CreateTime(uint sec2000UTC);
        uint CreateTimeSec2000Utc(System.DateTime timeUTC);
        Font CreateFont(string familiyName, float emSize, int style, int unit);
    }

    [Guid("6C1C72DB-248E-4dda-8576-4B2BD1413561")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public partial interface TimelineEvents
    {
        /// <summary>
        /// Explicit dispatch ids keep event handlers bound to the same members even if declaration
        /// order changes.
        /// </summary>
        [DispId(0x60030000)]
        void SelectedTimeRangeChanged(Ixdalin.VideoSDK.Timeline.ITimeInterval range);
        [DispId(0x60040000)]
        void RightMouseDown(
            Ixdalin.VideoSDK.Timeline.ILineCollection lines,
            Ixdalin.VideoSDK.MediaDatabase.Time64 time,
            Ixdalin.VideoSDK.Timeline.MarkTypes eventType,
            string text,
            Point pos);
        [DispId(0x60050000)]
        void SeekPerformedHandler(Ixdalin.VideoSDK.MediaDatabase.Time64 time);
    }

    public struct VersionInfo
    {
        public const int Major = 0;
        public const int Minor = 50;
        public const int Build = 9;
        public const uint BuildTime = 1272444072;
        public const uint SvnRevision = 545;

        /// <summary>
        /// Mirrors Major, Minor and Build zero-padded, so it must be updated together with them.
        /// </summary>
        public const string ProductVersion = "00.50.0009.0";
    }

}
