// namespaces
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using TelvonexMediaViewerLib;

namespace TelvonexMediaViewerLib {

  // ********************************************************************
  //  ITelvonexMediaViewer Interface
  // ********************************************************************
  [ComImport,
	Guid("C4947C07-5190-4658-9DB3-86BCBBB36D64"),
	InterfaceType(ComInterfaceType.InterfaceIsIDispatch),
	TypeLibType(TypeLibTypeFlags.FDispatchable)]
  public interface ITelvonexMediaViewer {
	 /// <summary>
	 /// Calls go through IDispatch by DispId, so each DispId here must match the one on the same
	 /// member in TelvonexMediaViewerClass. Declaration order does not matter. With PreserveSig, a
	 /// failing HRESULT is not turned into a managed exception.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(1)]
	 void AddFilter([In, MarshalAs(UnmanagedType.IUnknown)] object pIFilter, [In, MarshalAs(UnmanagedType.BStr)] string FilterName, [In] int Flags);

	 /// <summary>
	 /// Init passes the window handle as one 64-bit long, while MediaType is marshaled as a VARIANT
	 /// because UnmanagedType.Struct on an object parameter means VARIANT. The managed side does
	 /// not check NumberOfStreams, so any int reaches the COM object.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(2)]
	 void Init([In] int NumberOfStreams, [In, MarshalAs(UnmanagedType.Struct)] object MediaType, [In] long hWnd);

	 /// <summary>
	 /// The members here whose names end in 32 all follow one pattern: each 64-bit argument of the
	 /// base member is replaced by a pair of int parameters named Low and High, and the other
	 /// arguments keep their places. Here the single long hWnd of Init becomes hWndLow and
	 /// hWndHigh.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(3)]
	 void Init32([In] int NumberOfStreams, [In, MarshalAs(UnmanagedType.Struct)] object MediaType, [In] int hWndLow, [In] int hWndHigh);

	 /// <summary>
	 /// Start, Stop and Pause take no arguments and are declared void, so under PreserveSig there
	 /// is no HRESULT for the caller to inspect.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(4)]
	 void Start();

	 /// <summary>
	 /// DispIds 1 to 13 run without gaps, but later members jump to 19, 20, 27 and beyond. A new
	 /// member must take a DispId that is not in use and match it on the class, not just take the
	 /// next number in the file.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(5)]
	 void Stop();

	 /// <summary>
	 /// Sample times are ulong here, while SetStartTime takes a signed long, so a time above
	 /// long.MaxValue fits this call but not that one. SampleArray travels as a VARIANT, and a
	 /// managed array placed in it is marshaled as a SAFEARRAY.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(6)]
	 void RenderVideoSample([In] int SampleFlags, [In] ulong StartTime, [In] ulong StopTime, [In, MarshalAs(UnmanagedType.Struct)] object SampleArray);

	 /// <summary>
	 /// StartTime and StopTime each become a Low/High int pair, so four ints replace two ulongs.
	 /// SampleFlags stays first and SampleArray stays last.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(7)]
	 void RenderVideoSample32([In] int SampleFlags, [In] int StartTimeLow, [In] int StartTimeHigh, [In] int StopTimeLow, [In] int StopTimeHigh, [In, MarshalAs(UnmanagedType.Struct)] object SampleArray);

	 /// <summary>
	 /// Audio follows the same shape and pairing as video: DispId 8 takes full 64-bit times and
	 /// DispId 9 takes the split form.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(8)]
	 void RenderAudioSample([In] int SampleFlags, [In] ulong StartTime, [In] ulong StopTime, [In, MarshalAs(UnmanagedType.Struct)] object SampleArray);

	 /// <summary>
	 /// Mirrors RenderVideoSample32, with the same six positional parameters.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(9)]
	 void RenderAudioSample32([In] int SampleFlags, [In] int StartTimeLow, [In] int StartTimeHigh, [In] int StopTimeLow, [In] int StopTimeHigh, [In, MarshalAs(UnmanagedType.Struct)] object SampleArray);

	 /// <summary>
	 /// The out parameters are passed by reference, so the COM object writes pWidth and pHeight
	 /// directly. There is no return value.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(10)]
	 void GetVideoSize(out int pWidth, out int pHeight);

	 /// <summary>
	 /// DisplayModeChanged and RepaintVideo carry no data and only signal the COM object.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(11)]
	 void DisplayModeChanged();

	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(12)]
	 void RepaintVideo();

	 /// <summary>
	 /// The arguments are positional in the order Left, Top, Right, Bottom, and nothing on the
	 /// managed side checks that Right exceeds Left or Bottom exceeds Top.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(13)]
	 void SetVideoPosition([In] int Left, [In] int Top, [In] int Right, [In] int Bottom);

	 /// <summary>
	 /// The codec comes back as a plain int, and nothing in this file maps that value to a name.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(20)]
	 void GetVideoCodec(out int pCodec);

	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(19)]
	 void GetAudioCodec(out int pCodec);

	 /// <summary>
	 /// Metadata is passed as a BSTR string rather than the VARIANT array used by the video and
	 /// audio calls. A null string is marshaled as a null BSTR.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(27)]
	 void RenderMetadataSample([In] int SampleFlags, [In] ulong StartTime, [In] ulong StopTime, [In, MarshalAs(UnmanagedType.BStr)] string MetaData);

	 /// <summary>
	 /// Split-time form of RenderMetadataSample, with the same parameter layout as the other 32
	 /// members.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(28)]
	 void RenderMetadataSample32([In] int SampleFlags, [In] int StartTimeLow, [In] int StartTimeHigh, [In] int StopTimeLow, [In] int StopTimeHigh, [In, MarshalAs(UnmanagedType.BStr)] string MetaData);

	 /// <summary>
	 /// Pause keeps its DispId 29 between the metadata calls and FrameStep, following the numbering
	 /// rather than any grouping.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(29)]
	 void Pause();

	 /// <summary>
	 /// StepLength is a signed int, so zero and negative values reach the COM object unchecked.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(30)]
	 void FrameStep([In] int StepLength);

	 /// <summary>
	 /// Flush is the only member of this interface with a return value. All other results come back
	 /// through out parameters or not at all.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(31)]
	 bool Flush();

	 /// <summary>
	 /// StartTime is a signed long, unlike the ulong times of the Render members, and it has no 32
	 /// split variant.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(32)]
	 void SetStartTime([In] long StartTime);

	 /// <summary>
	 /// H264 and H265 adaptor assignment take the same two int parameters. Their DispIds, 34 and
	 /// 38, are not adjacent.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(34)]
	 void H264AssignHWDecodingAdaptor([In] int AdaptorID, [In] int AdaptorIndex);

	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(38)]
	 void H265AssignHWDecodingAdaptor([In] int AdaptorID, [In] int AdaptorIndex);

  }

  // ********************************************************************
  //  ITelvonexMediaViewerEvents Interface
  // ********************************************************************
  [ComImport,
	Guid("C98A99F6-6311-469F-861A-164916AA45BF"),
	TypeLibType(TypeLibTypeFlags.FDispatchable),
	InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface ITelvonexMediaViewerEvents {
	 /// <summary>
	 /// The COM object calls these members, and managed code does not. They use DispIds 100 to 106,
	 /// apart from the 1 to 38 range of ITelvonexMediaViewer. Incoming calls are matched to
	 /// handlers by DispId, so these numbers must stay as they are.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(100)]
	 void OnDecodedImage([In] ulong StartTime, [In] short ColorSpace, [In, MarshalAs(UnmanagedType.Struct)] object SampleArray);

	 /// <summary>
	 /// Split form of OnDecodedImage: the ulong StartTime arrives as StartTimeLow and
	 /// StartTimeHigh, while ColorSpace and SampleArray are unchanged.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(101)]
	 void OnDecodedImage32([In] int StartTimeLow, [In] int StartTimeHigh, [In] short ColorSpace, [In, MarshalAs(UnmanagedType.Struct)] object SampleArray);

	 /// <summary>
	 /// CurrentPosition is a signed long, whereas OnDecodedImage reports its StartTime as ulong.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(102)]
	 void OnMediaPosition([In] long CurrentPosition);

	 /// <summary>
	 /// Split form of OnMediaPosition, using the same Low/High pairing.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(103)]
	 void OnMediaPosition32([In] int CurrentPositionLow, [In] int CurrentPositionHigh);

	 /// <summary>
	 /// OnStreamInfo carries two longs and has no 32 split counterpart.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(104)]
	 void OnStreamInfo([In] long TimeStamp, [In] long RenderMargin);

	 /// <summary>
	 /// OnBeginStreamReset and OnEndStreamReset form a pair with no arguments.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(105)]
	 void OnBeginStreamReset();

	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(106)]
	 void OnEndStreamReset();

  }

  // ********************************************************************
  //  Delegates
  // ********************************************************************
  [ComVisible(false)]
  public delegate void ITelvonexMediaViewerEvents_OnDecodedImageEventHandler([In] ulong StartTime, [In] short ColorSpace, [In, MarshalAs(UnmanagedType.Struct)] object SampleArray);
  /// <summary>
  /// Each delegate copies the parameter list of one member of ITelvonexMediaViewerEvents, including
  /// its marshaling attributes. A signature change on an event member needs the same change here.
  /// ComVisible(false) keeps the delegates out of COM type export.
  /// </summary>
  [ComVisible(false)]
  public delegate void ITelvonexMediaViewerEvents_OnDecodedImage32EventHandler([In] int StartTimeLow, [In] int StartTimeHigh, [In] short ColorSpace, [In, MarshalAs(UnmanagedType.Struct)] object SampleArray);
  /// <summary>
  /// Matches OnMediaPosition: one signed long.
  /// </summary>
  [ComVisible(false)]
  public delegate void ITelvonexMediaViewerEvents_OnMediaPositionEventHandler([In] long CurrentPosition);
  /// <summary>
  /// Matches OnMediaPosition32: the Low/High int pair.
  /// </summary>
  [ComVisible(false)]
  public delegate void ITelvonexMediaViewerEvents_OnMediaPosition32EventHandler([In] int CurrentPositionLow, [In] int CurrentPositionHigh);
  /// <summary>
  /// Matches OnStreamInfo: TimeStamp then RenderMargin.
  /// </summary>
  [ComVisible(false)]
  public delegate void ITelvonexMediaViewerEvents_OnStreamInfoEventHandler([In] long TimeStamp, [In] long RenderMargin);
  /// <summary>
  /// Matches OnBeginStreamReset, with no parameters.
  /// </summary>
  [ComVisible(false)]
  public delegate void ITelvonexMediaViewerEvents_OnBeginStreamResetEventHandler();
  /// <summary>
  /// Matches OnEndStreamReset, with no parameters.
  /// </summary>
  [ComVisible(false)]
  public delegate void ITelvonexMediaViewerEvents_OnEndStreamResetEventHandler();

  // ********************************************************************
  //  TelvonexMediaViewerClass Coclass
  // ********************************************************************
  [ComImport,
	Guid("AAD0CA6B-829A-40AA-B2FF-22B397D10ED9"),
	TypeLibType(TypeLibTypeFlags.FCanCreate),
	ClassInterface(ClassInterfaceType.None)]
  [ComSourceInterfaces("TelvonexMediaViewerLib.ITelvonexMediaViewerEvents\0\0")]
  public class TelvonexMediaViewerClass : ITelvonexMediaViewer, TelvonexMediaViewer, ITelvonexMediaViewerEvents_Event {
	 /// <summary>
	 /// Every member below is extern and implemented by the COM object. Each DispId must equal the
	 /// one declared on ITelvonexMediaViewer.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(1)]
	 public virtual extern  void AddFilter([In, MarshalAs(UnmanagedType.IUnknown)] object pIFilter, [In, MarshalAs(UnmanagedType.BStr)] string FilterName, [In] int Flags);

	 /// <summary>
	 /// The class is ComImport, so new TelvonexMediaViewerClass() asks COM to create the object
	 /// registered under the Guid on the class. Init then receives the stream count, media type and
	 /// window.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(2)]
	 public virtual extern  void Init([In] int NumberOfStreams, [In, MarshalAs(UnmanagedType.Struct)] object MediaType, [In] long hWnd);

	 /// <summary>
	 /// Split-handle form of Init, with DispId 3 as on the interface.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(3)]
	 public virtual extern  void Init32([In] int NumberOfStreams, [In, MarshalAs(UnmanagedType.Struct)] object MediaType, [In] int hWndLow, [In] int hWndHigh);

	 /// <summary>
	 /// The ComSourceInterfaces string holds a full interface name ending in a double null.
	 /// Renaming or moving ITelvonexMediaViewerEvents without updating that string breaks event
	 /// hookup.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(4)]
	 public virtual extern  void Start();

	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(5)]
	 public virtual extern  void Stop();

	 /// <summary>
	 /// The ulong times here must stay the same type as on the interface member, because both
	 /// declarations describe one dispatch member.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(6)]
	 public virtual extern  void RenderVideoSample([In] int SampleFlags, [In] ulong StartTime, [In] ulong StopTime, [In, MarshalAs(UnmanagedType.Struct)] object SampleArray);

	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(7)]
	 public virtual extern  void RenderVideoSample32([In] int SampleFlags, [In] int StartTimeLow, [In] int StartTimeHigh, [In] int StopTimeLow, [In] int StopTimeHigh, [In, MarshalAs(UnmanagedType.Struct)] object SampleArray);

	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(8)]
	 public virtual extern  void RenderAudioSample([In] int SampleFlags, [In] ulong StartTime, [In] ulong StopTime, [In, MarshalAs(UnmanagedType.Struct)] object SampleArray);

	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(9)]
	 public virtual extern  void RenderAudioSample32([In] int SampleFlags, [In] int StartTimeLow, [In] int StartTimeHigh, [In] int StopTimeLow, [In] int StopTimeHigh, [In, MarshalAs(UnmanagedType.Struct)] object SampleArray);

	 /// <summary>
	 /// Width and height are written by the COM object into the caller's variables.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(10)]
	 public virtual extern  void GetVideoSize(out int pWidth, out int pHeight);

	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(11)]
	 public virtual extern  void DisplayModeChanged();

	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(12)]
	 public virtual extern  void RepaintVideo();

	 /// <summary>
	 /// The edge order Left, Top, Right, Bottom must match the interface declaration exactly.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(13)]
	 public virtual extern  void SetVideoPosition([In] int Left, [In] int Top, [In] int Right, [In] int Bottom);

	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(20)]
	 public virtual extern  void GetVideoCodec(out int pCodec);

	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(19)]
	 public virtual extern  void GetAudioCodec(out int pCodec);

	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(27)]
	 public virtual extern  void RenderMetadataSample([In] int SampleFlags, [In] ulong StartTime, [In] ulong StopTime, [In, MarshalAs(UnmanagedType.BStr)] string MetaData);

	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(28)]
	 public virtual extern  void RenderMetadataSample32([In] int SampleFlags, [In] int StartTimeLow, [In] int StartTimeHigh, [In] int StopTimeLow, [In] int StopTimeHigh, [In, MarshalAs(UnmanagedType.BStr)] string MetaData);

	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(29)]
	 public virtual extern  void Pause();

	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(30)]
	 public virtual extern  void FrameStep([In] int StepLength);

	 /// <summary>
	 /// The only extern on this class with a return value.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(31)]
	 public virtual extern  bool Flush();

	 /// <summary>
	 /// Signed start time, the same as on the interface.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(32)]
	 public virtual extern  void SetStartTime([In] long StartTime);

	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(34)]
	 public virtual extern  void H264AssignHWDecodingAdaptor([In] int AdaptorID, [In] int AdaptorIndex);

	 /// <summary>
	 /// DispId 38 here pairs with the H265 member of the interface, not with the H264 member at 34.
	 /// </summary>
	 [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	 [DispId(38)]
	 public virtual extern  void H265AssignHWDecodingAdaptor([In] int AdaptorID, [In] int AdaptorIndex);

  }
}
