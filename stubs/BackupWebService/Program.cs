// Stand-in for the backup web service: usage BackupWebService <port>; runs until it is stopped (Ctrl+C).
using System;
using System.Threading;

namespace BackupWebService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: BackupWebService <port>");
                Environment.Exit(2);
            }
            var service = new BackupWebServiceStandIn(int.Parse(args[0]));
            Console.WriteLine("Backup web service stand-in at {0}", service.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
