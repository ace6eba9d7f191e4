// Plays Android for the app on this machine: arguments are the launch Intent's extras (key=value), commands come from stdin.
using System;
using System.Threading;

namespace AndroidHost
{
    static class Program
    {
        static void Main(string[] args)
        {
            using var host = new Host();
            Console.Write(host.Start(args));
            new Thread(() => { while (!host.Finished) { Thread.Sleep(200); Console.Write(host.Poll()); } }) { IsBackground = true }.Start();
            string line;
            while (!host.Finished && (line = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                Console.Write(host.Execute(line));
            }
            if (!host.Finished) Console.Write(host.Execute("quit"));
        }
    }
}
