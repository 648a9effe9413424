// The start of the text host that stands in for the Android platform and its renderer: it sets up
// Xamarin.Forms' platform services, creates App, starts it, shows its pages as text and passes on
// the commands read from standard input, one a line.
using System;

namespace BRARITOR.Syvelix.Host
{
    static class Program
    {
        static int Main(string[] args)
        {
            string api = null;
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--api")
                    api = args[i + 1];

            using (var session = new Session(Console.Out, api))
            {
                string line;
                while ((line = Console.ReadLine()) != null && session.Command(line))
                {
                }
            }
            return 0;
        }
    }
}
