// Stand-in for AutoCAD itself (part of the AutoCAD stand-in in stubs/): the start of the plug-in.
// Usage: mono AcadHost.exe <path of the plug-in dll>; commands are read from standard input.
using System;

namespace StandIn.Host
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: AcadHost.exe <plug-in dll>");
                return 2;
            }
            Engine engine = Engine.Start(args[0]);
            Console.WriteLine("AutoCAD stand-in: " + args[0] + " loaded. Type HELP for commands, QUIT to end.");
            engine.Run(Console.In, Console.Out);
            return 0;
        }
    }
}
