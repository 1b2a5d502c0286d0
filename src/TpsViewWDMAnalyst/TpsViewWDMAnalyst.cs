/*
 * Shows weld signature data stored on a robot controller as four charts (voltage, current, aux_1,
 * aux_2), and lets the user archive or relearn a seam and switch monitoring on or off for each
 * task. At startup the view builds the charts, connects to the controller, reads the saved
 * settings and lists each T_ROB1..T_ROB4 task that has a system module. Choosing a task lists the
 * Sig_*.wdm files under HOME/WDM/<task>. Choosing a seam copies that signature and its Res_ file
 * into a local WDM folder, parses them into one shared point set and draws all four charts from
 * it. appSettings keeps the chosen task and seam and is saved on dispose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using System.IO;
using System.Text;
using System.Reflection;

using ABB.Robotics;
using ABB.Robotics.Taf.Base;
using ABB.Robotics.Controllers;
using ABB.Robotics.Controllers.FileSystemDomain;
using ABB.Robotics.Controllers.RapidDomain;

using ABB.Robotics.Tps.Taf;

using ABB.Robotics.Tps.Resources;

using WDM_Data_Converter;

using TpsMessageBox = ABB.Robotics.Tps.Windows.Forms.GTPUMessageBox;
using TpsMessageBoxEventHandler = ABB.Robotics.Tps.Windows.Forms.MessageBoxEventHandler;
using MessageBoxEventArgs = ABB.Robotics.Tps.Windows.Forms.MessageBoxEventArgs;

namespace TpsViewWDMAnalyst
{
	/// <summary>
	/// Registers the view on the FlexPendant start panel and as a TAF view; the names given here
	/// must match this assembly and class name for the panel to load it.
	/// </summary>
	[ TacStartPanelInfo("WDM Analyst", "TpsViewWDMAnalyst.dll",
		 "TpsViewWDMAnalyst.TpsViewWDMAnalyst",
		 ImagePath="tpuWDMAnalyst.png",
		 ItemTag=TacStartPanelItemTag.StartPanel)  ]
	[ ABB.Robotics.Taf.Base.TacAttribute(TacContainerType.View, "WDM Analyst", "tpuWDMAnalyst.png")]
	public class TpsViewWDMAnalyst : ABB.Robotics.Tps.Windows.Forms.TpsForm, ITpsViewSetup, ITpsViewActivation
	{
		private ABB.Robotics.Tps.Windows.Forms.MenuItem menuFile;
		private ABB.Robotics.Tps.Windows.Forms.MenuItem menuArchive;
		private ABB.Robotics.Tps.Windows.Forms.MenuItem menuRelearn;
		private ABB.Robotics.Tps.Windows.Forms.ComboBox comboBoxTaskSelect;
		private ABB.Robotics.Tps.Windows.Forms.TabControl tabControl1;
		private ABB.Robotics.Tps.Windows.Forms.TabPage tabPage1;
		private ABB.Robotics.Tps.Windows.Forms.ComboBox comboBoxSeamSelect;
		private ABB.Robotics.Tps.Windows.Forms.TabPage tabPage4;
		private ABB.Robotics.Tps.Windows.Forms.TabPage tabPage3;
		private ABB.Robotics.Tps.Windows.Forms.TabPage tabPage2;
		private ABB.Robotics.Tps.Windows.Forms.CommandBar cmdBar1;

		/// <summary>
		/// Base name of the localized string table; every visible text and every button caption
		/// compared in the message box callbacks comes from it.
		/// </summary>
		private const string resourceName    = "TpsViewWDMAnalyst.strings";

		/// <summary>
		/// Loads texts from a separate satellite assembly, so the button captions and the tab names
		/// matched in Details1Closed follow the active language.
		/// </summary>
		TpsResourceManager resourceManager = new TpsResourceManager(resourceName , TafAssembly.Load("TpsViewWDMAnalystTexts.dll"));


		Controller controller = null;

		/// <summary>
		/// Controller HOME path, read once at connect; every remote listing is built from it.
		/// </summary>
		string directoryHOME = "";
		/// <summary>
		/// Sig_*.wdm listing of the current task folder, refreshed by UpdateSeamComboBox and then
		/// searched by CopyToLocal, the relearn callback and Archive to find the file behind the
		/// selected seam name.
		/// </summary>
		ControllerFileSystemInfo [] SignatureFileInfo;
		/// <summary>
		/// Res_*.wdm listing of the same folder; CopyToLocal pairs a results file with a signature
		/// when its name equals the signature name with Sig_ replaced by Res_.
		/// </summary>
		ControllerFileSystemInfo [] ResultsFileInfo;

		/// <summary>
		/// One chart per tab; RefreshCharts fills or clears all four together from the same point
		/// set.
		/// </summary>
		WDMGraph chartVoltage = null;
		WDMGraph chartCurrent = null;
		WDMGraph chartAux_1 = null;
		WDMGraph chartAux_2 = null;

	    /// <summary>
	    /// Shared point set of the selected seam: CopyToLocal refills it, and the charts, details,
	    /// relearn and archive actions all check its Count before acting.
	    /// </summary>
	    WDM_Signature_Points wdmSignaturePoints = new WDM_Signature_Points();

		
		private ABB.Robotics.Tps.Windows.Forms.Button btnDetails;
		private ABB.Robotics.Tps.Windows.Forms.Button btnRefresh;
		private ABB.Robotics.Tps.Windows.Forms.GTPUFolderBrowserDialog gtpuFolderBrowserArchive;
		private ABB.Robotics.Tps.Windows.Forms.MenuItem menuEnable;

		/// <summary>
		/// Selected task and seam, loaded from and saved to the controller's local directory; a
		/// single space as TaskName or SeamName means no valid choice.
		/// </summary>
		WdmAppSettings appSettings = null;

		#region Constructor and destructor

        /// <summary>
        /// Order matters: the charts must exist before InitConnection, because filling the seam
        /// list can clear them, and RefreshCharts needs both the charts and the connection.
        /// </summary>
        public TpsViewWDMAnalyst()
        {
            InitializeComponent();

            InitCharts();
            InitConnection();
            RefreshCharts();
            Assembly res = Assembly.GetExecutingAssembly();
            // The view icon comes from an image embedded in this assembly under the given manifest
            // name.
            Stream stream = res.GetManifestResourceStream("TpsViewWDMAnalyst.tpuWDMAnalyst.jpg");
            Icon = new Bitmap(stream);
        }

		/// <summary>
		/// Connects, caches HOME, loads the settings, empties the local WDM folder and then fills
		/// the task list, which needs all of the above.
		/// </summary>
		private void InitConnection()
		{
			//Create a new Controller object
			//and attach it to a phisical controller
			controller = new Controller();

			directoryHOME = controller.FileSystem.GetEnvironmentVariableValue("HOME");

			appSettings = WDM_Settings.ReadSettings(controller.FileSystem.LocalDirectory);

			ClearTempDir();
			InitTaskComboBox();
		}

		/// <summary>
		/// Sets the menus from the current user's grants: Enable and Relearn need either the
		/// load-program or the edit-module grant, Archive needs the backup grant, and File is
		/// enabled when either of its subitems is.
		/// </summary>
		private void CheckUAS()
		{
			if (controller != null)
			{
				if (controller.AuthorizationSystem.CheckDemandGrant(Grant.LoadRapidProgram) ||
					controller.AuthorizationSystem.CheckDemandGrant(Grant.EditRapidModule))
				{
					menuEnable.Enabled = true;
					menuRelearn.Enabled = true;
				}
				else
				{
					menuEnable.Enabled = false;
					menuRelearn.Enabled = false;
				}

				if (controller.AuthorizationSystem.CheckDemandGrant(Grant.BackupController))
				{
					menuArchive.Enabled = true;
				}
				else
				{
					menuArchive.Enabled = false;
				}

				menuFile.Enabled = menuArchive.Enabled || menuRelearn.Enabled;
			}
		}

		/// <summary>
		/// Rebuilds the task list from the controller and selects the saved task if it is present,
		/// otherwise the first one.
		/// </summary>
		private void InitTaskComboBox()
		{
			// Both handlers are detached while the lists are rebuilt, so clearing and setting
			// SelectedIndex here does not call back into UpdateSeamComboBox and RefreshCharts
			// halfway through.
			comboBoxTaskSelect.SelectedIndexChanged -= new EventHandler(comboBoxTaskSelect_SelectedIndexChanged);
			comboBoxSeamSelect.SelectedIndexChanged -= new EventHandler(comboBoxSeamSelect_SelectedIndexChanged);

			comboBoxTaskSelect.Items.Clear();
			
			try
			{
				// GetWeldingRobotIndex and later remote calls use relative paths, so the remote
				// directory is reset to HOME first.
				controller.FileSystem.RemoteDirectory = directoryHOME;
				//Get all tasks
				if (GetWeldingRobotIndex("T_ROB1") > 0) comboBoxTaskSelect.Items.Add("T_ROB1");
				if (GetWeldingRobotIndex("T_ROB2") > 0) comboBoxTaskSelect.Items.Add("T_ROB2");
				if (GetWeldingRobotIndex("T_ROB3") > 0) comboBoxTaskSelect.Items.Add("T_ROB3");
				if (GetWeldingRobotIndex("T_ROB4") > 0) comboBoxTaskSelect.Items.Add("T_ROB4");


				if (comboBoxTaskSelect.Items.Count > 0)
				{
					for (int i = 0; i < comboBoxTaskSelect.Items.Count;i++)
					{
						// The loop has no break, so if the same name appeared twice the last match
						// would win.
						if (comboBoxTaskSelect.Items[i].ToString()==appSettings.TaskName)
						{
							comboBoxTaskSelect.SelectedIndex=i;
						}
					}
					if (comboBoxTaskSelect.SelectedIndex < 0)
					{
						comboBoxTaskSelect.SelectedIndex = 0;
					}
					UpdateSeamComboBox(comboBoxTaskSelect.Items[comboBoxTaskSelect.SelectedIndex].ToString());
				}
				else
				{
					comboBoxTaskSelect.Items.Clear();
				}

				// With no tasks found, SelectedItem is null, so this line throws and the catch
				// below shows a single Error entry and sets TaskName to one space.
				appSettings.TaskName = comboBoxTaskSelect.SelectedItem.ToString();

			}
			catch
			{
				comboBoxTaskSelect.Items.Clear();
				comboBoxTaskSelect.Items.Add(resourceManager.GetString("Error"));
				comboBoxTaskSelect.SelectedIndex = 0;

				// One space marks an invalid task; GetEnabledState and SetEnabledState check for a
				// length above 1 and so skip RAPID access.
				appSettings.TaskName = " ";
			}
			comboBoxTaskSelect.SelectedIndexChanged += new EventHandler(comboBoxTaskSelect_SelectedIndexChanged);
			comboBoxSeamSelect.SelectedIndexChanged += new EventHandler(comboBoxSeamSelect_SelectedIndexChanged);

			// The Enable caption is read back from the controller each time the task list is
			// rebuilt.
			if (GetEnabledState())
			{
				menuEnable.Text = resourceManager.GetString("Enabled");
			}
			else
			{
				menuEnable.Text = resourceManager.GetString("Disabled");
			}
		}

		/// <summary>
		/// Lists the seams of one task from its HOME/WDM/&lt;task&gt; folder and picks the saved
		/// seam, or else the last one listed.
		/// </summary>
		private void UpdateSeamComboBox(string task)
		{
			if (task.Length > 0)
			{
				try
				{
					comboBoxSeamSelect.Items.Clear();
					controller.FileSystem.RemoteDirectory = directoryHOME + "/WDM/" + task;

					SignatureFileInfo = controller.FileSystem.GetFilesAndDirectories("Sig_*.wdm");
					ResultsFileInfo = controller.FileSystem.GetFilesAndDirectories("Res_*.wdm");

					foreach (ControllerFileSystemInfo s in SignatureFileInfo)
					{
						// A seam name is the file name without the 4-character Sig_ prefix and the
						// 4-character .wdm suffix; for example Sig_Seam1.wdm (13 characters) gives
						// Substring(4, 5) = Seam1. Names of 8 characters or fewer have no seam
						// part and are skipped.
						if ((s is ControllerFileInfo) && (s.Name.Length > 8))
						{
							comboBoxSeamSelect.Items.Add(s.Name.Substring(4, s.Name.Length - 8));
						}
					}

					if (comboBoxSeamSelect.Items.Count > 0)
					{
						// Both branches first select the last entry; a saved name only overrides
						// that when it matches an entry exactly.
						if (appSettings.SeamName == " ")
						{
							comboBoxSeamSelect.SelectedIndex = comboBoxSeamSelect.Items.Count - 1; 
						}
						else
						{
							comboBoxSeamSelect.SelectedIndex = comboBoxSeamSelect.Items.Count - 1; 
							for (int i = 0; i < comboBoxSeamSelect.Items.Count;i++)
							{
								if (appSettings.SeamName == comboBoxSeamSelect.Items[i].ToString())
								{
									comboBoxSeamSelect.SelectedIndex = i;
								}
							}
						}
					}
					else
					{
						// With no signatures, the charts are cleared so data from the previous
						// task is not left on screen.
						chartVoltage.ClearChart();
						chartCurrent.ClearChart();
						chartAux_1.ClearChart();
						chartAux_2.ClearChart();
					}
					// Setting SelectedIndex above has already fired the seam handler when it is
					// attached; this line writes the final choice again, and throws into the catch
					// when the list is empty.
					appSettings.SeamName = comboBoxSeamSelect.SelectedItem.ToString();
				}
				catch(Exception)
				{
					comboBoxSeamSelect.Items.Clear();
					appSettings.SeamName = " ";
					chartVoltage.ClearChart();
					chartCurrent.ClearChart();
					chartAux_1.ClearChart();
					chartAux_2.ClearChart();
				}
			}
		}

		/// <summary>
		/// Each chart is built with its channel name, has the same size and position, and sits on
		/// its own tab page.
		/// </summary>
		private void InitCharts()
		{
			//voltage chart
			chartVoltage = new WDMGraph("voltage");
			chartVoltage.Size = new Size(600, 200);
			chartVoltage.Location = new Point(8, 8);
			tabPage1.Controls.Add(chartVoltage);

			//current chart
			chartCurrent = new WDMGraph("current");
			chartCurrent.Size = new Size(600, 200);
			chartCurrent.Location = new Point(8, 8);
			tabPage2.Controls.Add(chartCurrent);

			//aux_1 chart
			chartAux_1 = new WDMGraph("aux_1");
			chartAux_1.Size = new Size(600, 200);
			chartAux_1.Location = new Point(8, 8);
			tabPage3.Controls.Add(chartAux_1);

			//aux_2 chart
			chartAux_2 = new WDMGraph("aux_2");
			chartAux_2.Size = new Size(600, 200);
			chartAux_2.Location = new Point(8, 8);
			tabPage4.Controls.Add(chartAux_2);

		}

		private void DisposeCharts()
		{
			chartVoltage.Dispose();
			chartVoltage = null;
			chartCurrent.Dispose();
			chartCurrent = null;
			chartAux_1.Dispose();
			chartAux_1 = null;
			chartAux_2.Dispose();
			chartAux_2 = null;
		}

		private void DisposeConnection()
		{
			ClearTempDir();
			if (controller != null) 
			{
				controller.Dispose();
				controller = null;
			}
		}

		/// <summary>
		/// Deletes and recreates the local WDM folder, so only files copied after this call are
		/// there.
		/// </summary>
		private void ClearTempDir()
		{
			if (controller != null)
			{
				//try catch to handle if dir does not exist...
				try
				{
					//Create the DirectoryInfo Object
					DirectoryInfo di = new DirectoryInfo(controller.FileSystem.LocalDirectory + "/WDM");
		
					//Check if the directory exist
					if (di.Exists) di.Delete(true);
					di.Create();
				}
				catch
				{
					// Any failure to delete or create the folder is shown to the user but does not
					// stop the caller.
					TpsMessageBox.Show(this, null, "ClearTempDir error", MessageBoxIcon.None, MessageBoxButtons.OK);
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(!this.IsDisposed)
			{
				if( disposing )
				{
					// Settings are saved before DisposeConnection, because their location comes
					// from the controller object that call releases.
					WDM_Settings.SaveSettings(controller.FileSystem.LocalDirectory, appSettings);
					DisposeConnection();
					DisposeCharts();
					if (wdmSignaturePoints != null) wdmSignaturePoints = null;
				}
				base.Dispose( disposing );
			}
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TpsViewWDMAnalyst));
			ABB.Robotics.DataBinding.RapidDataObject rapidData1 = new ABB.Robotics.DataBinding.RapidDataObject();
			this.cmdBar1 = new ABB.Robotics.Tps.Windows.Forms.CommandBar();
			this.menuFile = new ABB.Robotics.Tps.Windows.Forms.MenuItem();
			this.menuArchive = new ABB.Robotics.Tps.Windows.Forms.MenuItem();
			this.menuRelearn = new ABB.Robotics.Tps.Windows.Forms.MenuItem();
			this.menuEnable = new ABB.Robotics.Tps.Windows.Forms.MenuItem();
			this.comboBoxTaskSelect = new ABB.Robotics.Tps.Windows.Forms.ComboBox();
			this.tabControl1 = new ABB.Robotics.Tps.Windows.Forms.TabControl();
			this.tabPage1 = new ABB.Robotics.Tps.Windows.Forms.TabPage();
			this.tabPage2 = new ABB.Robotics.Tps.Windows.Forms.TabPage();
			this.tabPage4 = new ABB.Robotics.Tps.Windows.Forms.TabPage();
			this.tabPage3 = new ABB.Robotics.Tps.Windows.Forms.TabPage();
			this.comboBoxSeamSelect = new ABB.Robotics.Tps.Windows.Forms.ComboBox();
			this.btnDetails = new ABB.Robotics.Tps.Windows.Forms.Button();
			this.btnRefresh = new ABB.Robotics.Tps.Windows.Forms.Button();
			this.gtpuFolderBrowserArchive = new ABB.Robotics.Tps.Windows.Forms.GTPUFolderBrowserDialog();
			this.tabControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmdBar1
			// 
			this.cmdBar1.BackColor = System.Drawing.Color.Silver;
			this.cmdBar1.Font = ABB.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			this.cmdBar1.Location = new System.Drawing.Point(0, 346);
			this.cmdBar1.MenuItems.Add(this.menuFile);
			this.cmdBar1.MenuItems.Add(this.menuEnable);
			this.cmdBar1.Size = new System.Drawing.Size(640, 43);
			this.cmdBar1.TabIndex = 2;
			// 
			// menuFile
			// 
			this.menuFile.Checked = false;
			this.menuFile.DockToRight = false;
			this.menuFile.Enabled = false;
			this.menuFile.Image = null;
			this.menuFile.ImageSelected = null;
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.Add(this.menuArchive);
			this.menuFile.MenuItems.Add(this.menuRelearn);
			this.menuFile.Pressed = false;
			this.menuFile.Text = (resourceManager.GetString("File"));
			this.menuFile.Width = 128;
			// 
			// menuArchive
			// 
			this.menuArchive.Checked = false;
			this.menuArchive.DockToRight = false;
			this.menuArchive.Enabled = false;
			this.menuArchive.Image = null;
			this.menuArchive.ImageSelected = null;
			this.menuArchive.Index = 0;
			this.menuArchive.Pressed = false;
			this.menuArchive.Text = (resourceManager.GetString("Archive"));
			this.menuArchive.Width = 128;
			this.menuArchive.Click += new System.EventHandler(this.menuArchive_Click);
			// 
			// menuRelearn
			// 
			this.menuRelearn.Checked = false;
			this.menuRelearn.DockToRight = false;
			this.menuRelearn.Enabled = false;
			this.menuRelearn.Image = null;
			this.menuRelearn.ImageSelected = null;
			this.menuRelearn.Index = 1;
			this.menuRelearn.Pressed = false;
			this.menuRelearn.Text = (resourceManager.GetString("Relearn"));
			this.menuRelearn.Width = 128;
			this.menuRelearn.Click += new System.EventHandler(this.menuRelearn_Click);
			// 
			// menuEnable
			// 
			this.menuEnable.Checked = false;
			this.menuEnable.DockToRight = true;
			this.menuEnable.Enabled = false;
			this.menuEnable.Image = null;
			this.menuEnable.ImageSelected = null;
			this.menuEnable.Index = 1;
			this.menuEnable.Pressed = false;
			this.menuEnable.Text = (resourceManager.GetString("Reading"));
			this.menuEnable.Toggle = false;
			this.menuEnable.Width = 128;
			this.menuEnable.Click += new System.EventHandler(this.menuEnable_Click);
			// 
			// comboBoxTaskSelect
			// 
			this.comboBoxTaskSelect.BackColor = System.Drawing.Color.White;
			this.comboBoxTaskSelect.DroppedDown = false;
			this.comboBoxSeamSelect.Font = ABB.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			this.comboBoxTaskSelect.Location = new System.Drawing.Point(4, 32);
			this.comboBoxTaskSelect.SelectedIndex = -1;
			this.comboBoxTaskSelect.SelectedItem = null;
			this.comboBoxTaskSelect.Size = new System.Drawing.Size(150, 30);
			this.comboBoxTaskSelect.Sorted = false;
			this.comboBoxTaskSelect.TabIndex = 3;
			this.comboBoxTaskSelect.Text = resourceManager.GetString("Task_Name");
			this.comboBoxTaskSelect.SelectedIndexChanged += new System.EventHandler(this.comboBoxTaskSelect_SelectedIndexChanged);
			// 
			// tabControl1
			// 
			this.tabControl1.BackColor = System.Drawing.Color.White;
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage4);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Font = ABB.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			this.tabControl1.ImageList = null;
			this.tabControl1.Location = new System.Drawing.Point(4, 69);
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(633, 271);
			this.tabControl1.TabIndex = 5;
			this.tabControl1.TabPages.Add(this.tabPage1);
			this.tabControl1.TabPages.Add(this.tabPage2);
			this.tabControl1.TabPages.Add(this.tabPage3);
			this.tabControl1.TabPages.Add(this.tabPage4);
			// 
			// tabPage1
			// 
			this.tabPage1.BackColor = System.Drawing.Color.White;
			this.tabPage1.Font = ABB.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			this.tabPage1.ImageIndex = -1;
			this.tabPage1.Location = new System.Drawing.Point(0, 40);
			this.tabPage1.Size = new System.Drawing.Size(633, 231);
			this.tabPage1.TabIndex = 1;
			this.tabPage1.Text = resourceManager.GetString("Voltage");
			// 
			// tabPage2
			// 
			this.tabPage2.BackColor = System.Drawing.Color.White;
			this.tabPage2.Font = ABB.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			this.tabPage2.ImageIndex = -1;
			this.tabPage2.Location = new System.Drawing.Point(0, 40);
			this.tabPage2.Size = new System.Drawing.Size(633, 231);
			this.tabPage2.TabIndex = 2;
			this.tabPage2.Text = resourceManager.GetString("Current");
			// 
			// tabPage4
			// 
			this.tabPage4.BackColor = System.Drawing.Color.White;
			this.tabPage4.Font = ABB.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			this.tabPage4.ImageIndex = -1;
			this.tabPage4.Location = new System.Drawing.Point(0, 40);
			this.tabPage4.Size = new System.Drawing.Size(633, 231);
			this.tabPage4.TabIndex = 4;
			this.tabPage4.Text = resourceManager.GetString("Aux_2");
			// 
			// tabPage3
			// 
			this.tabPage3.BackColor = System.Drawing.Color.White;
			this.tabPage3.Font = ABB.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			this.tabPage3.ImageIndex = -1;
			this.tabPage3.Location = new System.Drawing.Point(0, 40);
			this.tabPage3.Size = new System.Drawing.Size(633, 231);
			this.tabPage3.TabIndex = 3;
			this.tabPage3.Text = resourceManager.GetString("Aux_1");
			// 
			// comboBoxSeamSelect
			// 
			this.comboBoxSeamSelect.BackColor = System.Drawing.Color.White;
			this.comboBoxSeamSelect.DroppedDown = false;
			this.comboBoxSeamSelect.Font = ABB.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			this.comboBoxSeamSelect.Location = new System.Drawing.Point(160, 31);
			this.comboBoxSeamSelect.SelectedIndex = -1;
			this.comboBoxSeamSelect.SelectedItem = null;
			this.comboBoxSeamSelect.Size = new System.Drawing.Size(377, 30);
			this.comboBoxSeamSelect.Sorted = false;
			this.comboBoxSeamSelect.TabIndex = 6;
			this.comboBoxSeamSelect.Text = resourceManager.GetString("Seam_Select");
			this.comboBoxSeamSelect.SelectedIndexChanged += new System.EventHandler(this.comboBoxSeamSelect_SelectedIndexChanged);
			// 
			// btnDetails
			// 
			this.btnDetails.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnDetails.BackgroundImage")));
			this.btnDetails.Font = ABB.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			this.btnDetails.Location = new System.Drawing.Point(600, 31);
			this.btnDetails.Size = new System.Drawing.Size(32, 32);
			this.btnDetails.TabIndex = 8;
			this.btnDetails.Text = "";
			this.btnDetails.TextAlign = ABB.Robotics.Tps.Windows.Forms.ContentAlignmentABB.MiddleCenter;
			this.btnDetails.Click += new System.EventHandler(this.btnDetails_Click);
			// 
			// btnRefresh
			// 
			this.btnRefresh.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnRefresh.BackgroundImage")));
			this.btnRefresh.Font = ABB.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			this.btnRefresh.Location = new System.Drawing.Point(553, 31);
			this.btnRefresh.Size = new System.Drawing.Size(32, 32);
			this.btnRefresh.TabIndex = 9;
			this.btnRefresh.Text = "";
			this.btnRefresh.TextAlign = ABB.Robotics.Tps.Windows.Forms.ContentAlignmentABB.MiddleCenter;
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// gtpuFolderBrowserArchive
			// 
			this.gtpuFolderBrowserArchive.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.gtpuFolderBrowserArchive.BackColor = System.Drawing.Color.White;
			this.gtpuFolderBrowserArchive.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.gtpuFolderBrowserArchive.ControlBorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.gtpuFolderBrowserArchive.ForeColor = System.Drawing.SystemColors.ControlText;
			this.gtpuFolderBrowserArchive.Icon = null;
			this.gtpuFolderBrowserArchive.Name = "FldBrwDlg";
			this.gtpuFolderBrowserArchive.Size = new System.Drawing.Size(639, 390);
			this.gtpuFolderBrowserArchive.Title = (resourceManager.GetString("Select_Archive_Folder"));
			this.gtpuFolderBrowserArchive.Closed += new System.EventHandler(this.gtpuFolderBrowserArchive_Closed);
			// 
			// TpsViewWDMAnalyst
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.btnRefresh);
			this.Controls.Add(this.btnDetails);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.comboBoxTaskSelect);
			this.Controls.Add(this.comboBoxSeamSelect);
			this.Controls.Add(this.cmdBar1);
			this.Size = new System.Drawing.Size(640, 390);
			this.Text = resourceManager.GetString("WDM_Analyst");
			this.Controls.SetChildIndex(this.cmdBar1, 0);
			this.Controls.SetChildIndex(this.comboBoxSeamSelect, 0);
			this.Controls.SetChildIndex(this.comboBoxTaskSelect, 0);
			this.Controls.SetChildIndex(this.tabControl1, 0);
			this.Controls.SetChildIndex(this.btnDetails, 0);
			this.Controls.SetChildIndex(this.btnRefresh, 0);
			this.tabControl1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region ITpsViewSetup Members
		void ITpsViewSetup.Uninstall()
		{
		}

		bool ITpsViewSetup.Install(object sender, object data)
		{
			return false;
		}

		#endregion

		#region ITpsViewActivation Members

		void ITpsViewActivation.Deactivate()
		{
		}

		void ITpsViewActivation.Activate()
		{
		}

		#endregion

		/// <summary>
		/// Stores the new task, refreshes the Enable caption from the controller for that task and
		/// lists its seams.
		/// </summary>
		private void comboBoxTaskSelect_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (comboBoxTaskSelect.SelectedIndex < 0) 
			{
				appSettings.TaskName = "";
			}
			else 
			{
				appSettings.TaskName = comboBoxTaskSelect.SelectedItem.ToString();
			}

			if (GetEnabledState())
			{
				menuEnable.Text = resourceManager.GetString("Enabled");
			}
			else
			{
				menuEnable.Text = resourceManager.GetString("Disabled");
			}

			// Runs after the caption update, so the seam list and the charts change after the
			// RAPID read.
			UpdateSeamComboBox(comboBoxTaskSelect.SelectedItem.ToString());
		}

		/// <summary>
		/// Downloads the selected seam's signature file and, when present, its results file into
		/// the local WDM folder and parses both into wdmSignaturePoints; returns true as soon as a
		/// signature was read, and false if none matched or any step threw.
		/// </summary>
		private bool CopyToLocal()
		{
			bool copyok = false;
			try
			{
				if (SignatureFileInfo.Length > comboBoxSeamSelect.SelectedIndex)
				{
					foreach (ControllerFileSystemInfo s in SignatureFileInfo)
					{
						if ((s is ControllerFileInfo) && 
							(s.Name.Length > 8) &&
							(s.Name.Substring(4, s.Name.Length - 8) == comboBoxSeamSelect.SelectedItem.ToString()))
						{
							// Empties the shared set before the reader fills it by ref, so points
							// from the previously selected seam are not carried over.
							wdmSignaturePoints.Clear();
							controller.FileSystem.GetFile(s.FullName, controller.FileSystem.LocalDirectory + "/WDM/" + s.Name);
							WDMDataReader wdmDataReader = new WDMDataReader();
							wdmDataReader.ReadSignatureFile(controller.FileSystem.LocalDirectory + "/WDM/" + s.Name, ref wdmSignaturePoints);

							foreach (ControllerFileSystemInfo s2 in ResultsFileInfo)
							{
								// A missing results file still counts as success; only the
								// signature is required.
								if (s2.Name == s.Name.Replace("Sig_", "Res_"))
								{
									controller.FileSystem.GetFile(s2.FullName, controller.FileSystem.LocalDirectory + "/WDM/" + s2.Name);
									wdmDataReader.ReadResultsFile(controller.FileSystem.LocalDirectory + "/WDM/" + s2.Name, ref wdmSignaturePoints);
									break;
								}
							}
							copyok = true;
							break;
						}
					}
				}
				else { copyok = false; }
			}
			catch
			{
				copyok = false;
			}

			return copyok;
		}

		/// <summary>
		/// Stores the chosen seam and redraws; because the task handler's UpdateSeamComboBox sets
		/// SelectedIndex, this also runs on every task change.
		/// </summary>
		private void comboBoxSeamSelect_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (comboBoxSeamSelect.SelectedIndex < 0) 
			{
				appSettings.SeamName = "";
			}
			else 
			{
				appSettings.SeamName = comboBoxSeamSelect.SelectedItem.ToString();
			}

			RefreshCharts();
		}

		/// <summary>
		/// Full reload: empty the local copies, list the tasks and seams again, then redraw.
		/// </summary>
		private void btnRefresh_Click(object sender, EventArgs e)
		{
			ClearTempDir();
			InitTaskComboBox();
			RefreshCharts();
		}


		/// <summary>
		/// Re-checks the user's grants on every redraw, then fills all four charts only when a seam
		/// exists and its files were copied and parsed; every other path clears them.
		/// </summary>
		private void RefreshCharts()
		{
			CheckUAS();

			if ((comboBoxSeamSelect.Items.Count > 0) && (CopyToLocal()))
			{
				if ((wdmSignaturePoints != null) && (appSettings != null) && (chartVoltage != null))
				{
					chartVoltage.FillChart(wdmSignaturePoints, appSettings);
					chartCurrent.FillChart(wdmSignaturePoints, appSettings);
					chartAux_1.FillChart(wdmSignaturePoints, appSettings);
					chartAux_2.FillChart(wdmSignaturePoints, appSettings);
				}
				else
				{
					chartVoltage.ClearChart();
					chartCurrent.ClearChart();
					chartAux_1.ClearChart();
					chartAux_2.ClearChart();
				}
			}
			else
			{
				chartVoltage.ClearChart();
				chartCurrent.ClearChart();
				chartAux_1.ClearChart();
				chartAux_2.ClearChart();
			}
		}

		/// <summary>
		/// Opens the first of two detail boxes, which shows the seam name, sample count, learn
		/// cycles and seam length; pressing More opens the second one from Details1Closed.
		/// </summary>
		private void btnDetails_Click(object sender, EventArgs e)
		{
			if (comboBoxSeamSelect.Items.Count > 0)
			{
				if ((wdmSignaturePoints != null) && (wdmSignaturePoints.Count > 0))
				{
					string[] buttonText = new string[]{resourceManager.GetString("More"), resourceManager.GetString("Close")};
					// The title names the tab that is shown, and Details1Closed reads the same tab
					// to choose which channel's limits to list.
					string selectedTabPageText = tabControl1.TabPages[tabControl1.SelectedIndex].Text;

					TpsMessageBox.Show(this, new TpsMessageBoxEventHandler(Details1Closed),
						resourceManager.GetString("Details_seam_name") + comboBoxSeamSelect.SelectedItem.ToString() + 
						"\n\n" + 
						resourceManager.GetString("Details_num_of_samples") + wdmSignaturePoints.Count.ToString() + 
						"\n" + 
						resourceManager.GetString("Details_cycles_learned") + wdmSignaturePoints.wdm_settings.learn_cycles.ToString() +
						"\n" + 
						resourceManager.GetString("Details_seam_length") + chartVoltage.SeamLength.ToString() +
						resourceManager.GetString("mm"),
						resourceManager.GetString("Details_sig_details_1") + selectedTabPageText + resourceManager.GetString("Details_sig_details_2"),
						this.btnDetails.BackgroundImage, buttonText);
				}
			}
		}


		/// <summary>
		/// Runs when the first details box closes; it acts only when the More button was pressed,
		/// found by comparing the localized caption.
		/// </summary>
		private void Details1Closed(object sender, MessageBoxEventArgs e)
		{
			if ((wdmSignaturePoints != null) && (wdmSignaturePoints.Count > 0))
			{
				if (e.ButtonText == resourceManager.GetString("More"))
				{
					string[] buttonText2 = new string[]{resourceManager.GetString("Close")};
					string selectedTabPageText = tabControl1.TabPages[tabControl1.SelectedIndex].Text;
			
					string[] tabDetails = new string[4];
					// Matched against the same resource texts that name the tabs, so any language
					// works; any other text shows the voltage settings.
					switch (selectedTabPageText)
					{
						case string text when text == resourceManager.GetString("Current"):
							tabDetails[0] = wdmSignaturePoints.wdm_settings.current.minor_filter.ToString();
							tabDetails[1] = wdmSignaturePoints.wdm_settings.current.minor_allow.ToString();
							tabDetails[2] = wdmSignaturePoints.wdm_settings.current.major_allow.ToString();
							tabDetails[3] = wdmSignaturePoints.wdm_settings.current.flatness.ToString();
							break;
						case string text when text == resourceManager.GetString("Aux_1"):
							tabDetails[0] = wdmSignaturePoints.wdm_settings.aux_1.minor_filter.ToString();
							tabDetails[1] = wdmSignaturePoints.wdm_settings.aux_1.minor_allow.ToString();
							tabDetails[2] = wdmSignaturePoints.wdm_settings.aux_1.major_allow.ToString();
							tabDetails[3] = wdmSignaturePoints.wdm_settings.aux_1.flatness.ToString();
							break;
						case string text when text == resourceManager.GetString("Aux_2"):
							tabDetails[0] = wdmSignaturePoints.wdm_settings.aux_2.minor_filter.ToString();
							tabDetails[1] = wdmSignaturePoints.wdm_settings.aux_2.minor_allow.ToString();
							tabDetails[2] = wdmSignaturePoints.wdm_settings.aux_2.major_allow.ToString();
							tabDetails[3] = wdmSignaturePoints.wdm_settings.aux_2.flatness.ToString();
							break;
						default:
							tabDetails[0] = wdmSignaturePoints.wdm_settings.voltage.minor_filter.ToString();
							tabDetails[1] = wdmSignaturePoints.wdm_settings.voltage.minor_allow.ToString();
							tabDetails[2] = wdmSignaturePoints.wdm_settings.voltage.major_allow.ToString();
							tabDetails[3] = wdmSignaturePoints.wdm_settings.voltage.flatness.ToString();
							break;
					}

					// Flatness and quality are shown with a percent sign; the other three limits
					// are shown without a unit.
					TpsMessageBox.Show(this, new TpsMessageBoxEventHandler(Details2Closed),
						resourceManager.GetString("Details_2_Seam_Name") + comboBoxSeamSelect.SelectedItem.ToString() + 
						"\n\n" + 
						resourceManager.GetString("Details_2_Minor_Filter") + tabDetails[0] + 
						"\n" + 
						resourceManager.GetString("Details_2_Minor_Allow") + tabDetails[1] +
						"\n" + 
						resourceManager.GetString("Details_2_Major_Allow") + tabDetails[2] +
						"\n" + 
						resourceManager.GetString("Details_2_Flatness") + tabDetails[3] + "%" +
						"\n" + 
						resourceManager.GetString("Details_2_Quality") + wdmSignaturePoints.wdm_settings.quality.ToString() +
						"%",
						resourceManager.GetString("Details_2_sig_details_1") + selectedTabPageText + resourceManager.GetString("Details_sig_details_2"),
						this.btnDetails.BackgroundImage, buttonText2);
				}
			}
		}
		/// <summary>
		/// Nothing happens after the second box closes; the callback only lets the box be shown
		/// with a handler.
		/// </summary>
		private void Details2Closed(object sender, MessageBoxEventArgs e)
		{
		}


		/// <summary>
		/// Asks for confirmation before the stored signature of the selected seam is deleted; the
		/// work happens in RelearnMsgBoxClosed.
		/// </summary>
		private void menuRelearn_Click(object sender, EventArgs e)
		{
			if (comboBoxSeamSelect.Items.Count > 0)
			{
				if ((wdmSignaturePoints != null) && (wdmSignaturePoints.Count > 0))
				{
					TpsMessageBox.Show(this, new TpsMessageBoxEventHandler(RelearnMsgBoxClosed), 
						resourceManager.GetString("Relearn_Dialog_Seam_Name") + comboBoxSeamSelect.SelectedItem.ToString() + "\n\n" + 
						resourceManager.GetString("Relearn_Dialog_Stored_Deleted"), resourceManager.GetString("Relearn_Dialog_Relearn_Requested"), 
 						MessageBoxIcon.Exclamation, MessageBoxButtons.OKCancel);
				}
			}
		}

		/// <summary>
		/// On OK, deletes the seam's signature and results files on the controller, then lists the
		/// seams again and redraws, so the deleted seam leaves the list.
		/// </summary>
		private void RelearnMsgBoxClosed(object sender, MessageBoxEventArgs e)
		{
			if ((wdmSignaturePoints != null) && (wdmSignaturePoints.Count > 0))
			{
				if (e.DialogResult == DialogResult.OK && SignatureFileInfo.Length > comboBoxSeamSelect.SelectedIndex)
				{
					foreach (ControllerFileSystemInfo s in SignatureFileInfo)
					{
						if ((s is ControllerFileInfo) && 
							(s.Name.Length > 8) &&
							(s.Name.Substring(4, s.Name.Length - 8) == comboBoxSeamSelect.SelectedItem.ToString()))
						{
							RemoveFileIgnoreError(s.FullName);
							// The results path is derived by replacing Sig_ with Res_ in the full
							// path; the delete ignores errors, so a seam without results still
							// relearns.
							RemoveFileIgnoreError(s.FullName.Replace("Sig_", "Res_"));
							UpdateSeamComboBox(appSettings.TaskName);
							RefreshCharts();
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Deletes one controller file and ignores any failure, including a file that does not
		/// exist.
		/// </summary>
		private void RemoveFileIgnoreError(string filename)
		{
			try
			{
				controller.FileSystem.RemoveFile(filename);
			}
			catch
			{

			}
		}

		private void menuArchive_Click(object sender, EventArgs e)
		{
			Archive();
		}

		/// <summary>
		/// Remembers the signature file name in the folder dialog's Tag and opens the dialog; the
		/// upload happens when the dialog closes.
		/// </summary>
		private void Archive()
		{
			if ((wdmSignaturePoints != null) && (wdmSignaturePoints.Count > 0))
			{
				if (SignatureFileInfo.Length > comboBoxSeamSelect.SelectedIndex)
				{
					foreach (ControllerFileSystemInfo s in SignatureFileInfo)
					{
						if ( (s is ControllerFileInfo) && 
							(s.Name.Length > 8) && 
							(s.Name.Substring(4, s.Name.Length - 8) == comboBoxSeamSelect.SelectedItem.ToString()))
						{
							// The Tag carries the file name to gtpuFolderBrowserArchive_Closed,
							// which uploads the local copy made by CopyToLocal, so the archived
							// file is the one last loaded.
							gtpuFolderBrowserArchive.Tag = s.Name;
							gtpuFolderBrowserArchive.ShowMe(this);
						}
					}
				}
			}
		}

		/// <summary>
		/// Uploads the local signature copy and then its matching results copy into the chosen
		/// controller folder under the same names.
		/// </summary>
		private void gtpuFolderBrowserArchive_Closed(object sender, EventArgs e)
		{
			if (gtpuFolderBrowserArchive.DialogResult == DialogResult.OK)
			{
				try
				{
					// Signature and results are uploaded separately so a missing results file does
					// not stop the signature from being archived; a failed signature upload is shown.
					controller.FileSystem.PutFile(controller.FileSystem.LocalDirectory + "/WDM/" + (string) gtpuFolderBrowserArchive.Tag, gtpuFolderBrowserArchive.SelectedPath + "/" + (string) gtpuFolderBrowserArchive.Tag);
				}
				catch
				{
					TpsMessageBox.Show(this, null, "Error: Archive", MessageBoxIcon.None, MessageBoxButtons.OK);
				}

				try
				{
					// Failures on the results file are ignored, because a seam may have no results
					// file.
					controller.FileSystem.PutFile(controller.FileSystem.LocalDirectory + "/WDM/" + ((string) gtpuFolderBrowserArchive.Tag).Replace("Sig_", "Res_"), gtpuFolderBrowserArchive.SelectedPath + "/" + ((string) gtpuFolderBrowserArchive.Tag).Replace("Sig_", "Res_"));
				}
				catch {}
			}

		}

		/// <summary>
		/// Toggles monitoring for the selected task by first reading its current value from the
		/// controller, so the caption follows the stored value, not the old caption.
		/// </summary>
		private void menuEnable_Click(object sender, EventArgs e)
		{
			if (GetEnabledState())
			{
				SetEnabledState(false);
				menuEnable.Text = resourceManager.GetString("Disabled");
			}
			else
			{
				SetEnabledState(true);
				menuEnable.Text = resourceManager.GetString("Enabled");
			}
		}

		/// <summary>
		/// Reads element idx of the RAPID data WDM_Enabled, where idx is the task's robot number;
		/// for T_ROB2 that is 2.
		/// </summary>
		public bool GetEnabledState()
		{
			if (appSettings.TaskName.Length > 1)
			{
				bool state = false;
			
				Bool enable_state;
				enable_state = new Bool();
				try
				{
					int[] idx = new int[1];
					idx[0] = GetWeldingRobotIndex(appSettings.TaskName);
					enable_state = (Bool) controller.Rapid.GetRapidData("WDM_Enabled").ReadItem(idx);
					// The RAPID Bool is turned into a .NET bool through its text form.
					state = Convert.ToBoolean(enable_state.ToString());
				}
				catch
				{
					// On any read failure the user is told and false is returned, so the caption
					// then reads Disabled.
					TpsMessageBox.Show(this, null, "Error: GetEnabledState", MessageBoxIcon.None, MessageBoxButtons.OK);
				}
				return state;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Writes the requested state into the same WDM_Enabled element that GetEnabledState reads;
		/// a failure is shown but not rethrown.
		/// </summary>
		public void SetEnabledState(bool state)
		{
			if (appSettings.TaskName.Length > 1)
			{
				Bool enable_state;
				enable_state = new Bool();
				try
				{
					int[] idx = new int[1];
					idx[0] = GetWeldingRobotIndex(appSettings.TaskName);
					enable_state.FillFromBool(state);
					controller.Rapid.GetRapidData("WDM_Enabled").WriteItem(enable_state, idx);
				}
				catch
				{
					TpsMessageBox.Show(this, null, "Error: SetEnabledState", MessageBoxIcon.None, MessageBoxButtons.OK);
				}
			}
		}


		/// <summary>
		/// Returns the robot number taken from the task name when that task's #SYS module has
		/// nLoctaskID, and 0 when the data is missing or any step throws.
		/// </summary>
		public int GetWeldingRobotIndex(string taskName)
		{
			int taskindex;
			RapidData rapidData = null;
			
			try
			{
				rapidData = controller.Rapid.GetRapidData(taskName + "/#SYS", "nLoctaskID");
				if (rapidData == null)
				{
					taskindex = 0;
				}
				else
				{
					// Drops the first five characters of the name, so T_ROB3 becomes 3; a name
					// without a number after those five characters throws and gives 0.
					taskindex = Convert.ToInt32(taskName.Remove(0,5));
				}
				
			}
			catch
			{
				taskindex = 0;
			}
			finally
			{
				// The RAPID data handle is released whether or not the lookup succeeded.
				if (rapidData != null)
				{
					rapidData.Dispose();
				}
				rapidData = null;
			}
			
			return taskindex;
		}
	}
}
