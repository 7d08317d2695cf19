using System;
using System.Runtime.InteropServices;

namespace Ixdalin.VideoSDK.TimelineCom 
{
  /// <summary>
  /// Exported interface to hook up events to the TimelineCom ActiveX control
  /// </summary>

  [Guid("76EAA48E-6C2C-4c5c-A179-1155AD86678A")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface TimelineEvents
  {
    [DispId(1)] void OnRightMouseDown();
    [DispId(2)] void OnSelectedTimeRangeChanged();
    [DispId(3)] void OnSeekPerformed();
  }
}
