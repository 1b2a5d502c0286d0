/*
 * Drives the view end to end, one job per test. Each test builds a fresh temporary controller
 * folder with ControllerDisk, which sets CONTROLLER_DIR so that the stub Controller reads that
 * folder. It writes seams with WdmFile, opens the view in a window and works the view's private
 * controls, reached through reflection by Ui.Get, as a user would. Because the folder is chosen
 * through the process environment, a view must be opened after its own disk is built. Assertions
 * check both the controls and the files the view leaves in HOME and local.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GTPUFolderBrowserDialog = ABB.Robotics.Tps.Windows.Forms.GTPUFolderBrowserDialog;
using GTPUMessageBox = ABB.Robotics.Tps.Windows.Forms.GTPUMessageBox;
using Steema.TeeChart.Pocket;
using Xunit;

namespace TpsViewWDMAnalyst.Tests
{
	/// <summary>Each job of the view, driven through its own controls on a controller folder of the test's.</summary>
	public class ViewTests
	{
		/// <summary>
		/// Private field names of the four WDMGraph controls, in channel order: index c is the
		/// chart for channel c, whose mean WdmFile.Mean(c) is 10(c+1).
		/// </summary>
		static readonly string[] Graphs = { "chartVoltage", "chartCurrent", "chartAux_1", "chartAux_2" };

		/// <summary>
		/// Goes two levels deep by reflection, first to the WDMGraph on the view and then to its
		/// TChart, so a renamed field makes the lookup throw rather than an assertion fail.
		/// </summary>
		static TChart Chart(TpsViewWDMAnalyst view, string graph)
		{
			return Ui.Get<TChart>(Ui.Get<WDMGraph>(view, graph), "chart");
		}

		static ComboBox Seams(TpsViewWDMAnalyst view)
		{
			return Ui.Get<ComboBox>(view, "comboBoxSeamSelect");
		}

		static ToolStripMenuItem Menu(TpsViewWDMAnalyst view, string name)
		{
			return Ui.Get<ToolStripMenuItem>(view, name);
		}

		/// <summary>
		/// Joins with "|" the text of every label in any GTPUMessageBox now in the view's control
		/// tree; a box is removed from its parent when one of its buttons closes it, so an empty
		/// string means no box is shown.
		/// </summary>
		static string Shown(TpsViewWDMAnalyst view)
		{
			return string.Join("|", Ui.All(view).OfType<GTPUMessageBox>().SelectMany(Ui.All).OfType<Label>().Select(l => l.Text));
		}

		[Fact]
		public void StartListsTasksAndSeamsAndDrawsTheStoredSeam()
		{
			using (ControllerDisk disk = new ControllerDisk())
			{
				disk.Seam("T_ROB1", "SeamA", 40);
				// SeamB gets a signature file but no result file.
				disk.Seam("T_ROB1", "SeamB", 30, results: false);
				// The settings lines are task, seam and bottom axis maximum in samples, as the
				// last test shows with 30 and 10.
				File.WriteAllText(disk.Path("local/WDM_Settings.dat"), "T_ROB1\nSeamA\n30\n");
				TpsViewWDMAnalyst view = disk.Open();

				Assert.Equal(new[] { "T_ROB1", "T_ROB2" }, Ui.Items(Ui.Get<ComboBox>(view, "comboBoxTaskSelect")));
				Assert.Equal(new[] { "SeamA", "SeamB" }, Ui.Items(Seams(view)));
				Assert.Equal("SeamA", Seams(view).SelectedItem);
				// Series 0 holds one measurement point per sample, coloured by band: sample 0 is
				// green, sample 1 (1 mod 5 = 1) is orange, and sample 3 (3 mod 7 = 3) is red.
				Assert.Equal(Enumerable.Range(0, 40).Select(WdmFile.Band), Chart(view, "chartVoltage").Series[0].Colors);
			}
		}

		[Fact]
		public void ChoosingATaskListsItsSeamsAndReadsItsEnableState()
		{
			using (ControllerDisk disk = new ControllerDisk())
			{
				// WDM_Enabled element n, counted from 1, belongs to the task whose nLoctaskID is
				// n, so T_ROB1 starts disabled and T_ROB2 enabled.
				File.WriteAllText(disk.Path("rapid.txt"), "T_ROB1/#SYS/nLoctaskID=1\nT_ROB2/#SYS/nLoctaskID=2\nT_ROB3/#SYS/nLoctaskID=3\nWDM_Enabled=FALSE,TRUE,FALSE,FALSE\n");
				disk.Seam("T_ROB1", "SeamA", 10);
				disk.Seam("T_ROB2", "SeamC", 10);
				TpsViewWDMAnalyst view = disk.Open();
				ComboBox tasks = Ui.Get<ComboBox>(view, "comboBoxTaskSelect");
				Assert.Equal("Disabled", Menu(view, "menuEnable").Text);

				tasks.SelectedIndex = 1;
				Assert.Equal(new[] { "SeamC" }, Ui.Items(Seams(view)));
				Assert.Equal("Enabled", Menu(view, "menuEnable").Text);

				// T_ROB3 has no HOME/WDM/T_ROB3 folder, so its seam list is empty and every chart
				// loses its series.
				tasks.SelectedIndex = 2;
				Assert.Empty(Seams(view).Items);
				Assert.All(Graphs, graph => Assert.Empty(Chart(view, graph).Series));
			}
		}

		[Fact]
		public void ChoosingASeamDownloadsItAndDrawsAllFourCharts()
		{
			using (ControllerDisk disk = new ControllerDisk())
			{
				disk.Seam("T_ROB1", "SeamA", 40);
				disk.Seam("T_ROB1", "SeamB", 10);
				TpsViewWDMAnalyst view = disk.Open();
				// Selecting the seam copies both of its files into local/WDM.
				Seams(view).SelectedIndex = 0;

				Assert.True(File.Exists(disk.Path("local/WDM/Sig_SeamA.wdm")));
				Assert.True(File.Exists(disk.Path("local/WDM/Res_SeamA.wdm")));
				for (int channel = 0; channel < 4; channel++)
				{
					TChart chart = Chart(view, Graphs[channel]);
					float mean = WdmFile.Mean(channel);
					Assert.All(chart.Series, series => Assert.Equal(40, series.Count));
					// Offset(1) is 1.5 because 1 mod 5 is 1, so channel 0 expects 10 + 1.5 = 11.5
					// at point 1; the 4 is the number of decimal places compared.
					Assert.Equal(mean + WdmFile.Offset(1), chart.Series[0].YValues[1], 4);
					// Series 1 to 5 carry the signature's mean, minor upper, minor lower, major
					// upper and major lower values; the 0.5 that follows the mean in each
					// signature point is not drawn.
					Assert.Equal(new double[] { mean, mean + 1, mean - 1, mean + 2, mean - 2 }, chart.Series.Skip(1).Select(series => series.YValues[0]));
				}

				// AxisMax is 30: the axis ends at the 31st sample, and a drag to the left scrolls on.
				Axis bottom = Chart(view, "chartVoltage").Axes.Bottom;
				// 31 × Step = 62 axis units.
				Assert.Equal(31 * WdmFile.Step, bottom.Maximum);
				// OnMouseDown and OnMouseUp are protected on Control, so the drag is raised by
				// reflection: pressing at x 300 and releasing at x 200 moves the pointer 100
				// pixels to the left.
				MethodInfo mouse = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
				mouse.Invoke(Chart(view, "chartVoltage"), new object[] { new MouseEventArgs(MouseButtons.Left, 1, 300, 50, 0) });
				mouse = typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance);
				mouse.Invoke(Chart(view, "chartVoltage"), new object[] { new MouseEventArgs(MouseButtons.Left, 1, 200, 50, 0) });
				// After the drag the minimum is positive, and the shown width stays at 31 steps to
				// four decimal places.
				Assert.True(bottom.Minimum > 0);
				Assert.Equal(31 * WdmFile.Step, bottom.Maximum - bottom.Minimum, 4);
			}
		}

		[Fact]
		public void RefreshListsASeamAddedSince()
		{
			using (ControllerDisk disk = new ControllerDisk())
			{
				disk.Seam("T_ROB1", "SeamA", 10);
				TpsViewWDMAnalyst view = disk.Open();
				// This seam is written after the view has listed the folder, so only the refresh
				// can make it appear.
				disk.Seam("T_ROB1", "SeamB", 10);

				Ui.Get<Button>(view, "btnRefresh").PerformClick();
				Assert.Equal(new[] { "SeamA", "SeamB" }, Ui.Items(Seams(view)));
			}
		}

		[Fact]
		public void DetailsShowTheSeamAndMoreShowsTheSelectedTabsSettings()
		{
			using (ControllerDisk disk = new ControllerDisk())
			{
				disk.Seam("T_ROB1", "SeamA", 40);
				TpsViewWDMAnalyst view = disk.Open();
				Ui.Get<TabControl>(view, "tabControl1").SelectedTab = Ui.Get<TabPage>(view, "tabPage2");

				Ui.Get<Button>(view, "btnDetails").PerformClick();
				// Seam length is samples × Step, 40 × 2 = 80 mm, and cycles learned is the first
				// float of the settings record, 5.
				Assert.Contains("Seam name: SeamA\n\nNumber of samples: 40\nCycles learned: 5\nSeam length: 80 mm", Shown(view));
				Ui.Press(view, "More");
				// tabPage2 is channel 1, so WdmFile.Settings gives 10 × 1 + 1 = 11, then 12, 13
				// and a flatness of 14; the quality of 90 is one value for all channels.
				Assert.Contains("Minor filter: 11\nMinor allow: 12\nMajor allow: 13\nFlatness: 14%\nQuality: 90%", Shown(view));
				Ui.Press(view, "Close");
				// Close removes the box, leaving no label to find.
				Assert.Equal("", Shown(view));
			}
		}

		[Fact]
		public void RelearnRemovesTheSeamOnlyOnOk()
		{
			using (ControllerDisk disk = new ControllerDisk())
			{
				disk.Seam("T_ROB1", "SeamA", 10);
				disk.Seam("T_ROB1", "SeamB", 10);
				TpsViewWDMAnalyst view = disk.Open();

				// Without a settings file, the view acts on SeamB, the second seam.
				Menu(view, "menuRelearn").PerformClick();
				Ui.Press(view, "Cancel");
				Assert.True(File.Exists(disk.Path("HOME/WDM/T_ROB1/Sig_SeamB.wdm")));

				Menu(view, "menuRelearn").PerformClick();
				Ui.Press(view, "OK");
				// OK removes both the signature and the result file from HOME and drops the seam
				// from the list.
				Assert.False(File.Exists(disk.Path("HOME/WDM/T_ROB1/Sig_SeamB.wdm")));
				Assert.False(File.Exists(disk.Path("HOME/WDM/T_ROB1/Res_SeamB.wdm")));
				Assert.Equal(new[] { "SeamA" }, Ui.Items(Seams(view)));
			}
		}

		[Fact]
		public void ArchiveCopiesTheSeamToTheChosenFolderOnlyOnOk()
		{
			using (ControllerDisk disk = new ControllerDisk())
			{
				disk.Seam("T_ROB1", "SeamA", 10);
				string archive = Directory.CreateDirectory(disk.Path("HOME/Archive")).FullName;
				TpsViewWDMAnalyst view = disk.Open();
				// The browser is one private instance held by the view, so the test can fill in
				// its path between the menu opening it and a button closing it.
				GTPUFolderBrowserDialog browser = Ui.Get<GTPUFolderBrowserDialog>(view, "gtpuFolderBrowserArchive");

				Menu(view, "menuArchive").PerformClick();
				browser.SelectedPath = archive;
				Ui.Press(view, "Cancel");
				Assert.Empty(Directory.GetFiles(archive));

				Menu(view, "menuArchive").PerformClick();
				browser.SelectedPath = archive;
				Ui.Press(view, "OK");
				// Sorted by name, Res_ comes before Sig_.
				Assert.Equal(new[] { "Res_SeamA.wdm", "Sig_SeamA.wdm" }, Directory.GetFiles(archive).Select(Path.GetFileName).OrderBy(name => name));
			}
		}

		[Fact]
		public void EnableFlipsTheTasksElementOfWdmEnabled()
		{
			using (ControllerDisk disk = new ControllerDisk())
			{
				TpsViewWDMAnalyst view = disk.Open();
				// Index 1 is T_ROB2, whose nLoctaskID is 2, so each press flips the second element
				// of WDM_Enabled and leaves the first at TRUE.
				Ui.Get<ComboBox>(view, "comboBoxTaskSelect").SelectedIndex = 1;

				Menu(view, "menuEnable").PerformClick();
				Assert.Contains("WDM_Enabled=TRUE,TRUE,FALSE,FALSE", File.ReadAllLines(disk.Path("rapid.txt")));
				Assert.Equal("Enabled", Menu(view, "menuEnable").Text);
				Menu(view, "menuEnable").PerformClick();
				Assert.Contains("WDM_Enabled=TRUE,FALSE,FALSE,FALSE", File.ReadAllLines(disk.Path("rapid.txt")));
				Assert.Equal("Disabled", Menu(view, "menuEnable").Text);
			}
		}

		[Fact]
		public void GrantsDecideWhichMenuItemsAreEnabled()
		{
			// The columns are Enable, Relearn, Archive and File: BackupController alone enables
			// Archive and File, EditRapidModule alone enables Enable, Relearn and File, and no
			// grant at all enables none of them.
			Assert.Equal(new[] { false, false, true, true }, MenuState("BackupController"));
			Assert.Equal(new[] { true, true, false, true }, MenuState("EditRapidModule"));
			Assert.Equal(new[] { false, false, false, false }, MenuState(""));
		}

		static bool[] MenuState(string grants)
		{
			using (ControllerDisk disk = new ControllerDisk(grants))
			{
				TpsViewWDMAnalyst view = disk.Open();
				// The values are read before the using block ends, because the disk's Dispose
				// disposes the window and deletes the folder.
				return new[] { "menuEnable", "menuRelearn", "menuArchive", "menuFile" }.Select(name => Menu(view, name).Enabled).ToArray();
			}
		}

		[Fact]
		public void SettingsAreSavedOnDisposeAndADamagedFileGivesTheDefaults()
		{
			using (ControllerDisk disk = new ControllerDisk())
			{
				disk.Seam("T_ROB1", "SeamA", 40);
				disk.Seam("T_ROB1", "SeamB", 40);
				string settings = disk.Path("local/WDM_Settings.dat");
				TpsViewWDMAnalyst view = disk.Open();
				Seams(view).SelectedIndex = 0;
				// Disposing the window disposes the view, which writes task, seam and 30, the axis
				// maximum used when the file gives none.
				view.FindForm().Dispose();
				Assert.Equal(new[] { "T_ROB1", "SeamA", "30" }, File.ReadAllLines(settings));

				// An axis maximum of 10 makes the bottom axis end at 11 × Step = 22.
				File.WriteAllLines(settings, new[] { "T_ROB1", "SeamA", "10" });
				view = disk.Open();
				Assert.Equal("SeamA", Seams(view).SelectedItem);
				Assert.Equal(11 * WdmFile.Step, Chart(view, "chartVoltage").Axes.Bottom.Maximum);
				view.FindForm().Dispose();

				// This two-line file, which names T_ROB2, is not used at all: the task, seam and
				// axis fall back to T_ROB1, SeamB and the 31-step range.
				File.WriteAllLines(settings, new[] { "T_ROB2", "SeamA" });
				view = disk.Open();
				Assert.Equal("T_ROB1", Ui.Get<ComboBox>(view, "comboBoxTaskSelect").SelectedItem);
				Assert.Equal("SeamB", Seams(view).SelectedItem);
				Assert.Equal(31 * WdmFile.Step, Chart(view, "chartVoltage").Axes.Bottom.Maximum);
			}
		}
	}
}
