using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace TpsViewWDMAnalyst.Tests
{
	/// <summary>A controller folder for one test (HOME, local, rapid.txt, grants.txt), and the view opened on it as the host opens it.</summary>
	class ControllerDisk : IDisposable
	{
		public readonly string Root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "wdm-" + Guid.NewGuid().ToString("N"));

		public ControllerDisk(string grants = "LoadRapidProgram\nEditRapidModule\nBackupController")
		{
			Directory.CreateDirectory(Path("local"));
			File.WriteAllText(Path("rapid.txt"), "T_ROB1/#SYS/nLoctaskID=1\nT_ROB2/#SYS/nLoctaskID=2\nWDM_Enabled=TRUE,FALSE,FALSE,FALSE\n");
			File.WriteAllText(Path("grants.txt"), grants);
			Environment.SetEnvironmentVariable("CONTROLLER_DIR", Root);
		}

		public string Path(string relative)
		{
			return System.IO.Path.Combine(Root, relative);
		}

		public void Seam(string task, string seam, int samples, bool results = true)
		{
			string folder = Directory.CreateDirectory(Path("HOME/WDM/" + task)).FullName;
			WdmFile.WriteSeam(folder, seam, samples, results);
		}

		private readonly List<Form> windows = new List<Form>();

		public TpsViewWDMAnalyst Open()
		{
			TpsViewWDMAnalyst view = new TpsViewWDMAnalyst();
			Form window = new Form();
			window.ClientSize = view.Size;
			window.Controls.Add(view);
			window.Show();
			windows.Add(window);
			return view;
		}

		public void Dispose()
		{
			windows.ForEach(window => window.Dispose());
			Directory.Delete(Root, true);
		}
	}

	static class Ui
	{
		public static T Get<T>(object owner, string field)
		{
			return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		public static IEnumerable<Control> All(Control root)
		{
			return root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
		}

		/// <summary>Presses the button of that text in whatever is shown on top of the view.</summary>
		public static void Press(Control view, string text)
		{
			All(view).OfType<System.Windows.Forms.Button>().Single(b => b.Text == text).PerformClick();
		}

		public static string[] Items(ComboBox box)
		{
			return box.Items.Cast<object>().Select(i => i.ToString()).ToArray();
		}
	}

	/// <summary>Writes .wdm records: a zero-terminated type name in 16 bytes, 19 skipped bytes, float payload, one trailing byte.</summary>
	static class WdmFile
	{
		public const float Step = 2f;

		public static byte[] Record(string type, params float[] payload)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			byte[] name = new byte[16];
			Encoding.ASCII.GetBytes(type).CopyTo(name, 0);
			writer.Write(name);
			writer.Write(new byte[19]);
			foreach (float value in payload)
				writer.Write(value);
			writer.Write((byte)1);
			return stream.ToArray();
		}

		/// <summary>learn_cycles 5, quality 90; channel c has minor_filter 10c+1, minor_allow 10c+2, major_allow 10c+3, flatness 10c+4.</summary>
		public static byte[] Settings()
		{
			return Record("wdm_settings", new float[] { 5, 90 }.Concat(Enumerable.Range(0, 4).SelectMany(c => new float[] { 10 * c + 1, 10 * c + 2, 10 * c + 3, 10 * c + 4 })).ToArray());
		}

		/// <summary>Channel c has mean 10(c+1), minor band +-1, major band +-2.</summary>
		public static byte[] SignaturePoint()
		{
			return Record("wdm_sig_data", Head().Concat(Enumerable.Range(0, 4).SelectMany(c => new float[] { Mean(c), 0.5f, Mean(c) + 1, Mean(c) - 1, Mean(c) + 2, Mean(c) - 2 })).ToArray());
		}

		public static byte[] Measurement(int sample)
		{
			return Record("wdm_meas", Head().Concat(Enumerable.Range(0, 4).Select(c => Mean(c) + Offset(sample))).ToArray());
		}

		/// <summary>Every seventh sample from the fourth breaks the major band, every fifth from the second only the minor one.</summary>
		public static float Offset(int sample)
		{
			return sample % 7 == 3 ? 3f : sample % 5 == 1 ? 1.5f : 0.2f;
		}

		public static Color Band(int sample)
		{
			return sample % 7 == 3 ? Color.Red : sample % 5 == 1 ? Color.Orange : Color.Green;
		}

		public static float Mean(int channel)
		{
			return 10 * (channel + 1);
		}

		private static float[] Head()
		{
			return new float[] { Step, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0 };
		}

		public static void WriteSeam(string folder, string seam, int samples, bool results)
		{
			File.WriteAllBytes(System.IO.Path.Combine(folder, "Sig_" + seam + ".wdm"), Settings().Concat(Enumerable.Range(0, samples).SelectMany(i => SignaturePoint())).ToArray());
			if (results)
				File.WriteAllBytes(System.IO.Path.Combine(folder, "Res_" + seam + ".wdm"), Enumerable.Range(0, samples).SelectMany(Measurement).ToArray());
		}
	}
}
