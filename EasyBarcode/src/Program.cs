using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace EasyBarcode
{
	static class Program
	{
		/// <summary>
		/// EasyBarcode.exe ISBN10 ISBN13 [PRICE]: validates the license (a trial offers the register
		/// dialog first), then shows the ISBN label.
		/// </summary>
		[STAThread]
		static int Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.Error.WriteLine("usage: EasyBarcode.exe ISBN10 ISBN13 [PRICE]");
				return 2;
			}

			RegisteredComp comp;
			try
			{
				comp = new RegisteredComp();
			}
			catch (LicenseException e)
			{
				MessageBox.Show(e.Message, "EasyBarcode");
				return 1;
			}

			if (comp._trial)
			{
				using (RegForm form = new RegForm(comp.License.LicenseData))
				{
					if (form.ShowDialog() == DialogResult.Yes)
						comp.License.LicenseData.SerialNumber = form.SerialNumber;
				}
			}

			using (ReportLabel report = new ReportLabel())
			{
				report.ISBN = args[0];
				report.ISBN13 = args[1];
				if (args.Length > 2)
					report.Price = args[2];
				else
					report.ShowPrice = false;
				report.ShowPreviewDialog();
			}
			return 0;
		}
	}
}
