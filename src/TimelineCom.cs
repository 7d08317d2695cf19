/*
 * Wraps a timeline panel in a UserControl that it exposes to COM as an ActiveX control. The
 * designer code creates the panel and docks it to fill the control; after that, almost every
 * property and method here reads or writes the panel directly. The constructor gives the panel a
 * playback controller and a 48-hour zoom window centred on the current time. It then relays the
 * panel's three events through events of the same names on this control. The OLE color members
 * convert integer colors with ColorTranslator and go through the Color properties, and the factory
 * methods build timeline objects and convert times counted in seconds since the start of 2000.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Windows.Forms;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.MediaDatabase;
using Ixdalin.VideoSDK.Timeline;
using Microsoft.Win32;

namespace Ixdalin.VideoSDK.TimelineCom 
{
	/// <summary>
	/// Names TimelineEvents as the source interface that COM clients connect to in order to receive
	/// this control's events.
	/// </summary>
	[ComSourceInterfaces(typeof(TimelineEvents))]  
	[ProgId("TimelineCom")]
	public class TimelineCom : UserControl, TLFactory, ICustomAppearance, ITimelinePanel, TLColorSettingsOle, IObjectSafety
	{
        /// <summary>
        /// Epoch for the seconds-since-2000 conversions; its Kind is Unspecified, so CreateTime
        /// returns Unspecified values and callers are expected to treat them as UTC.
        /// </summary>
        static DateTime s_baseTimeSec2000 = new DateTime(2000, 1, 1, 0, 0, 0, 0);

        private IContainer components;
        private TLPanel m_tlPanel;
        /// <summary>
        /// Both flags are reported as supported and enabled by GetInterfaceSafetyOptions;
        /// SetInterfaceSafetyOptions leaves this field unchanged.
        /// </summary>
        private ObjectSafetyOptions m_options = ObjectSafetyOptions.INTERFACESAFE_FOR_UNTRUSTED_CALLER | ObjectSafetyOptions.INTERFACESAFE_FOR_UNTRUSTED_DATA;

	public TimelineCom()
	{
		// Must run first: it creates m_tlPanel, and every line below dereferences it. It also sets
		// PlaybackControler to null, which the next line replaces.
		InitializeComponent();

        m_tlPanel.PlaybackControler = new PlaybackControllerClass();
        // Zoom spans one day before now to one day after, both in UTC; for example, at local noon
        // the window runs from noon yesterday to noon tomorrow, 48 hours in all.
        m_tlPanel.Zoom = new TimeInterval64(CreateTime64(DateTime.Now.AddDays(-1).ToUniversalTime()), CreateTime64(DateTime.Now.AddDays(1).ToUniversalTime()));

		// These three subscriptions are the only source of this control's RightMouseDown,
		// SelectedTimeRangeChanged and SeekPerformed events.
		m_tlPanel.RightMouseDown += new TimelineMouseHandler(m_tlPanel_RightMouseDown);

        m_tlPanel.SelectedTimeRangeChanged += new SelectedTimeRangeHandler(m_tlPanel_SelectedTimeRangeChanged);

        m_tlPanel.SeekPerformed += new SeekPerformedHandler(m_tlPanel_SeekPerformed);
	}

    void m_tlPanel_RightMouseDown(ILineCollection lines, Time64 time, MarkTypes eventType, string text, Point pos)
    {
      // The event is null while nobody has subscribed, and invoking it then would throw, so the
      // arguments are passed on only when a handler exists.
      if (RightMouseDown != null)
      {
        RightMouseDown(lines, time, eventType, text, pos);
      }
    }

    void m_tlPanel_SelectedTimeRangeChanged(ITimeInterval range)
    {
      // Same relay pattern: the panel's range object is passed through unchanged.
      if (SelectedTimeRangeChanged != null)
      {
        SelectedTimeRangeChanged(range);
      }
    }

    void m_tlPanel_SeekPerformed(Time64 time)
    {
      // Same relay pattern for seeks, forwarding the panel's Time64 as is.
      if (SeekPerformed != null)
      {
        SeekPerformed(time);
      }
    }

    #region COM functions

    /// <summary>
    /// Called during COM registration with the class's registry key path; the HKEY_CLASSES_ROOT\
    /// prefix is stripped so the path can be opened relative to Registry.ClassesRoot with write
    /// access.
    /// </summary>
    [ComRegisterFunction]
    public static void RegisterClass(String key)
    {
        // Local variables used in this function
        StringBuilder k = new StringBuilder(key);
        RegistryKey subKey, subKey2;

        k.Replace(@"HKEY_CLASSES_ROOT\", "");
        RegistryKey parentKey = Registry.ClassesRoot.OpenSubKey(k.ToString(), true);

        // Mark the class as a control
        subKey = parentKey.CreateSubKey("Control");
        subKey.Close();

        // Store the assembly CodeBase under the InprocServer32 key
        subKey2 = parentKey.OpenSubKey("InprocServer32", true);
        // CodeBase tells the COM runtime where the assembly file lives, so it can be loaded
        // without being in the global assembly cache.
        subKey2.SetValue("CodeBase", Assembly.GetExecutingAssembly().CodeBase);
        subKey2.Close();

        parentKey.Close();
    }

    /// <summary>
    /// Reverses RegisterClass on the same key path: removes the Control subkey and the CodeBase
    /// value, leaving the rest of the class's registration in place.
    /// </summary>
    [ComUnregisterFunction]
    public static void UnregisterClass(String key)
    {
        // Local variables used in this function
        StringBuilder k = new StringBuilder(key);

        k.Replace(@"HKEY_CLASSES_ROOT\", "");
        RegistryKey parentKey = Registry.ClassesRoot.OpenSubKey(k.ToString(), true);

        // Passing false means a missing subkey is ignored rather than raising an exception;
        // DeleteValue below behaves the same way for a missing CodeBase.
        parentKey.DeleteSubKey("Control", false);

        RegistryKey subKey = parentKey.OpenSubKey("InprocServer32", true);
        subKey.DeleteValue("CodeBase", false);
        subKey.Close();

        parentKey.Close();
    }
    #endregion

    #region ITLFactory Members

    /// <summary>
    /// Each factory method returns a new concrete timeline object behind its interface, so COM
    /// clients can get instances through the control itself.
    /// </summary>
    public ITLTrack CreateTLTrack(IMediaDatabase mdb, int trackIndex)
    {
      return new TLTrack(mdb, trackIndex);
    }

    public ITLTrackCollection CreateTLTrackCollection()
    {
      return new TLTrackCollection();
    }

    public ILine CreateLine(string deviceName, ITLTrackCollection tracks)
    {
      return new TLLine(deviceName, tracks);
    }

    public IMark CreateMark(MarkTypes type, ITimeInterval interval)
    {
      return new TLMark(type, interval);
    }

    public IMarkCollection CreateMarkCollection()
    {
      return new TLMarkCollection();
    }

    public ITimeInterval CreateTimeInterval(Time64 start, Time64 end)
    {
      return new TimeInterval64(start, end);
    }

    public Time64 CreateTime64(DateTime timeUTC)
    {
      // Builds a Time64 object by assigning the given DateTime to its UTC property.
      Time64 t = new Time64Class();
      t.UTC = timeUTC;
      return t;
    }

    public DateTime CreateTime(uint sec2000UTC)
    {
      // Adds the count to the 2000 epoch; for example, 86400 gives 2000-01-02 00:00:00.
      return s_baseTimeSec2000.AddSeconds(sec2000UTC);
    }

    public uint CreateTimeSec2000Utc(DateTime timeUTC)
    {
      // Whole seconds since the 2000 epoch, with any fraction dropped by the cast; for example,
      // 2000-01-01 00:01:30.7 gives 90.7, stored as 90. For whole seconds this is the inverse of
      // CreateTime.
      return (uint)(timeUTC - s_baseTimeSec2000).TotalSeconds;
    }

    public Font CreateFont(string familiyName, float emSize, int style, int unit)
    {
      // The integers are cast straight to the enums; for example, style 3 is Bold | Italic and
      // unit 3 is GraphicsUnit.Point.
      return new Font(familiyName, emSize, (FontStyle)style, (GraphicsUnit)unit);
    }

    #endregion

    #region ITimelinePanel Members
    // interface ICustomAppearance

    public Color CameraAreaBackColor
    {
      // This and every other appearance and panel property in this region keep no state of their
      // own; each getter and setter goes straight to m_tlPanel.
      get
      {
        return m_tlPanel.CameraAreaBackColor;
      }
      set
      {
        m_tlPanel.CameraAreaBackColor = value;
      }
    }

    public Color CameraAreaTextColor
    {
      get
      {
        return m_tlPanel.CameraAreaTextColor;
      }
      set
      {
        m_tlPanel.CameraAreaTextColor = value;
      }
    }

    public Font CameraAreaTextFont
    {
      get
      {
        return m_tlPanel.CameraAreaTextFont;
      }
      set
      {
        m_tlPanel.CameraAreaTextFont = value;
      }
    }

    public int CameraAreaWidth
    {
      get
      {
        return m_tlPanel.CameraAreaWidth;
      }
      set
      {
        m_tlPanel.CameraAreaWidth = value;
      }
    }

    public bool EnableSplitter
    {
      get
      {
        return m_tlPanel.EnableSplitter;
      }
      set
      {
        m_tlPanel.EnableSplitter = value;
      }
    }

    public Color HairlineColor
    {
      get
      {
        return m_tlPanel.HairlineColor;
      }
      set
      {
        m_tlPanel.HairlineColor = value; 
      }
    }

    public Color ScaleBackColor
    {
      get
      {
        return m_tlPanel.ScaleBackColor;
      }
      set
      {
        m_tlPanel.ScaleBackColor = value;
      }
    }

    public Color ScaleForeColor
    {
      get
      {
        return m_tlPanel.ScaleForeColor;
      }
      set
      {
        m_tlPanel.ScaleForeColor = value;
      }
    }

    public Color ScaleTextColor
    {
      get
      {
        return m_tlPanel.ScaleTextColor;
      }
      set
      {
        m_tlPanel.ScaleTextColor = value;
      }
    }

    public Font ScaleTextFont
    {
      get
      {
        return m_tlPanel.ScaleTextFont;
      }
      set
      {
        m_tlPanel.ScaleTextFont = value;
      }
    }

    public Color ScrollbarBackColor
    {
      get
      {
        return m_tlPanel.ScrollbarBackColor;
      }
      set
      {
        m_tlPanel.ScrollbarBackColor = value;
      }
    }

    public void SetScrollbarElement(ScrollbarElements element, Bitmap bitmap)
    {
      m_tlPanel.SetScrollbarElement(element, bitmap);
    }

    public Color SplitterColor
    {
      get
      {
        return m_tlPanel.SplitterColor;
      }
      set
      {
        m_tlPanel.SplitterColor = value;
      }
    }

    public int SplitterWidth
    {
      get
      {
        return m_tlPanel.SplitterWidth;
      }
      set
      {
        m_tlPanel.SplitterWidth = value;
      }
    }

    public Color TimelineAreaBackColor
    {
      get
      {
        return m_tlPanel.TimelineAreaBackColor;
      }
      set
      {
        m_tlPanel.TimelineAreaBackColor = value;
      }
    }

    public Dimension TimlineItemHeight
    {
      get
      {
        return m_tlPanel.TimlineItemHeight;
      }
      set
      {
        m_tlPanel.TimlineItemHeight = value;
      }
    }

    public Dimension TimlineItemMargin
    {
      get
      {
        return m_tlPanel.TimlineItemMargin;
      }
      set
      {
        m_tlPanel.TimlineItemMargin = value;
      }
    }

    // interface ITimelinePanel

    public event TimelineMouseHandler RightMouseDown;

    /// <summary>
    /// Like RightMouseDown and SeekPerformed, this is raised only by the relay handler wired up in
    /// the constructor.
    /// </summary>
    public event SelectedTimeRangeHandler SelectedTimeRangeChanged;

    public event SeekPerformedHandler SeekPerformed;

    public bool CollapsedView
    {
      get
      {
        return m_tlPanel.CollapsedView;
      }
      set
      {
        m_tlPanel.CollapsedView = value;
      }
    }

    public MarkTypes Filter
    {
      get
      {
        return m_tlPanel.Filter;
      }
      set
      {
        m_tlPanel.Filter = value;
      }
    }

    public MarkTypes TimelineSearchFilter
    {
      get
      {
        return m_tlPanel.TimelineSearchFilter;
      }
      set
      {
        m_tlPanel.TimelineSearchFilter = value;
      }
    }

    public MarkTypes HopFilter
    {
      get
      {
        return m_tlPanel.HopFilter;
      }
      set
      {
        m_tlPanel.HopFilter = value;
      }
    }

    /// <summary>
    /// Read-only here: clients change the collection returned by the panel rather than replace it.
    /// </summary>
    public ILineCollection Lines
    {
      get
      {
        return m_tlPanel.Lines;
      }
    }

		/// <summary>
		/// The constructor installs a PlaybackControllerClass; assigning a new value replaces the
		/// panel's controller directly.
		/// </summary>
		public PlaybackController PlaybackControler
		{
			get
			{
				return m_tlPanel.PlaybackControler;
			}
			set
			{
				m_tlPanel.PlaybackControler = value;
			}
		}

    /// <summary>
    /// The mark type selects which kind of mark the panel seeks to; this and SeekPreviousMark only
    /// forward to the panel.
    /// </summary>
    public void SeekNextMark(MarkTypes mark)
    {
      m_tlPanel.SeekNextMark(mark);
    }

    public void SeekPreviousMark(MarkTypes mark)
    {
      m_tlPanel.SeekPreviousMark(mark);
    }

    public ILine SelectedLine
    {
      get
      {
        return m_tlPanel.SelectedLine;
      }
      set
      {
        m_tlPanel.SelectedLine = value;
      }
    }

    public ITimeInterval SelectedTimeRange
    {
      get
      {
        return m_tlPanel.SelectedTimeRange;
      }
      set
      {
        m_tlPanel.SelectedTimeRange = value;
      }
    }

    public void SetMarkColor(MarkTypes type, Color color)
    {
      m_tlPanel.SetMarkColor(type, color);
    }

    /// <summary>
    /// Progress and paint direction are forwarded unchanged; any range checking is left to the
    /// panel.
    /// </summary>
    public void SetSearchProgress(int progress, bool paintDirectionIsForward)
    {
      m_tlPanel.SetSearchProgress(progress, paintDirectionIsForward);
    }

    public void SetZoom(ZoomSteps range)
    {
      m_tlPanel.SetZoom(range);
    }

    public void StartSearch(MarkTypes type, bool intern)
    {
      m_tlPanel.StartSearch(type, intern);
    }

    public void StopSearch()
    {
      m_tlPanel.StopSearch();
    }

    public ITimeInterval Zoom
    {
      get
      {
        return m_tlPanel.Zoom;
      }
      set
      {
        m_tlPanel.Zoom = value;
      }
    }

    public void ZoomIn()
    {
      m_tlPanel.ZoomIn();
    }

    public void ZoomOut()
    {
      m_tlPanel.ZoomOut();
    }

    public int PreEventOffset
    {
        get
        {
            return m_tlPanel.PreEventOffset;
        }
        set
        {
            m_tlPanel.PreEventOffset = value;
        }
    }

    #endregion

    #region TLColorSettingsOle Members

      /// <summary>
      /// Uses OLE color integers laid out as 0x00BBGGRR; for example, FromArgb(57, 63, 75) becomes
      /// 75*65536 + 63*256 + 57 = 4931385. Setters go through the matching Color property, so the
      /// panel is updated exactly as if a Color had been assigned.
      /// </summary>
      public int CameraAreaBackColorOle 
      { 
          get
          {
              return ColorTranslator.ToOle(CameraAreaBackColor);
          }
          set
          {
              CameraAreaBackColor  = ColorTranslator.FromOle(value);
          }
      }

      public int CameraAreaTextColorOle 
      {
          get
          {
              return ColorTranslator.ToOle(CameraAreaTextColor);
          }
          set
          {
              CameraAreaTextColor  = ColorTranslator.FromOle(value);
          }
      }

      public int HairlineColorOle 
      {
          get
          {
              return ColorTranslator.ToOle(HairlineColor);
          }
          set
          {
              HairlineColor  = ColorTranslator.FromOle(value);
          }
      }

      public int ScaleBackColorOle 
      {
          get
          {
              return ColorTranslator.ToOle(ScaleBackColor);
          }
          set
          {
              ScaleBackColor  = ColorTranslator.FromOle(value);
          }
      }

      public int ScaleForeColorOle 
      {
          get
          {
              return ColorTranslator.ToOle(ScaleForeColor);
          }
          set
          {
              ScaleForeColor  = ColorTranslator.FromOle(value);
          }
      }

      public int ScaleTextColorOle 
      {
          get
          {
              return ColorTranslator.ToOle(ScaleTextColor);
          }
          set
          {
              ScaleTextColor  = ColorTranslator.FromOle(value);
          }
      }

      public int ScrollbarBackColorOle 
      {
          get
          {
              return ColorTranslator.ToOle(ScrollbarBackColor);
          }
          set
          {
              ScrollbarBackColor  = ColorTranslator.FromOle(value);
          }
      }

      public int SplitterColorOle 
      {
          get
          {
              return ColorTranslator.ToOle(SplitterColor);
          }
          set
          {
              SplitterColor  = ColorTranslator.FromOle(value);
          }
      }

      public int TimelineAreaBackColorOle 
      {
          get
          {
              return ColorTranslator.ToOle(TimelineAreaBackColor);
          }
          set
          {
              TimelineAreaBackColor  = ColorTranslator.FromOle(value);
          }
      }

      /// <summary>
      /// Converts the OLE integer to a Color and reuses SetMarkColor, so both entry points reach
      /// the panel the same way.
      /// </summary>
      public void SetMarkColorOle(MarkTypes type, int color)
      {
          SetMarkColor(type, ColorTranslator.FromOle(color));
      }

    #endregion

    #region IObjectSafety Members

    public long GetInterfaceSafetyOptions(ref Guid iid, out int pdwSupportedOptions, out int pdwEnabledOptions)
    { // we accept calling/failing at our class members without restrictions
        // The same flag pair is returned for any interface ID, and the return value 0 is S_OK.
        pdwSupportedOptions = (int)m_options;
        pdwEnabledOptions = (int)m_options;
        return 0;
    }
        
    public long SetInterfaceSafetyOptions(ref Guid iid, int dwOptionSetMask, int dwEnabledOptions)
    { // we accept calling/failing at our class members without restrictions
        // The requested mask and interface ID are ignored, and 0 (S_OK) is returned without
        // changing m_options.
        return 0;
    }
    #endregion

                protected override void Dispose(bool disposing)
                {
				    // The base Dispose also disposes child controls, which includes m_tlPanel once
				    // it has been added to Controls.
				    if (disposing && (components != null))
				    {
				        components.Dispose();
				    }
				
				    base.Dispose(disposing);
                }

                #region Component Designer generated code

                /// <summary>
                /// Required method for Designer support - do not modify
                /// the contents of this method with the code editor.
                /// </summary>
                private void InitializeComponent()
                {
                        this.m_tlPanel = new Ixdalin.VideoSDK.Timeline.TLPanel();
                        this.SuspendLayout();
                        // 
                        // m_tlPanel
                        // 
                        this.m_tlPanel.BackColor = System.Drawing.Color.Yellow;
                        this.m_tlPanel.CameraAreaBackColor = System.Drawing.Color.FromArgb(57, 63, 75);
                        this.m_tlPanel.CameraAreaTextColor = System.Drawing.Color.White;
                        this.m_tlPanel.CameraAreaTextFont = new System.Drawing.Font("Arial", 8F);
                        this.m_tlPanel.CameraAreaWidth = 100;
                        this.m_tlPanel.CollapsedView = false;
                        this.m_tlPanel.Dock = System.Windows.Forms.DockStyle.Fill;
                        this.m_tlPanel.EnableSplitter = true;
                        this.m_tlPanel.Filter = Ixdalin.VideoSDK.Timeline.MarkTypes.All;
                        this.m_tlPanel.ForeColor = System.Drawing.Color.Yellow;
                        this.m_tlPanel.HairlineColor = System.Drawing.Color.FromArgb(0, 255, 0);
                        this.m_tlPanel.HopFilter = Ixdalin.VideoSDK.Timeline.MarkTypes.None;
                        this.m_tlPanel.Location = new System.Drawing.Point(0, 0);
                        this.m_tlPanel.Name = "m_tlPanel";
                        this.m_tlPanel.PlaybackControler = null;
                        this.m_tlPanel.ScaleBackColor = System.Drawing.Color.FromArgb(57, 63, 75);
                        this.m_tlPanel.ScaleForeColor = System.Drawing.Color.FromArgb(128, 128, 128);
                        this.m_tlPanel.ScaleTextColor = System.Drawing.Color.White;
                        this.m_tlPanel.ScaleTextFont = new System.Drawing.Font("Arial", 8F);
                        this.m_tlPanel.ScrollbarBackColor = System.Drawing.Color.FromArgb(71, 77, 91);
                        this.m_tlPanel.SelectedLine = null;
                        this.m_tlPanel.Size = new System.Drawing.Size(686, 150);
                        this.m_tlPanel.SplitterColor = System.Drawing.Color.FromArgb(57, 63, 75);
                        this.m_tlPanel.SplitterWidth = 5;
                        this.m_tlPanel.TabIndex = 0;
                        this.m_tlPanel.TimelineAreaBackColor = System.Drawing.Color.FromArgb(70, 78, 91);
                        this.m_tlPanel.TimlineItemHeight = Ixdalin.VideoSDK.Timeline.Dimension.Dim1;
                        this.m_tlPanel.TimlineItemMargin = Ixdalin.VideoSDK.Timeline.Dimension.Dim1;
                        // 
                        // TimelineCom
                        // 
                        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                        this.Controls.Add(this.m_tlPanel);
                        this.Name = "TimelineCom";
                        this.Size = new System.Drawing.Size(686, 150);
                        this.ResumeLayout(false);

                }

                #endregion
}
}
