// Does the SIMPL program's part: joins the module's signals to a TCP connection to the decoder
// and to standard input. Arguments: the decoder's host and port.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Crestron.Logos.SplusObjects;
using UserModule_MELREVIO;

// Input index 0 of the analog inputs carries the link state for the module: 2 once the socket is
// open, 0 when the connect fails or the reader stops.
var module = new UserModuleClass_MELREVIO("MELREVIO", "1", CrestronStringEncoding.eEncodingASCII);
module.LogosSplusInitialize();
AnalogInput connectStatus = module.m_AnalogInputList[0];
NetworkStream decoder = null;

// The module raises digital output 0 to ask for a connection; a value of 0 is ignored, so only a
// raise opens a socket.
module.m_DigitalOutputList[0].Changed += connect =>
{
    if (connect == 0)
        return;
    try
    {
        decoder = new TcpClient(args[0], int.Parse(args[1])).GetStream();
    }
    catch (SocketException e)
    {
        Console.Error.WriteLine(e.Message);
        connectStatus.SetValue(0);
        return;
    }
    connectStatus.SetValue(2);
    // Reading runs on a pool thread so the console loop keeps going; each chunk of up to 255 bytes
    // goes to string input 1, and a zero-byte read or an IOException sets the state to 0.
    Task.Run(() =>
    {
        var buffer = new byte[255];
        int count;
        try
        {
            while ((count = decoder.Read(buffer)) > 0)
                module.m_StringInputList[1].SetValue(Encoding.ASCII.GetString(buffer, 0, count));
        }
        catch (IOException) { }
        connectStatus.SetValue(0);
    });
};
// Until a connect succeeds, decoder is null and the module's output is dropped.
module.m_StringOutputList[0].Changed += text => decoder?.Write(Encoding.ASCII.GetBytes(text));
// FunctionMain runs after both handlers are attached; the tests show it raises output 0 to 1, so
// the connect request would be missed otherwise.
module.FunctionMain(null);

string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.StartsWith("video "))
        module.m_StringInputList[2].SetValue(line.Substring(6));
    else if (line.StartsWith("audio "))
        module.m_StringInputList[3].SetValue(line.Substring(6));
    else
        module.m_StringInputList[4].SetValue(line + "\r");
}
