// Console host of the stand-in for the online Lasso lookup service: LassoServer.exe CATALOGUE.xml [PORT]
using System;
using System.Threading;

namespace LassoLocal
{
    static class Program
    {
        static void Main(string[] args)
        {
            LassoLocalServer server = new LassoLocalServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 8642);
            Console.WriteLine("Lasso stand-in server at {0}", server.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
