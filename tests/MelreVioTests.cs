/*
 * Drives the module through the stub host with no socket, using a fresh, initialized module and an
 * empty sent list for each test. Everything the module writes to string output 0 lands in sent.
 * SetValue runs the module's handlers before it returns, so each assertion can follow its input
 * directly.
 */
using System.Collections.Generic;
using Crestron.Logos.SplusObjects;
using UserModule_MELREVIO;
using Xunit;

public class MelreVioTests
{
    readonly UserModuleClass_MELREVIO module = new UserModuleClass_MELREVIO("MELREVIO", "1", CrestronStringEncoding.eEncodingASCII);
    readonly List<string> sent = new List<string>();

    public MelreVioTests()
    {
        module.LogosSplusInitialize();
        module.m_StringOutputList[0].Changed += sent.Add;
    }

    void Status(ushort value) { module.m_AnalogInputList[0].SetValue(value); }
    void Receive(string text) { module.m_StringInputList[1].SetValue(text); }
    void Input(uint index, string text) { module.m_StringInputList[index].SetValue(text); }

    void LogIn()
    {
        // A state of 2 followed by the banner ending in ">" completes the login, and the module
        // answers with "Broadcast on\r". Clearing sent leaves only what the test itself causes.
        Status(2);
        Receive("Decoder CLI\r\n>");
        sent.Clear();
    }

    [Fact]
    public void StartRaisesConnect()
    {
        ushort connect = 0;
        module.m_DigitalOutputList[0].Changed += value => connect = value;
        module.FunctionMain(null);
        Assert.Equal(1, connect);
    }

    [Fact]
    public void SendsOnlyWhileConnectStatusIsTwo()
    {
        LogIn();
        Status(1);
        Input(4, "a\r");
        Status(2);
        Input(4, "b\r");
        Assert.Equal(new[] { "b\r" }, sent);
    }

    [Fact]
    public void LogsInAndHoldsCommandsBackAfterANewPrompt()
    {
        Status(2);
        Receive("login:");
        Receive("Password:");
        Receive("Decoder CLI\r\n>");
        Input(4, "a\r");
        // A password prompt after login makes the module reply again. The "b" sent before the next
        // "CLI" never appears, while "c", sent after it, does.
        Receive("Password:");
        Input(4, "b\r");
        Receive("CLI");
        Input(4, "c\r");
        Assert.Equal(new[] { "admin\r", "PASSWORD_PLACEHOLDER\r", "Broadcast on\r", "a\r", "PASSWORD_PLACEHOLDER\r", "Broadcast on\r", "c\r" }, sent);
    }

    [Fact]
    public void SendsVideoAddressOnlyAfterLogin()
    {
        Status(2);
        Input(2, "239.1.1.1");
        Assert.Empty(sent);
        LogIn();
        Input(2, "239.1.1.2");
        Assert.Equal(new[] { "IPInputMulticast1 239.1.1.2\r" }, sent);
    }

    [Fact]
    public void SendsAudioAddress()
    {
        LogIn();
        Input(3, "239.1.1.3");
        Assert.Equal(new[] { "IPInputMulticast3 239.1.1.3\r" }, sent);
    }

    [Fact]
    public void PassesDirectCommandOnUnchanged()
    {
        LogIn();
        Input(4, "Broadcast off\r");
        Assert.Equal(new[] { "Broadcast off\r" }, sent);
    }

    [Fact]
    public void PromptRules()
    {
        // The state is still 0 here, yet ">CLI" gets "Broadcast on\r". Neither "CLI>" nor
        // lowercase "cli" adds anything.
        Receive(">CLI");
        Assert.Equal(new[] { "Broadcast on\r" }, sent);
        Receive("CLI>");
        Receive("cli");
        Assert.Single(sent);
        // 249 spaces plus "login:" make 255 characters, and the prompt is still answered with
        // "admin\r".
        Receive(new string(' ', 249) + "login:");
        Assert.Equal(new[] { "Broadcast on\r", "admin\r" }, sent);
    }

    [Fact]
    public void EventMutexAndIsNull()
    {
        var signal = new UserModuleClass_MELREVIO.__CEvent__();
        signal.Set();
        signal.Reset();
        // Reset clears the pending Set, so Wait(0) gives 0; a fresh Set makes it give 1.
        Assert.Equal(0, signal.Wait(0));
        signal.Set();
        Assert.Equal(1, signal.Wait(0));
        var mutex = new UserModuleClass_MELREVIO.__CMutex__();
        Assert.Equal(1, mutex.WaitForMutex());
        mutex.ReleaseMutex();
        Assert.Equal(1, module.IsNull(null));
        Assert.Equal(0, module.IsNull(module));
    }
}
