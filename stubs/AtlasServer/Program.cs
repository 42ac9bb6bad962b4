// Stand-in for AtlasServer.exe, the companion tool, which is a whole program of its own and is not
// rebuilt here. It does none of the work: it appends each call it gets (verb, options and
// arguments, one line) to AtlasServer.log beside itself and prints that line as its answer.
using System;
using System.IO;
using System.Linq;

namespace AtlasServer
{
    public static class Program
    {
        // Main
        public static void Main(string[] args)
        {
            // Blank arguments and arguments with blanks are quoted, so that each stays one.
            string line = string.Join(" ", args.Select(a => (a.Length == 0 || a.Contains(' ')) ? "\"" + a + "\"" : a));
            string directory = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            File.AppendAllText(Path.Combine(directory, "AtlasServer.log"), line + Environment.NewLine);
            Console.WriteLine(line);
        }
    }
}
