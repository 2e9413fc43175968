// Stand-in for wyUpdate.exe, the updater DataScanner starts at launch: another program, not
// rebuilt. "/quickcheck /justcheck /noerr" exits with the code its setting QuickCheckExitCode
// gives (0 no update, 2 updates available); "/skipinfo" (install) has nothing to install and
// exits 0.
using System;
using System.Configuration;
using System.Linq;

namespace wyUpdate
{
	static class Updater
	{
		static int Main(string[] args)
		{
			if (args.Contains("/quickcheck"))
				return int.Parse(ConfigurationManager.AppSettings["QuickCheckExitCode"] ?? "0");
			Console.WriteLine("wyUpdate stand-in: nothing to install.");
			return 0;
		}
	}
}
