// Stand-in for the pendant framework's plug-in types: the attributes by which the framework finds a view,
// the interfaces it calls on the view, the loader of the view's satellite assemblies and their resource
// manager. The host program that reads these is stubs/TpsHost.
using System;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;

namespace ABB.Robotics.Taf.Base
{
	public enum TacStartPanelItemTag
	{
		StartPanel
	}

	public enum TacContainerType
	{
		View
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class TacStartPanelInfo : Attribute
	{
		public TacStartPanelInfo(string title, string dll, string className)
		{
			Title = title;
			Dll = dll;
			ClassName = className;
		}

		public string Title { get; private set; }
		public string Dll { get; private set; }
		public string ClassName { get; private set; }
		public string ImagePath { get; set; }
		public TacStartPanelItemTag ItemTag { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class TacAttribute : Attribute
	{
		public TacAttribute(TacContainerType containerType, string title, string image)
		{
			ContainerType = containerType;
			Title = title;
			Image = image;
		}

		public TacContainerType ContainerType { get; private set; }
		public string Title { get; private set; }
		public string Image { get; private set; }
	}

	public static class TafAssembly
	{
		/// <summary>Loads the assembly of that file name from the folder of the assembly that asks.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Assembly Load(string file)
		{
			string folder = Path.GetDirectoryName(new Uri(Assembly.GetCallingAssembly().CodeBase).LocalPath);
			return Assembly.LoadFrom(Path.Combine(folder, file));
		}
	}
}

namespace ABB.Robotics.Tps.Taf
{
	public interface ITpsViewSetup
	{
		bool Install(object sender, object data);
		void Uninstall();
	}

	public interface ITpsViewActivation
	{
		void Activate();
		void Deactivate();
	}
}

namespace ABB.Robotics.Tps.Resources
{
	public class TpsResourceManager : ResourceManager
	{
		public TpsResourceManager(string baseName, Assembly assembly) : base(baseName, assembly)
		{
		}
	}
}

namespace ABB.Robotics.DataBinding
{
	public class RapidDataObject
	{
	}
}
