/*
 * Each test points WINTAB32_PACKETS at a temp file of packet lines, or unsets it, and shows a
 * WintabInterface1 on a form. It then checks the pressure read by packet serial, the private
 * context handle, and the control's behaviour after disposal and an icon click.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using WintabInterface;
using Xunit;

namespace WintabInterface.Tests
{
	/// <summary>
	/// One class, since every test sets the process-wide WINTAB32_PACKETS that the driver
	/// stand-in reads its pen from.
	/// </summary>
	public class WintabInterfaceTests
	{
		static Form ShowHost(WintabInterface1 tablet, string packets)
		{
			// A null path unsets the variable, which gives the no-tablet case.
			string path = null;
			if (packets != null)
			{
				path = Path.Combine(Path.GetTempPath(), "wintab32-packets.txt");
				File.WriteAllText(path, packets);
			}
			Environment.SetEnvironmentVariable("WINTAB32_PACKETS", path);
			Form form = new Form();
			form.Controls.Add(tablet);
			form.Show();
			// Pumps queued window messages before the form reaches the test.
			Application.DoEvents();
			return form;
		}

		static IntPtr Context(WintabInterface1 tablet)
		{
			// hCtx is private, so reflection reads it.
			return (IntPtr)typeof(WintabInterface1).GetField("hCtx", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tablet);
		}

		[Fact]
		public void ShownControlReadsEachQueuedPacketsPressure()
		{
			WintabInterface1 tablet = new WintabInterface1();
			// Each line starts with the serial and ends with the pressure, so serial 3 reads 1023,
			// and unlisted serial 7 reads 0.
			using (ShowHost(tablet, "1 0 100 200 50 312\n2 1 110 210 60 640\n3 0 120 220 70 1023\n"))
			{
				Assert.Equal(312u, tablet.GetWintabEvent(1));
				Assert.Equal(0u, tablet.GetWintabEvent(7));
				Assert.Equal(1023u, tablet.GetWintabEvent(3));
			}
		}

		[Fact]
		public void WithNoTabletTheContextStaysClosed()
		{
			WintabInterface1 tablet = new WintabInterface1();
			using (ShowHost(tablet, null))
			{
				Assert.Equal(IntPtr.Zero, Context(tablet));
				Assert.Equal(0u, tablet.GetWintabEvent(1));
			}
		}

		[Fact]
		public void DisposedControlNoLongerReadsPackets()
		{
			WintabInterface1 tablet = new WintabInterface1();
			using (ShowHost(tablet, "1 0 100 200 0 312\n"))
			{
				Assert.NotEqual(IntPtr.Zero, Context(tablet));
				tablet.Dispose();
				Assert.Equal(0u, tablet.GetWintabEvent(1));
			}
		}

		[Fact]
		public void ClickOnTheIconWithAnOpenContextThrowsNothing()
		{
			WintabInterface1 tablet = new WintabInterface1();
			using (ShowHost(tablet, "1 0 100 200 0 312\n"))
			{
				Assert.NotEqual(IntPtr.Zero, Context(tablet));
				Control icon = tablet.Controls["pictureBox1"];
				// OnClick is protected, so reflection raises Click on the icon.
				typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(icon, new object[] { EventArgs.Empty });
			}
		}
	}
}
