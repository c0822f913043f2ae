// Stand-in for the SIMPL+ runtime of a Crestron control system (the host), which no package
// registry serves. It holds only what the module, the tests and the example call. The host side
// is SetValue on an input, which runs the input's change handlers on the caller's thread, and
// Changed on an output, which tells the host of each value the module puts there.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Crestron.SimplSharpPro { }
namespace Crestron.SimplSharpPro.CrestronThread { }
namespace Crestron.SimplSharpPro.Diagnostics { }
namespace Crestron.SimplSharpPro.DeviceSupport { }

namespace Crestron.SimplSharp
{
    /// <summary>
    /// This stub has no members, unlike the SIMPL# class, which has Enter and Leave.
    /// </summary>
    public class CCriticalSection { }

    public class CEvent
    {
        readonly AutoResetEvent handle = new AutoResetEvent(false);

        public void Close() { handle.Close(); }
        public bool Reset() { return handle.Reset(); }
        public bool Set() { return handle.Set(); }
        public bool Wait(int timeOutInMs) { return handle.WaitOne(timeOutInMs); }
    }

    public class CMutex
    {
        readonly Mutex mutex = new Mutex();

        public void Close() { mutex.Close(); }
        public void ReleaseMutex() { mutex.ReleaseMutex(); }
        public bool WaitForMutex() { return mutex.WaitOne(); }
    }
}

namespace Crestron.Logos.SplusLibrary
{
    public static class Functions
    {
        public static bool TestForTrue(int value) { return value != 0; }
        public static int BoolToInt(bool value) { return value ? 1 : 0; }
        public static int Length(string text) { return text.Length; }
        public static string Left(string text, int count) { return text.Substring(0, Math.Min(count, text.Length)); }
        public static string Right(string text, int count) { return text.Substring(text.Length - Math.Min(count, text.Length)); }

        // 1-based position of the first match, 0 when there is none; case-sensitive.
        public static int Find(string match, string text) { return text.IndexOf(match, StringComparison.Ordinal) + 1; }

        // Counts in ticks of 10 ms.
        public static void Delay(int ticks) { Thread.Sleep(ticks * 10); }
    }
}

namespace Crestron.Logos.SplusObjects
{
    public enum CrestronStringEncoding { eEncodingASCII }

    public class CrestronString
    {
        readonly int capacity;
        string value = "";

        public CrestronString(CrestronStringEncoding encoding, int capacity, SplusObject owner) { this.capacity = capacity; }

        public void UpdateValue(string text) { value = text.Length > capacity ? text.Substring(0, capacity) : text; }
        public override string ToString() { return value; }
        public static implicit operator string(CrestronString text) { return text.value; }
    }

    public class StringInput : CrestronString
    {
        public readonly List<InputChangeHandlerWrapper> OnSerialChange = new List<InputChangeHandlerWrapper>();

        public StringInput(uint index, int maxLength, SplusObject owner) : base(CrestronStringEncoding.eEncodingASCII, maxLength, owner) { }

        public void SetValue(string text)
        {
            UpdateValue(text);
            InputChangeHandlerWrapper.RunAll(OnSerialChange);
        }
    }

    public class AnalogInput
    {
        public readonly List<InputChangeHandlerWrapper> OnAnalogChange = new List<InputChangeHandlerWrapper>();
        public ushort UshortValue { get; private set; }

        public AnalogInput(uint index, SplusObject owner) { }

        public void SetValue(ushort value)
        {
            UshortValue = value;
            InputChangeHandlerWrapper.RunAll(OnAnalogChange);
        }
    }

    public class DigitalOutput
    {
        public event Action<ushort> Changed;

        public DigitalOutput(uint index, SplusObject owner) { }

        public ushort Value { set { Changed?.Invoke(value); } }
    }

    public class StringOutput
    {
        public event Action<string> Changed;

        public StringOutput(uint index, SplusObject owner) { }

        public void UpdateValue(string text) { Changed?.Invoke(text); }
    }

    public class SignalEventArgs : EventArgs { }

    public class InputChangeHandlerWrapper
    {
        readonly Func<object, object> handler;

        public InputChangeHandlerWrapper(Func<object, object> handler, bool flag) { this.handler = handler; }

        internal static void RunAll(List<InputChangeHandlerWrapper> handlers)
        {
            foreach (InputChangeHandlerWrapper wrapper in handlers)
                wrapper.handler(new SignalEventArgs());
        }
    }

    public class SplusExecutionContext
    {
        public int SourceCodeLine;
    }

    public abstract class SplusObject
    {
        public readonly Dictionary<uint, DigitalOutput> m_DigitalOutputList = new Dictionary<uint, DigitalOutput>();
        public readonly Dictionary<uint, AnalogInput> m_AnalogInputList = new Dictionary<uint, AnalogInput>();
        public readonly Dictionary<uint, StringInput> m_StringInputList = new Dictionary<uint, StringInput>();
        public readonly Dictionary<uint, StringOutput> m_StringOutputList = new Dictionary<uint, StringOutput>();
        public SplusStructureBase NVRAM;

        protected SplusObject(string InstanceName, string ReferenceID, CrestronStringEncoding nEncodingType) { }

        public abstract object FunctionMain(object obj);
        public abstract void LogosSplusInitialize();
        public abstract void LogosSimplSharpInitialize();

        protected SplusExecutionContext SplusThreadStartCode(SignalEventArgs args) { return new SplusExecutionContext(); }
        protected SplusExecutionContext SplusFunctionMainStartCode() { return new SplusExecutionContext(); }

        // LogosSplusInitialize runs before FunctionMain on the same thread, so there is nothing to wait for.
        protected void WaitForInitializationComplete() { }

        protected void ObjectCatchHandler(Exception e) { Console.Error.WriteLine(e); }
        protected void ObjectFinallyHandler(SignalEventArgs args) { }
        protected void ObjectFinallyHandler() { }
    }

    public class SplusStructureBase
    {
        public SplusStructureBase(SplusObject caller) { }

        public void PopulateCustomAttributeList(bool flag) { }
    }

    public class SplusStructAttribute : Attribute
    {
        public SplusStructAttribute(int index, bool a, bool b) { }
    }

    public class SocketInfo
    {
        public bool ResolveHostName;

        public SocketInfo(int sockets, SplusObject owner) { }
    }

    public static class InitialParametersClass
    {
        public static bool ResolveHostName;
    }
}
