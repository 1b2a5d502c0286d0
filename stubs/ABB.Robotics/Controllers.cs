// Stand-in for the pendant SDK's controller API (a device that can't be had here). The controller is a
// folder on this machine: CONTROLLER_DIR names it, else "controller" beside the running program. It holds
// HOME/ (the controller's HOME), local/ (the pendant's local folder), rapid.txt (RAPID data, one symbol a
// line as path=value, array values separated by commas) and grants.txt (the logged-on user's grants).
using System;
using System.IO;
using System.Linq;

namespace ABB.Robotics.Controllers
{
	public class Controller : IDisposable
	{
		public Controller()
		{
			string folder = Environment.GetEnvironmentVariable("CONTROLLER_DIR");
			if (string.IsNullOrEmpty(folder))
				folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "controller");
			folder = Path.GetFullPath(folder);
			FileSystem = new FileSystemDomain.FileSystem(folder);
			Rapid = new RapidDomain.Rapid(Path.Combine(folder, "rapid.txt"));
			AuthorizationSystem = new AuthorizationSystem(Path.Combine(folder, "grants.txt"));
		}

		public FileSystemDomain.FileSystem FileSystem { get; private set; }
		public RapidDomain.Rapid Rapid { get; private set; }
		public AuthorizationSystem AuthorizationSystem { get; private set; }

		public void Dispose()
		{
		}
	}

	public static class Grant
	{
		public const string LoadRapidProgram = "LoadRapidProgram";
		public const string EditRapidModule = "EditRapidModule";
		public const string BackupController = "BackupController";
	}

	public class AuthorizationSystem
	{
		private readonly string grantsFile;

		internal AuthorizationSystem(string grantsFile)
		{
			this.grantsFile = grantsFile;
		}

		public bool CheckDemandGrant(string grant)
		{
			return File.Exists(grantsFile) && File.ReadAllLines(grantsFile).Any(line => line.Trim() == grant);
		}
	}
}

namespace ABB.Robotics.Controllers.FileSystemDomain
{
	public class ControllerFileSystemInfo
	{
		internal ControllerFileSystemInfo(FileSystemInfo info)
		{
			Name = info.Name;
			FullName = info.FullName;
		}

		public string Name { get; private set; }
		public string FullName { get; private set; }
	}

	public class ControllerFileInfo : ControllerFileSystemInfo
	{
		internal ControllerFileInfo(FileInfo info) : base(info)
		{
		}
	}

	public class FileSystem
	{
		private readonly string home;

		internal FileSystem(string folder)
		{
			home = Path.Combine(folder, "HOME");
			LocalDirectory = Path.Combine(folder, "local");
			Directory.CreateDirectory(LocalDirectory);
			RemoteDirectory = home;
		}

		public string LocalDirectory { get; private set; }
		public string RemoteDirectory { get; set; }

		public string GetEnvironmentVariableValue(string name)
		{
			return name == "HOME" ? home : null;
		}

		public ControllerFileSystemInfo[] GetFilesAndDirectories(string pattern)
		{
			return new DirectoryInfo(RemoteDirectory).GetFileSystemInfos(pattern)
				.OrderBy(info => info.Name, StringComparer.Ordinal)
				.Select(info => info is FileInfo ? new ControllerFileInfo((FileInfo)info) : new ControllerFileSystemInfo(info))
				.ToArray();
		}

		public void GetFile(string remoteFile, string localFile)
		{
			File.Copy(remoteFile, localFile, true);
		}

		public void PutFile(string localFile, string remoteFile)
		{
			File.Copy(localFile, remoteFile, true);
		}

		public void RemoveFile(string remoteFile)
		{
			if (!File.Exists(remoteFile))
				throw new FileNotFoundException("No such file on the controller", remoteFile);
			File.Delete(remoteFile);
		}
	}
}

namespace ABB.Robotics.Controllers.RapidDomain
{
	public class Rapid
	{
		private readonly string rapidFile;

		internal Rapid(string rapidFile)
		{
			this.rapidFile = rapidFile;
		}

		public RapidData GetRapidData(string name)
		{
			if (!File.Exists(rapidFile))
				return null;
			string line = File.ReadAllLines(rapidFile).FirstOrDefault(l => l.Split('=')[0].Trim() == name);
			return line == null ? null : new RapidData(rapidFile, name);
		}

		public RapidData GetRapidData(string taskAndModule, string name)
		{
			return GetRapidData(taskAndModule + "/" + name);
		}
	}

	/// <summary>One symbol of rapid.txt; an array's elements are numbered from 1, as in RAPID.</summary>
	public class RapidData : IDisposable
	{
		private readonly string rapidFile;
		private readonly string name;

		internal RapidData(string rapidFile, string name)
		{
			this.rapidFile = rapidFile;
			this.name = name;
		}

		public object ReadItem(int[] index)
		{
			string[] lines = File.ReadAllLines(rapidFile);
			string[] values = Values(lines, out int _);
			Bool item = new Bool();
			// Every element read here is parsed and returned as a Bool, whatever type the symbol
			// holds, whereas the SDK returns an object of the symbol's own RAPID data type.
			item.FillFromBool(Convert.ToBoolean(values[index[0] - 1].Trim()));
			return item;
		}

		public void WriteItem(Bool value, int[] index)
		{
			string[] lines = File.ReadAllLines(rapidFile);
			string[] values = Values(lines, out int row);
			values[index[0] - 1] = value.ToString();
			lines[row] = name + "=" + string.Join(",", values);
			File.WriteAllLines(rapidFile, lines);
		}

		private string[] Values(string[] lines, out int row)
		{
			row = Array.FindIndex(lines, l => l.Split('=')[0].Trim() == name);
			return lines[row].Substring(lines[row].IndexOf('=') + 1).Split(',');
		}

		public void Dispose()
		{
		}
	}

	public class Bool
	{
		private bool value;

		public void FillFromBool(bool newValue)
		{
			value = newValue;
		}

		public override string ToString()
		{
			return value ? "TRUE" : "FALSE";
		}
	}
}
