/*
 * Drives a text-controlled device. It watches the connection status, answers the device's login
 * and password prompts as its replies arrive, and marks the session as logged in once a reply
 * contains "CLI". After that it forwards multicast address changes and raw commands to the device.
 * The flags CONNECTED and INTLOGGEDIN are shared by every handler, and outgoing commands are sent
 * only while both equal 1. LogosSplusInitialize registers the signals and handlers, FunctionMain
 * then raises CONNECT, and from then on all work happens in the change handlers.
 */
namespace UserModule_MELREVIO
{
    #region DEFAULT USING STATEMENTS
    
    using System;
    
    using Crestron.SimplSharp;
    // For Basic SIMPL# Classes
    using Crestron.SimplSharpPro;
    // For Basic SIMPL#Pro Classes
    using Crestron.SimplSharpPro.CrestronThread;
    using Crestron.SimplSharpPro.Diagnostics;
    using Crestron.SimplSharpPro.DeviceSupport;    
                                                // For Device Support
    using Crestron.Logos.SplusLibrary;
    
    using Crestron.Logos.SplusObjects;
    #endregion
    
    /// <summary>
    /// Each signal is created in LogosSplusInitialize at the index given by its paired constant,
    /// and the handlers below run when an input changes.
    /// </summary>
    public class UserModuleClass_MELREVIO : SplusObject
    {
        #region VARIABLES
        
        static CCriticalSection g_criticalSection = new CCriticalSection();
        
        Crestron.Logos.SplusObjects.AnalogInput CONNECT_STATUS;
        const uint CONNECT_STATUS__AnalogSerialInput__ = 0;
        Crestron.Logos.SplusObjects.StringInput FROM_DECODER__DOLLAR__;
        const uint FROM_DECODER__DOLLAR____AnalogSerialInput__ = 1;
        Crestron.Logos.SplusObjects.StringInput VIDEO_OUTPUT_1_IP;
        const uint VIDEO_OUTPUT_1_IP__AnalogSerialInput__ = 2;
        Crestron.Logos.SplusObjects.StringInput AUDIO_OUTPUT_1_IP;
        const uint AUDIO_OUTPUT_1_IP__AnalogSerialInput__ = 3;
        Crestron.Logos.SplusObjects.StringInput DIRECT_COMMAND__DOLLAR__;
        const uint DIRECT_COMMAND__DOLLAR____AnalogSerialInput__ = 4;
        Crestron.Logos.SplusObjects.DigitalOutput CONNECT;
        const uint CONNECT__DigitalOutput__ = 0;
        Crestron.Logos.SplusObjects.StringOutput TO_DECODER__DOLLAR__;
        const uint TO_DECODER__DOLLAR____AnalogSerialOutput__ = 0;
        CrestronString STRBUFFER;
        CrestronString STRTEMP;
        /// <summary>
        /// Set to 1 only when a reply contains "CLI", and cleared when a login or password prompt
        /// arrives. A drop in connection status doesn't clear it, so it stays 1 after a reconnect
        /// until a new prompt is seen.
        /// </summary>
        ushort INTLOGGEDIN = 0;
        /// <summary>
        /// Mirrors CONNECT_STATUS: 1 only while that input equals 2, otherwise 0.
        /// </summary>
        ushort CONNECTED = 0;
        SplusNVRAM _SplusNVRAM;
        #endregion
        
        object VIDEO_OUTPUT_1_IP_OnChange_0 (object __EventInfo__)
        { 
            Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
            try {
            SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
            
            __context__.SourceCodeLine = 50;
            // Both gates must be 1. An address that changes before login is dropped, and this
            // module doesn't resend it when login later completes.
            if ( Functions.TestForTrue  ( Functions.BoolToInt ( CONNECTED == 1 )  ) ) 
                {
                __context__.SourceCodeLine = 52;
                if ( Functions.TestForTrue  ( Functions.BoolToInt ( INTLOGGEDIN == 1 )  ) ) 
                    {
                    __context__.SourceCodeLine = 54;
                    // The prefix is 18 characters, so a 15-character address plus the carriage
                    // return makes 34 characters, which fits STRTEMP's 50.
                    STRTEMP  .UpdateValue ( "IPInputMulticast1 " + VIDEO_OUTPUT_1_IP + "\r"  ) ; 
                    __context__.SourceCodeLine = 55;
                    TO_DECODER__DOLLAR__  .UpdateValue ( STRTEMP  ) ; 
                    } 
                
                }
            
            
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__SignalEventArg__); }
            return this;
            
        }
        
    object AUDIO_OUTPUT_1_IP_OnChange_1 (object __EventInfo__)
    { 
        Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
        try {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        
        __context__.SourceCodeLine = 63;
        if ( Functions.TestForTrue  ( Functions.BoolToInt ( CONNECTED == 1 )  ) ) 
            {
            __context__.SourceCodeLine = 65;
            if ( Functions.TestForTrue  ( Functions.BoolToInt ( INTLOGGEDIN == 1 )  ) ) 
                {
                __context__.SourceCodeLine = 67;
                // Same form as the video command, but with the suffix 3 on the command word and
                // the audio address as its argument.
                STRTEMP  .UpdateValue ( "IPInputMulticast3 " + AUDIO_OUTPUT_1_IP + "\r"  ) ; 
                __context__.SourceCodeLine = 68;
                TO_DECODER__DOLLAR__  .UpdateValue ( STRTEMP  ) ; 
                } 
            
            }
        
        
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__SignalEventArg__); }
        return this;
        
    }
    
object DIRECT_COMMAND__DOLLAR___OnChange_2 (object __EventInfo__)
{ 
    Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
    try {
    SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
    
    __context__.SourceCodeLine = 76;
    if ( Functions.TestForTrue  ( Functions.BoolToInt ( CONNECTED == 1 )  ) ) 
        {
        __context__.SourceCodeLine = 78;
        if ( Functions.TestForTrue  ( Functions.BoolToInt ( INTLOGGEDIN == 1 )  ) ) 
            {
            __context__.SourceCodeLine = 80;
            // Sent exactly as received with no terminator added, unlike the multicast commands, so
            // the caller must include any "\r" the device needs.
            TO_DECODER__DOLLAR__  .UpdateValue ( DIRECT_COMMAND__DOLLAR__  ) ; 
            } 
        
        }
    
    
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

object CONNECT_STATUS_OnChange_3 (object __EventInfo__)
{ 
    Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
    try {
    SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
    
    __context__.SourceCodeLine = 87;
    // Only the exact value 2 counts as connected; any other value, including 0, clears CONNECTED.
    if ( Functions.TestForTrue  ( Functions.BoolToInt ( CONNECT_STATUS  .UshortValue != 2 ) ) ) 
        { 
        __context__.SourceCodeLine = 89;
        CONNECTED = 0 ; 
        }
    
    else 
        {
        __context__.SourceCodeLine = 91;
        if ( Functions.TestForTrue  ( Functions.BoolToInt ( CONNECT_STATUS  .UshortValue == 2 ) ) ) 
            { 
            __context__.SourceCodeLine = 93;
            CONNECTED = 1 ; 
            }
        
        }
    
    
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

object FROM_DECODER__DOLLAR___OnChange_4 (object __EventInfo__)
{ 
    Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
    try {
    SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
    
    __context__.SourceCodeLine = 99;
    // Each event replaces the buffer instead of appending to it, so every check below sees only
    // the current chunk. A prompt split across two chunks therefore matches neither.
    STRBUFFER  .UpdateValue ( FROM_DECODER__DOLLAR__  ) ; 
    __context__.SourceCodeLine = 101;
    // Find is 1-based, so this branch fires only when the chunk starts with ">". For example,
    // ">login:" loses its first character and becomes "login:".
    if ( Functions.TestForTrue  ( Functions.BoolToInt ( Functions.Find( ">" , STRBUFFER ) == 1 ) ) ) 
        { 
        __context__.SourceCodeLine = 103;
        STRBUFFER  .UpdateValue ( Functions.Right ( STRBUFFER ,  Functions.Length( STRBUFFER ) - 1 )  ) ; 
        }
    
    else 
        {
        __context__.SourceCodeLine = 105;
        if ( Functions.TestForTrue  ( Functions.BoolToInt ( Functions.Find( ">" , STRBUFFER ) > 0 )  ) ) 
            { 
            __context__.SourceCodeLine = 107;
            // When ">" appears later in the chunk, the last two characters are dropped whatever
            // they are. For example, "CLI> " is 5 characters with ">" at position 4, so it becomes
            // "CLI".
            STRBUFFER  .UpdateValue ( Functions.Left ( STRBUFFER ,  Functions.Length( STRBUFFER ) - 2 )  ) ; 
            }
        
        }
    
    __context__.SourceCodeLine = 110;
    // Prompts are tested in the order login, password, then CLI. If one chunk holds more than one
    // of them, only the first match is answered.
    if ( Functions.TestForTrue  ( Functions.BoolToInt( Functions.Find( "login:" , STRBUFFER ) > 0 )  ) ) 
        { 
        __context__.SourceCodeLine = 112;
        TO_DECODER__DOLLAR__  .UpdateValue ( "admin\r"  ) ; 
        __context__.SourceCodeLine = 113;
        STRBUFFER  .UpdateValue ( ""  ) ; 
        __context__.SourceCodeLine = 114;
        // Seeing a prompt means the session isn't logged in, so the gated handlers stay blocked
        // until "CLI" arrives.
        INTLOGGEDIN = 0 ; 
        }
    
    else 
        {
        __context__.SourceCodeLine = 116;
        if ( Functions.TestForTrue  ( Functions.BoolToInt ( Functions.Find( "Password:" , STRBUFFER ) > 0 ) ) ) 
            { 
            __context__.SourceCodeLine = 118;
            // Answers the password prompt with the fixed text here followed by a carriage return,
            // and clears the buffer so the same prompt isn't answered twice.
            TO_DECODER__DOLLAR__  .UpdateValue ( "PASSWORD_PLACEHOLDER\r"  ) ; 
            __context__.SourceCodeLine = 119;
            STRBUFFER  .UpdateValue ( ""  ) ; 
            __context__.SourceCodeLine = 120;
            INTLOGGEDIN = 0 ; 
            }
        
        else 
            {
            __context__.SourceCodeLine = 122;
            if ( Functions.TestForTrue  ( Functions.BoolToInt ( Functions.Find( "CLI" , STRBUFFER ) > 0 ) ) ) 
                { 
                __context__.SourceCodeLine = 124;
                // From here on, the multicast and direct-command handlers may send, and "Broadcast
                // on" is the first command sent after login.
                INTLOGGEDIN = 1 ; 
                __context__.SourceCodeLine = 125;
                TO_DECODER__DOLLAR__  .UpdateValue ( "Broadcast on\r"  ) ; 
                __context__.SourceCodeLine = 126;
                STRBUFFER  .UpdateValue ( ""  ) ; 
                __context__.SourceCodeLine = 127;
                // Pauses this handler after the command is sent; the buffer was already emptied,
                // so the next chunk starts fresh.
                Functions.Delay ( 200 ) ; 
                }
            
            }
        
        }
    
    
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

public override object FunctionMain (  object __obj__ ) 
    { 
    try
        {
        SplusExecutionContext __context__ = SplusFunctionMainStartCode();
        
        __context__.SourceCodeLine = 137;
        // Outputs are driven only after the framework reports that initialization is finished.
        WaitForInitializationComplete ( ) ; 
        __context__.SourceCodeLine = 138;
        // Raised once at startup and never lowered anywhere in this module, so the connection
        // request stays on.
        CONNECT  .Value = 1 ; 
        
        
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler( ); }
    return __obj__;
    }
    
public override void LogosSplusInitialize()
{
    InitialParametersClass.ResolveHostName = new SocketInfo( 1, this ).ResolveHostName;
    
    _SplusNVRAM = new SplusNVRAM( this );
    
    // Holds 255 characters, as many as the input accepts, so the prompt search sees the whole
    // received chunk.
    STRBUFFER  = new CrestronString( CrestronStringEncoding.eEncodingASCII, 255, this );
    // 50 characters holds the longest multicast command, which is 34 characters.
    STRTEMP  = new CrestronString( CrestronStringEncoding.eEncodingASCII, 50, this );
    
    CONNECT = new Crestron.Logos.SplusObjects.DigitalOutput( CONNECT__DigitalOutput__, this );
    m_DigitalOutputList.Add( CONNECT__DigitalOutput__, CONNECT );
    
    CONNECT_STATUS = new Crestron.Logos.SplusObjects.AnalogInput( CONNECT_STATUS__AnalogSerialInput__, this );
    m_AnalogInputList.Add( CONNECT_STATUS__AnalogSerialInput__, CONNECT_STATUS );
    
    FROM_DECODER__DOLLAR__ = new Crestron.Logos.SplusObjects.StringInput( FROM_DECODER__DOLLAR____AnalogSerialInput__, 255, this );
    m_StringInputList.Add( FROM_DECODER__DOLLAR____AnalogSerialInput__, FROM_DECODER__DOLLAR__ );
    
    // 15 characters is the length of the longest dotted IPv4 address, and the same limit applies
    // to the audio input.
    VIDEO_OUTPUT_1_IP = new Crestron.Logos.SplusObjects.StringInput( VIDEO_OUTPUT_1_IP__AnalogSerialInput__, 15, this );
    m_StringInputList.Add( VIDEO_OUTPUT_1_IP__AnalogSerialInput__, VIDEO_OUTPUT_1_IP );
    
    AUDIO_OUTPUT_1_IP = new Crestron.Logos.SplusObjects.StringInput( AUDIO_OUTPUT_1_IP__AnalogSerialInput__, 15, this );
    m_StringInputList.Add( AUDIO_OUTPUT_1_IP__AnalogSerialInput__, AUDIO_OUTPUT_1_IP );
    
    DIRECT_COMMAND__DOLLAR__ = new Crestron.Logos.SplusObjects.StringInput( DIRECT_COMMAND__DOLLAR____AnalogSerialInput__, 255, this );
    m_StringInputList.Add( DIRECT_COMMAND__DOLLAR____AnalogSerialInput__, DIRECT_COMMAND__DOLLAR__ );
    
    TO_DECODER__DOLLAR__ = new Crestron.Logos.SplusObjects.StringOutput( TO_DECODER__DOLLAR____AnalogSerialOutput__, this );
    m_StringOutputList.Add( TO_DECODER__DOLLAR____AnalogSerialOutput__, TO_DECODER__DOLLAR__ );
    
    
    // Handlers are attached only after every signal exists, so no handler can run against an
    // uncreated field.
    VIDEO_OUTPUT_1_IP.OnSerialChange.Add( new InputChangeHandlerWrapper( VIDEO_OUTPUT_1_IP_OnChange_0, false ) );
    AUDIO_OUTPUT_1_IP.OnSerialChange.Add( new InputChangeHandlerWrapper( AUDIO_OUTPUT_1_IP_OnChange_1, false ) );
    DIRECT_COMMAND__DOLLAR__.OnSerialChange.Add( new InputChangeHandlerWrapper( DIRECT_COMMAND__DOLLAR___OnChange_2, false ) );
    CONNECT_STATUS.OnAnalogChange.Add( new InputChangeHandlerWrapper( CONNECT_STATUS_OnChange_3, false ) );
    FROM_DECODER__DOLLAR__.OnSerialChange.Add( new InputChangeHandlerWrapper( FROM_DECODER__DOLLAR___OnChange_4, false ) );
    // SplusNVRAM declares no fields, so no values of this module persist across restarts.
    _SplusNVRAM.PopulateCustomAttributeList( true );
    
    NVRAM = _SplusNVRAM;
    
}

public override void LogosSimplSharpInitialize()
{
    
    
}

public UserModuleClass_MELREVIO ( string InstanceName, string ReferenceID, Crestron.Logos.SplusObjects.CrestronStringEncoding nEncodingType ) : base( InstanceName, ReferenceID, nEncodingType ) {}




/// <summary>
/// Returns an int in place of a bool: 1 for null and 0 otherwise.
/// </summary>
public int IsNull ( object obj )
{
    return (obj == null) ? 1 : 0;
}

[SplusStructAttribute(-1, true, false)]
public class SplusNVRAM : SplusStructureBase
{

    public SplusNVRAM( SplusObject __caller__ ) : base( __caller__ ){}
    
}

/// <summary>
/// Wraps CEvent so that each boolean result comes back as 1 or 0.
/// </summary>
public class __CEvent__ : CEvent
{
    public __CEvent__() {}
    public void Close() { base.Close(); }
    public int Reset() { return base.Reset() ? 1 : 0; }
    public int Set() { return base.Set() ? 1 : 0; }
    public int Wait( int timeOutInMs ) { return base.Wait( timeOutInMs ) ? 1 : 0; }
}

/// <summary>
/// Wraps CMutex the same way: the wait result is returned as 1 or 0.
/// </summary>
public class __CMutex__ : CMutex
{
    public __CMutex__() {}
    public void Close() { base.Close(); }
    public void ReleaseMutex() { base.ReleaseMutex(); }
    public int WaitForMutex() { return base.WaitForMutex() ? 1 : 0; }
}
}
}
