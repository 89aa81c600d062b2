using System;
using System.Windows.Forms;
using WintabInterface;

namespace Example
{
	/// <summary>
	/// A host form for the tablet control: once shown, it prints the pen pressure of each packet
	/// serial given on the command line and closes; given none, it stays open.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			Form form = new Form();
			WintabInterface1 tablet = new WintabInterface1();
			form.Controls.Add(tablet);
			form.Shown += delegate
			{
				foreach (string serial in args)
				{
					Console.WriteLine(serial + ": " + tablet.GetWintabEvent(uint.Parse(serial)));
				}
				if (args.Length > 0)
				{
					form.Close();
				}
			};
			Application.Run(form);
		}
	}
}
