/*
 * Holds three application settings and saves or loads them as three text lines in WDM_Settings.dat
 * under a given directory: task name, seam name, then AxisMax. ReadSettings falls back to the
 * defaults when the file is missing or cannot be parsed.
 */
using System;
using System.IO;


namespace WDM_Data_Converter
{
	public class WdmAppSettings
	{
        public string TaskName = " ";
        public string SeamName = " ";
        /// <summary>
        /// Number of distance steps the graph shows before scrolling is needed. 30 is also the
        /// value restored whenever reading fails.
        /// </summary>
        public int AxisMax     = 30;
	}

    public class WDM_Settings
    {
		public static void SaveSettings(string path, WdmAppSettings wdmsettings)
		{
			// CreateText replaces any existing file. An exception while creating it is not caught
			// here; only exceptions from writing are.
			using (StreamWriter sw = File.CreateText(path + "/WDM_Settings.dat"))
			{
				try
				{
                    sw.WriteLine(wdmsettings.TaskName);
                    sw.WriteLine(wdmsettings.SeamName);
                    sw.WriteLine(wdmsettings.AxisMax);
				} 
				catch {}
			}
		}

		public static WdmAppSettings ReadSettings(string path) 
		{
			if (File.Exists(path + "/WDM_Settings.dat"))
			{
				WdmAppSettings WDM_RobotInformation = new WdmAppSettings();
				using (StreamReader tr = File.OpenText(path + "/WDM_Settings.dat"))
				{
					try
					{
                        WDM_RobotInformation.TaskName = tr.ReadLine();
                        WDM_RobotInformation.SeamName = tr.ReadLine();
                        // Int16.Parse accepts only -32768..32767. A missing line gives null and
                        // throws, which resets all three values, including any already read, to
                        // their defaults.
                        WDM_RobotInformation.AxisMax = Int16.Parse(tr.ReadLine());
					}
					catch
					{
                        WDM_RobotInformation.TaskName = " ";
                        WDM_RobotInformation.SeamName = " ";
				        WDM_RobotInformation.AxisMax  = 30;
					}
				}
				return WDM_RobotInformation;
			}
			else
			{
				return new WdmAppSettings();
			}
		}
    }
}
