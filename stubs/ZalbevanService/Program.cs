// Plain stand-in for the Zalbevan service, the host program that ZalbevanServiceTool commands:
// it listens on the control bus, prints each line that it gets and answers OK, until it is ended.
using System;
using System.IO;
using System.IO.Pipes;

while (true)
{
    using var pipe = new NamedPipeServerStream("ZalbevanControlBus");
    pipe.WaitForConnection();
    Console.WriteLine(new StreamReader(pipe).ReadLine());
    new StreamWriter(pipe) { AutoFlush = true }.WriteLine("OK");
}
