using System;
using System.Runtime.InteropServices;

namespace Ixdalin.VideoSDK.TimelineCom 
{
  /// <summary>
  /// Exported interface to hook up events to the TimelineCom ActiveX control
  /// </summary>

  public partial interface TimelineEvents
  {
    /// <summary>
    /// Script sinks bind to these DispIds, so renumbering breaks existing handlers.
    /// </summary>
    [DispId(1)] void OnRightMouseDown();
    [DispId(2)] void OnSelectedTimeRangeChanged();
    [DispId(3)] void OnSeekPerformed();
  }
}
