using System;

namespace Examples
{
    /// <summary>
    /// One short example for each library job that the program itself does not start.
    /// The first argument names the example.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : "")
            {
                case "demo-licence": return LicenceExample.MakeDemo(args);
                case "archive": return ArchiveExample.Run(args);
                case "exchange-users": return ExchangeUsersExample.Run(args);
            }
            Console.WriteLine("usage: Examples.exe demo-licence <product> <days> <folder>");
            return 1;
        }
    }
}
