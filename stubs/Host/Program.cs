// Stand-in for the browser: a console host that reads one command a line and prints the top window.
using System;
using System.Globalization;
using System.Threading;
using Welririx.UI.Web;

namespace Welririx.Host
{
	public static class Program
	{
		public static void Main()
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			var container = new AppletContainer();
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
				if (line.Trim().Length == 0) continue;
				Console.WriteLine("> " + line.Trim());
				Console.Write(container.Execute(line));
			}
		}
	}
}
