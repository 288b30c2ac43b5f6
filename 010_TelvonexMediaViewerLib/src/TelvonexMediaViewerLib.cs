using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace TelvonexMediaViewerLib{
    /// <summary>
    /// Event sink that forwards viewer events to the subscribed delegates
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class ITelvonexMediaViewerEvents_SinkHelper : ITelvonexMediaViewerEvents{
        /// <summary>
        /// Each helper has exactly one of these delegates set, because AddSink creates a new helper
        /// for every subscription. Methods whose delegate is null ignore the event.
        /// </summary>
        public ITelvonexMediaViewerEvents_OnDecodedImageEventHandler m_OnDecodedImageDelegate;
        public ITelvonexMediaViewerEvents_OnDecodedImage32EventHandler m_OnDecodedImage32Delegate;
        public ITelvonexMediaViewerEvents_OnMediaPositionEventHandler m_OnMediaPositionDelegate;
        public ITelvonexMediaViewerEvents_OnMediaPosition32EventHandler m_OnMediaPosition32Delegate;
        public ITelvonexMediaViewerEvents_OnStreamInfoEventHandler m_OnStreamInfoDelegate;
        public ITelvonexMediaViewerEvents_OnBeginStreamResetEventHandler m_OnBeginStreamResetDelegate;
        public ITelvonexMediaViewerEvents_OnEndStreamResetEventHandler m_OnEndStreamResetDelegate;
        /// <summary>
        /// The Advise cookie for this helper. It is zero until AddSink stores it, and Unadvise
        /// needs it to detach this helper alone.
        /// </summary>
        public int m_dwCookie;

        internal ITelvonexMediaViewerEvents_SinkHelper(){
            m_dwCookie = 0;
            m_OnDecodedImageDelegate = null;
            m_OnDecodedImage32Delegate = null;
            m_OnMediaPositionDelegate = null;
            m_OnMediaPosition32Delegate = null;
            m_OnStreamInfoDelegate = null;
            m_OnBeginStreamResetDelegate = null;
            m_OnEndStreamResetDelegate = null;
        }

        public void OnDecodedImage(ulong startTime, short sampleType, object sampleData){
            if (m_OnDecodedImageDelegate != null){
                m_OnDecodedImageDelegate(startTime, sampleType, sampleData);
            }
        }

        /// <summary>
        /// If the two halves are joined, read the low half as unsigned: ((long)high &lt;&lt; 32) |
        /// (uint)low. For example, high 1 and low -1 give 0x1FFFFFFFF, which is 8589934591.
        /// </summary>
        public void OnDecodedImage32(int startTimeHigh, int startTimeLow, short sampleType, object sampleData){
            if (m_OnDecodedImage32Delegate != null){
                m_OnDecodedImage32Delegate(startTimeHigh, startTimeLow, sampleType, sampleData);
            }
        }

        public void OnMediaPosition(long position){
            if (m_OnMediaPositionDelegate != null){
                m_OnMediaPositionDelegate(position);
            }
        }

        /// <summary>
        /// Split 64-bit position. Join the halves as in OnDecodedImage32, reading the low half as
        /// unsigned.
        /// </summary>
        public void OnMediaPosition32(int positionHigh, int positionLow){
            if (m_OnMediaPosition32Delegate != null){
                m_OnMediaPosition32Delegate(positionHigh, positionLow);
            }
        }

        public void OnStreamInfo(long streamInfo, long streamData){
            if (m_OnStreamInfoDelegate != null){
                m_OnStreamInfoDelegate(streamInfo, streamData);
            }
        }

        public void OnBeginStreamReset(){
            if (m_OnBeginStreamResetDelegate != null){
                m_OnBeginStreamResetDelegate();
            }
        }

        public void OnEndStreamReset(){
            if (m_OnEndStreamResetDelegate != null){
                m_OnEndStreamResetDelegate();
            }
        }
    }

    /// <summary>
    /// Connects .NET event handlers to the viewer's connection point
    /// </summary>
    internal sealed partial class ITelvonexMediaViewerEvents_EventProvider : ITelvonexMediaViewerEvents_Event, IDisposable{
        /// <summary>
        /// A weak reference, so the provider does not keep the viewer alive.
        /// </summary>
        private WeakReference m_wkConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// The source must implement IConnectionPointContainer, or this throws InvalidCastException
        /// at construction.
        /// </summary>
        public ITelvonexMediaViewerEvents_EventProvider(object source){
            m_wkConnectionPointContainer = new WeakReference((IConnectionPointContainer)source, false);
        }

        /// <summary>
        /// Must run while the source is still alive. Target is null once the source has been
        /// collected, and the call below then throws.
        /// </summary>
        private void Init(){
            IConnectionPoint connectionPoint = null;
            // Interface ID of the event connection point requested from the container.
            Guid eventsId = new Guid("c98a99f6-6311-469f-861a-164916aa45bf");
            ((IConnectionPointContainer)m_wkConnectionPointContainer.Target).FindConnectionPoint(ref eventsId, out connectionPoint);
            m_ConnectionPoint = connectionPoint;
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Runs Init lazily on the first subscription, and again after RemoveSink has released
        /// everything. Every subscription is advised as its own sink, so the component calls each
        /// handler through a separate sink.
        /// </summary>
        private void AddSink(Action<ITelvonexMediaViewerEvents_SinkHelper> attach){
            lock (this){
                if (m_ConnectionPoint == null){
                    Init();
                }
                ITelvonexMediaViewerEvents_SinkHelper sink = new ITelvonexMediaViewerEvents_SinkHelper();
                int cookie = 0;
                // The cookie is stored before the helper is listed, so every listed helper can be
                // unadvised.
                m_ConnectionPoint.Advise(sink, out cookie);
                sink.m_dwCookie = cookie;
                attach(sink);
                m_aEventSinkHelpers.Add(sink);
            }
        }

        /// <summary>
        /// Detaches only the first sink whose selected delegate equals the handler. A handler added
        /// twice needs two removals. If nothing was ever added, or nothing matches, this does
        /// nothing.
        /// </summary>
        private void RemoveSink(Func<ITelvonexMediaViewerEvents_SinkHelper, Delegate> select, Delegate handler){
            lock (this){
                if (m_aEventSinkHelpers == null){
                    return;
                }
                // Count is taken before removal, so count <= 1 below means this removal emptied
                // the list.
                int count = m_aEventSinkHelpers.Count;
                for (int i = 0; i < count; i++){
                    ITelvonexMediaViewerEvents_SinkHelper sink = (ITelvonexMediaViewerEvents_SinkHelper)m_aEventSinkHelpers[i];
                    Delegate current = select(sink);
                    if (current != null && current.Equals(handler)){
                        m_aEventSinkHelpers.RemoveAt(i);
                        m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                        // After the last sink is removed, the connection point is released and
                        // both fields are nulled. The next add then runs Init again.
                        if (count <= 1){
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        // Required: RemoveAt shifts the indices, and the loop bound is the old
                        // count.
                        break;
                    }
                }
            }
        }

        public event ITelvonexMediaViewerEvents_OnDecodedImageEventHandler OnDecodedImage{
            add { AddSink(sink => sink.m_OnDecodedImageDelegate = value); }
            remove { RemoveSink(sink => sink.m_OnDecodedImageDelegate, value); }
        }

        public event ITelvonexMediaViewerEvents_OnDecodedImage32EventHandler OnDecodedImage32{
            add { AddSink(sink => sink.m_OnDecodedImage32Delegate = value); }
            remove { RemoveSink(sink => sink.m_OnDecodedImage32Delegate, value); }
        }

        public event ITelvonexMediaViewerEvents_OnMediaPositionEventHandler OnMediaPosition{
            add { AddSink(sink => sink.m_OnMediaPositionDelegate = value); }
            remove { RemoveSink(sink => sink.m_OnMediaPositionDelegate, value); }
        }

        public event ITelvonexMediaViewerEvents_OnMediaPosition32EventHandler OnMediaPosition32{
            add { AddSink(sink => sink.m_OnMediaPosition32Delegate = value); }
            remove { RemoveSink(sink => sink.m_OnMediaPosition32Delegate, value); }
        }

        public event ITelvonexMediaViewerEvents_OnStreamInfoEventHandler OnStreamInfo{
            add { AddSink(sink => sink.m_OnStreamInfoDelegate = value); }
            remove { RemoveSink(sink => sink.m_OnStreamInfoDelegate, value); }
        }

        public event ITelvonexMediaViewerEvents_OnBeginStreamResetEventHandler OnBeginStreamReset{
            add { AddSink(sink => sink.m_OnBeginStreamResetDelegate = value); }
            remove { RemoveSink(sink => sink.m_OnBeginStreamResetDelegate, value); }
        }

        public event ITelvonexMediaViewerEvents_OnEndStreamResetEventHandler OnEndStreamReset{
            add { AddSink(sink => sink.m_OnEndStreamResetDelegate = value); }
            remove { RemoveSink(sink => sink.m_OnEndStreamResetDelegate, value); }
        }

        public void Dispose(){
            ReleaseConnections();
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Audio and video codecs identification
    /// </summary>
    public enum AMV_CODEC : int{
    	/// <summary>
    	/// NONE (0) is the default value and is separate from UNKNOWN (1).
    	/// </summary>
    	AMV_C_NONE,     //!< Undefined
        AMV_C_UNKNOWN,  //!< Unknown codec
        AMV_C_MPEG4,    //!< Mpeg4 codec
        AMV_C_MJPEG,    //!< Mjpeg codec
        AMV_C_AAC,      //!< AAC codec
        AMV_C_G711,     //!< G711 codec
        AMV_C_G726,     //!< G726 codec
        AMV_C_H264      //!< H264 codec
    }
    /// <summary>
    /// Color spaces identification
    /// </summary>
    public enum AMV_COLOR_SPACE : int{
    	AMV_CS_NULL,    //!< Undefined
        AMV_CS_RGB24,   //!< Default. Standard 24bit RGB
        AMV_CS_YV12,    //!< Uised to lower bandwidth. Requires RGB conversion for showing the image
        AMV_CS_YUY2,    //!< Uised to lower bandwidth. Requires RGB conversion for showing the image
        AMV_CS_RGB32    //!< Compatible 32bit RGB with 8bits per channel that is DirectX friendly
    }
    /// <summary>
    /// Video decoding mode flags
    /// </summary>
    public enum AMV_DECODING_MODE : int{
    	/// <summary>
    	/// The low two bits select frames. ONLY_I is 0, so it applies when neither bit is set.
    	/// ALL_FRAMES (3) includes the ONLY_IP bit.
    	/// </summary>
    	AMV_VIDEO_DECODE_ONLY_I      = 0,     //!< Decode only I frames. Playback only.
        AMV_VIDEO_DECODE_ONLY_IP     = 1,     //!< Decode only I and P frames. Playback only.
        AMV_VIDEO_DECODE_ALL_FRAMES  = 3,     //!< Decode both I and P frames.
        // decoding quality
        AMV_VIDEO_DECODING_QUALITY_MASK    = 0x1C,    //!< Internal use
        /// <summary>
        /// Quality sits in bits 2 to 4. Read it with value &amp; AMV_VIDEO_DECODING_QUALITY_MASK.
        /// For example, ALL_FRAMES | QUALITY_HIGH | DEINTERLACE = 0x3 | 0x18 | 0x10000 = 0x1001B,
        /// and 0x1001B &amp; 0x1C = 0x18, which is HIGH.
        /// </summary>
        AMV_VIDEO_DECODING_QUALITY_LOW     = 0x10,    //!< Use this to force low quality decoding. Provides better decoding performance
        AMV_VIDEO_DECODING_QUALITY_MEDIUM  = 0x14,    //!< Use this to force medium quality decoding. Provides medium decoding performance
        AMV_VIDEO_DECODING_QUALITY_HIGH    = 0x18,    //!< Use this to force high quality decoding. Provides low decoding performance
        AMV_VIDEO_DECODING_QUALITY_DYNAMIC = 0x1C,    //!< Use this to allow video decoder to select best quality/performance ration depending
                                                     // on the current CPU load. Default option. Requires Simplified pipeline for dynamical
                                                     // quality adjustment.
        // Frame dropping
        AMV_VIDEO_NO_FRAME_DROPPING   = 0x20,   //!< Disables video frame dropping during high CPU loads. By default video decoding/rednering pipeline is allowed
                                                // drop some frames to keep video and audio synchronized and provide smooth video playback.
                                                // Requires Simplified pipeline.
        // Video deinterlacing
        AMV_VIDEO_DEINTERLACE     = 0x00010000,  //!< Enables video deinterlasing. Requires Simplified video rendering pipeline.
        /// <summary>
        /// Flags are combined with OR. DEBLOCK and DEINTERLACE occupy bits that are outside the
        /// frame and quality fields.
        /// </summary>
        AMV_VIDEO_DEBLOCK         = 0x00020000   //!< Enables video deblocking, useful with low quality video in combination with high quality setting.

    }
    /// <summary>
    /// Error codes
    /// </summary>
    public enum AMV_ERROR : int{
    	/// <summary>
    	/// HRESULT values above int.MaxValue need unchecked casts, so every member is negative as
    	/// an int. The 0x800408xx codes cover state and request errors, 0x800407xx cover decoders
    	/// and color space, and 0x800406xx cover graph and renderer setup.
    	/// </summary>
    	AMV_E_DX9_CLASS                      = unchecked((int)0x80040800),
    	AMV_E_NOT_INITIALIZED                = unchecked((int)0x80040801),  //!< Not initialized
        AMV_E_ALREADY_INITIALIZED            = unchecked((int)0x80040802),  //!< Already initialized
        AMV_E_INVALID_SAFEARRAY              = unchecked((int)0x80040803),  //!< Invalid safearray passed
        AMV_E_NOT_STARTED	                 = unchecked((int)0x80040804),  //!< Not started
        AMV_E_ALREADY_STARTED                = unchecked((int)0x80040805),  //!< Already started
        AMV_E_NO_VIDEO                       = unchecked((int)0x80040806),  //!< No video requested
        AMV_E_NO_AUDIO                       = unchecked((int)0x80040807),  //!< No audio requested
        AMV_E_MEDIATYPE_TOO_NEW              = unchecked((int)0x80040808),  //!< Unsupported video codec. Try updating runtime.
        AMV_E_INVALID_PROPERTY               = unchecked((int)0x80040809),  //!< Unsupported property
        AMV_E_NO_METADATA                    = unchecked((int)0x800407E0),  //!< Metadata is not available
        AMV_E_MPEG4_OLD_VERSION              = unchecked((int)0x80040700),  //!< MPEG4 codec is too old. Contact Support.
        AMV_E_MPEG4_DECODER_NOT_INSTALLED    = unchecked((int)0x80040701),  //!< MPEG4 decoder is not installed
	    AMV_E_MJPEG_DECODER_NOT_INSTALLED    = unchecked((int)0x80040702),  //!< MJPEG decoder is not installed
        AMV_E_INVALID_COLOR_SPACE            = unchecked((int)0x80040703),  //!< Invalid color space
        AMV_E_AAC_DECODER_NOT_INSTALLED      = unchecked((int)0x80040704),  //!< AAC decoder is not installed
        AMV_E_AUDIO_DECODER_NOT_INSTALLED    = unchecked((int)0x80040705),  //!< Audio decoder is not installed
        AMV_E_H264_DECODER_NOT_INSTALLED     = unchecked((int)0x80040706),  //!< H264 decoder is not installed
        AMV_E_OVERLAY_FILTER_NOT_INSTALLED   = unchecked((int)0x80040707),  //!< Overlay filter not installed
        AMV_E_H265_DECODER_NOT_INSTALLED     = unchecked((int)0x80040708),
        AMV_E_FAIL_ADD_CALLBACK              = unchecked((int)0x80040600),  //!< Failed to invoke user defined callback
        AMV_E_FAIL_INIT_VIDEO_MIXING_RENDER_9= unchecked((int)0x80040601),  //!< Failed to initialize VMR9 video renderer
        AMV_E_BUILD_DIRECTSHOW_GRAPH         = unchecked((int)0x80040602),  //!< Failed to build directshow graph. Check the codecs installation.
        AMV_E_FAIL_INIT_AUDIO_RENDER         = unchecked((int)0x80040603),  //!< Failed to initialize audio renderer
        AMV_E_FAIL_INIT_VIDEO_MIXING_RENDER_7= unchecked((int)0x80040604),  //!< Failed to initialize VRM7 video renderer
        AMV_E_FAIL_INIT_VIDEO_RENDER_EVR     = unchecked((int)0x80040605),  //!< Failed to initialize EVR video renderer

        AMV_E_FAIL                           = unchecked((int)0x8004FF00),  //!< Generic failure
        /// <summary>
        /// Same value as the standard Windows E_INVALIDARG HRESULT.
        /// </summary>
        AMV_E_INVALIDARG                     = unchecked((int)0x80070057)   //!< Invalid arguments
    }
    /// <summary>
    /// Function Identifiers used for event processing in callbacks
    /// </summary>
    public enum AMV_FUNCTION_ID : int{
		/// <summary>
		/// Codes 100 to 104 pair with the sink methods of the same names.
		/// </summary>
		AMV_OnDecodedImage	=   100,
		AMV_OnDecodedImage32=   101,
        AMV_OnMediaPosition =   102,
        AMV_OnMediaPosition32=  103,
        AMV_OnStreamInfo    =   104,
        AMV_OnNewEvent      =   105
    }
    /// <summary>
    /// Flags to control a/v playback, renderer and decoder
    /// </summary>
    public enum AMV_PLAY_OPTIONS : int{
        /// <summary>
        /// Bit flags that can be combined. Video plus audio is 0x3.
        /// </summary>
        AMV_PO_VIDEO     = 0x00000001, //!< Enable video
        AMV_PO_AUDIO     = 0x00000002, //!< Enable audio
        AMV_PO_META      = 0x00000004, //!< Enable metadata stream
    }
    /// <summary>
    /// Video renderer selection flags
    /// </summary>
    public enum AMV_RENDER_OPTIONS : int{
    	/// <summary>
    	/// VMR7 is 0, so it is chosen when neither bit below is set. It cannot be tested with
    	/// &amp;.
    	/// </summary>
    	AMV_VIDEO_RENDERER_VMR7 = 0,
        AMV_VIDEO_RENDERER_VMR9 = 0x00001000,//!< Enable Video Mixing Renderer 9
        /// <summary>
        /// Same value as AMV_VIDEO_DEINTERLACE, so the two enums cannot be told apart if they are
        /// stored in one integer.
        /// </summary>
        AMV_VIDEO_RENDERER_EVR  = 0x00010000 //!< Enable Enhanced Video Renderer
    }
    /// <summary>
    /// Sample flags. Some might be missing if codec does not support them
    /// </summary>
    public enum AMV_SAMPLE : int{
    	/// <summary>
    	/// Bit flags. Test each one with &amp;, because several can be set on a single sample.
    	/// </summary>
    	AMV_S_SYNCPOINT  = 0x00000001,  //!< Sync point
        AMV_S_PREROLL    = 0x00000002,	 //!< Time stamps in this and previous sample are invalid
        AMV_S_INCOMPLETE = 0x00000004,	 //!< Sample contains only part of a decodable unit
        AMV_S_STARTTIMEVALID             = 0x00000010,  //!< Start time is valid
        AMV_S_STOPTIMEVALID              = 0x00000100   //!< Stop time is valid        
    }
    /// <summary>
    /// Some state codes
    /// </summary>
    public enum AMV_STATUS : int{
    	/// <summary>
    	/// Values start at 1, so 0 is not a valid status.
    	/// </summary>
    	AMV_STATUS_IDLE	  = 0x00000001,  //!< Idle
        AMV_STATUS_RUNNING= 0x00000002   //!< Running
    }

    public enum AMV_VIDEO_SAMPLE_TYPE : int{
         /// <summary>
         /// The number range gives the category: 200 to 255 for video, 300 to 399 for audio, and
         /// 400 and up for shared types.
         /// </summary>
         AMV_VST_UNKNOWN                  = 0,      //!< Unknown/Stream error

        // Video types 200-255
        AMV_VST_MPEG4_VIDEO_CONFIG       = 200,    //!< Mpeg4 config.
        AMV_VST_MPEG4_VIDEO_IVOP         = 201,    //!< Mpeg4 full frame.
        AMV_VST_MPEG4_VIDEO_PVOP         = 202,    //!< Mpeg4 only differences.
        AMV_VST_MPEG4_VIDEO_BVOP         = 203,    //!< Reserved for future use
        AMV_VST_MPEG4_VIDEO_FRAGMENT     = 204,    //!< Mpeg4 fragment
        AMV_VST_MJPEG_VIDEO              = 205,     //!< MJPEG containg full or fragmente frame.
        AMV_VST_H264_VIDEO_CONFIG        = 206, //!< H264 config
        AMV_VST_H264_VIDEO_IDR           = 207, //!< H264 IDR frame
        AMV_VST_H264_VIDEO_NON_IDR       = 208, //!< H264 non-IDR frame
        AMV_VST_H264_VIDEO_SEI           = 209, //!< H264 SEI frame
        AMV_VST_H265_VIDEO_CONFIG        = 210, //!< H265 config.
        AMV_VST_H265_VIDEO_IDR           = 211, //!< H265 IDR frame. Full frame that may be used to reset decoder.
        AMV_VST_H265_VIDEO_NON_IDR       = 212, //!< H265 non-IDR frame. Difference frame that requires previous frames.

        // Audio types 300-399
        AMV_VST_MPEG4_AUDIO              = 300, //!< MPEG4 audio frame.
        
        // Shared between video and audio: 400-...
        AMV_VST_METADATA_ONVIF           = 400 //!< Metadata such as analytics/PTZ/events etc
    }
}
