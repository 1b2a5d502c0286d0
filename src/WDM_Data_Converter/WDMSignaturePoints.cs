/*
 * Defines the in-memory shapes of WDM data and the collection that holds them. Field order in
 * wdm_data, arcdata and wdm_stddev matches the order in which WDMDataReader reads floats from the
 * binary files. wdm_sig_point groups one sample's distance step, arc parameters and four channel
 * points. WDM_Signature_Points keeps those samples in an ArrayList behind typed Add, indexer,
 * Count and Clear members, alongside one wdm_settings object shared by the whole signature.
 * ConsoleWrite prints the settings and every channel of every sample.
 */
using System;
using System.Collections;

namespace WDM_Data_Converter
{
	/// <summary>
	/// WDM_Signature_Points.
	/// </summary>
	public class wdm_data
	{
		/// <summary>
		/// The four settings values of one channel, in the order the reader fills them from a
		/// settings record.
		/// </summary>
		public float minor_filter;
		public float minor_allow;
		public float major_allow;
		public float flatness;
	}

	public class wdm_settings
	{
		/// <summary>
		/// Set only from a wdm_settings or wdmsignature record, and 0 until then. The four channel
		/// objects are created here, so they are non-null from construction.
		/// </summary>
		public float learn_cycles;
		public float quality;
		public wdm_data voltage = new wdm_data();
		public wdm_data current = new wdm_data();
		public wdm_data	aux_1 = new wdm_data();
		public wdm_data aux_2 = new wdm_data();
	}

	/// <summary>
	/// Adds nothing to wdm_settings. The reader accepts a record named wdmsignature with the same
	/// layout as one named wdm_settings.
	/// </summary>
	internal class wdmsignature : wdm_settings
	{
	}

	public class arcdata
	{
	    /// <summary>
	    /// The nine arc parameters of one sample, stored as 36 bytes in both file kinds.
	    /// </summary>
	    public float	sched;
	    public float	mode;
	    public float	voltage;
	    public float	wirefeed;
	    public float	control;
	    public float	current;
	    public float	voltage2;
	    public float	wirefeed2;
	    public float	control2;
    }

    public class wdm_stddev
    {
	    /// <summary>
	    /// Per-channel statistics and limits from the signature file. FillChart compares each
	    /// sample against the minor and major max/min bands.
	    /// </summary>
	    public float	mean_value;
	    public float	standard_dev;
	    public float	minor_max;
	    public float	minor_min;
	    public float	major_max;
	    public float	major_min;
    }

    public class wdm_data_point : wdm_stddev
    {
        /// <summary>
        /// The only channel field filled from the results file. It stays 0 for points read from a
        /// signature file alone.
        /// </summary>
        public float sample_value;
    }

    public class wdm_sig_point
    {
	    /// <summary>
	    /// Distance step from the previous sample, not an absolute position. The graph adds these
	    /// up to get its x values.
	    /// </summary>
	    public float	sample_dist;
	    public float	segm_number;
        /// <summary>
        /// The nested objects are created with the point, so every channel is non-null even before
        /// the reader replaces them.
        /// </summary>
        public arcdata  arc_data = new arcdata();
	    public wdm_data_point voltage = new wdm_data_point();
	    public wdm_data_point current = new wdm_data_point();
	    public wdm_data_point aux_1 = new wdm_data_point();
	    public wdm_data_point aux_2 = new wdm_data_point();
    }

	public class WDM_Signature_Points
	{
		// Members
		private ArrayList list;

		// Constructor
		public WDM_Signature_Points()
		{
			// wdm_settings is created here, so it is non-null after construction. Clear empties
			// only the list.
			list  = new ArrayList();
			wdm_settings = new wdm_settings();
		}

		// Methods
		public int Add(wdm_sig_point value)
		{
			// Returns the zero-based index at which the point was stored.
			return list.Add(value);
		}

		// Properties
		public int Count
		{
			get { return list.Count; }
		}

		public void Clear()
		{
			list.Clear();
		}

		// Indexer
		public wdm_sig_point this[int index]
		{
			// The cast holds because Add and the setter accept only wdm_sig_point. An index
			// outside 0..Count-1 makes the ArrayList throw.
			get { return (wdm_sig_point)list[index];}
			set { list[index] = value;}
		}

		// Data
		public wdm_settings wdm_settings;

		public void ConsoleWrite()
		{
			Console.WriteLine("WDM Signature Points");
			Console.WriteLine("  Count = " + this.Count.ToString());
			Console.WriteLine("  learn_cycles = " + wdm_settings.learn_cycles.ToString());
			Console.WriteLine("  quality = " + wdm_settings.quality.ToString());
			Console.WriteLine("  voltage"); 
			Console.WriteLine("    minor_filter = " + wdm_settings.voltage.minor_filter.ToString()); 
			Console.WriteLine("    minor_allow = " + wdm_settings.voltage.minor_allow.ToString()); 
			Console.WriteLine("    major_allow = " + wdm_settings.voltage.major_allow.ToString()); 
			Console.WriteLine("    flatness = " + wdm_settings.voltage.flatness.ToString()); 
			Console.WriteLine("  current"); 
			Console.WriteLine("    minor_filter = " + wdm_settings.current.minor_filter.ToString()); 
			Console.WriteLine("    minor_allow = " + wdm_settings.current.minor_allow.ToString()); 
			Console.WriteLine("    major_allow = " + wdm_settings.current.major_allow.ToString()); 
			Console.WriteLine("    flatness = " + wdm_settings.current.flatness.ToString()); 
			Console.WriteLine("  aux_1"); 
			Console.WriteLine("    minor_filter = " + wdm_settings.aux_1.minor_filter.ToString()); 
			Console.WriteLine("    minor_allow = " + wdm_settings.aux_1.minor_allow.ToString()); 
			Console.WriteLine("    major_allow = " + wdm_settings.aux_1.major_allow.ToString()); 
			Console.WriteLine("    flatness = " + wdm_settings.aux_1.flatness.ToString()); 
			Console.WriteLine("  aux_2"); 
			Console.WriteLine("    minor_filter = " + wdm_settings.aux_2.minor_filter.ToString()); 
			Console.WriteLine("    minor_allow = " + wdm_settings.aux_2.minor_allow.ToString()); 
			Console.WriteLine("    major_allow = " + wdm_settings.aux_2.major_allow.ToString()); 
			Console.WriteLine("    flatness = " + wdm_settings.aux_2.flatness.ToString()); 
			Console.WriteLine("  samples"); 
			// Prints the four channel points of each sample, but not sample_dist, segm_number or
			// arc_data.
			for (int i=0; i<this.Count; i++)
			{
				Console.WriteLine("    voltage"); 
				Console.WriteLine("      sample_value = " + this[i].voltage.sample_value.ToString()); 
				Console.WriteLine("      mean_value = " + this[i].voltage.mean_value.ToString()); 
				Console.WriteLine("      minor_max = " + this[i].voltage.minor_max.ToString()); 
				Console.WriteLine("      minor_min = " + this[i].voltage.minor_min.ToString()); 
				Console.WriteLine("      major_max = " + this[i].voltage.major_max.ToString()); 
				Console.WriteLine("      major_min = " + this[i].voltage.major_min.ToString()); 
				Console.WriteLine("      standard_dev = " + this[i].voltage.standard_dev.ToString()); 
				Console.WriteLine("    current"); 
				Console.WriteLine("      sample_value = " + this[i].current.sample_value.ToString()); 
				Console.WriteLine("      mean_value = " + this[i].current.mean_value.ToString()); 
				Console.WriteLine("      minor_max = " + this[i].current.minor_max.ToString()); 
				Console.WriteLine("      minor_min = " + this[i].current.minor_min.ToString()); 
				Console.WriteLine("      major_max = " + this[i].current.major_max.ToString()); 
				Console.WriteLine("      major_min = " + this[i].current.major_min.ToString()); 
				Console.WriteLine("      standard_dev = " + this[i].current.standard_dev.ToString()); 
				Console.WriteLine("    aux_1"); 
				Console.WriteLine("      sample_value = " + this[i].aux_1.sample_value.ToString()); 
				Console.WriteLine("      mean_value = " + this[i].aux_1.mean_value.ToString()); 
				Console.WriteLine("      minor_max = " + this[i].aux_1.minor_max.ToString()); 
				Console.WriteLine("      minor_min = " + this[i].aux_1.minor_min.ToString()); 
				Console.WriteLine("      major_max = " + this[i].aux_1.major_max.ToString()); 
				Console.WriteLine("      major_min = " + this[i].aux_1.major_min.ToString()); 
				Console.WriteLine("      standard_dev = " + this[i].aux_1.standard_dev.ToString()); 
				Console.WriteLine("    aux_2"); 
				Console.WriteLine("      sample_value = " + this[i].aux_2.sample_value.ToString()); 
				Console.WriteLine("      mean_value = " + this[i].aux_2.mean_value.ToString()); 
				Console.WriteLine("      minor_max = " + this[i].aux_2.minor_max.ToString()); 
				Console.WriteLine("      minor_min = " + this[i].aux_2.minor_min.ToString()); 
				Console.WriteLine("      major_max = " + this[i].aux_2.major_max.ToString()); 
				Console.WriteLine("      major_min = " + this[i].aux_2.major_min.ToString()); 
				Console.WriteLine("      standard_dev = " + this[i].aux_2.standard_dev.ToString()); 
			}
				
		}
	}
}
