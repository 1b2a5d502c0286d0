/*
 * Parses the binary signature and results files into a WDM_Signature_Points collection. Both
 * public readers use the same record framing: a zero-terminated type name padded to 16 bytes, 19
 * more bytes that are skipped, a fixed run of little-endian floats decoded by the private helpers,
 * and one trailing byte before the next record. ReadSignatureFile clears the collection, appends
 * one wdm_sig_point per sample record and fills the shared wdm_settings. ReadResultsFile then
 * writes measured values into those existing points by position, so it must run after the
 * signature file has been loaded. Any error ends reading silently and keeps whatever was parsed up
 * to that point.
 */
using System;
using System.IO;
using WDM_Data_Converter;

namespace TpsViewWDMAnalyst
{
    internal class WDMDataReader
    {
        /// <summary>
        /// Reads six floats in the order mean, standard deviation, minor max, minor min, major max,
        /// major min. sample_value is not part of this record, so it stays 0 until ReadResultsFile
        /// sets it.
        /// </summary>
        private wdm_data_point read_wdm_data_point(ref BinaryReader br)
        {
            wdm_data_point point = new wdm_data_point();
            point.mean_value = br.ReadSingle();
            point.standard_dev = br.ReadSingle();
            point.minor_max = br.ReadSingle();
            point.minor_min = br.ReadSingle();
            point.major_max = br.ReadSingle();
            point.major_min = br.ReadSingle();
            return point;
        }
        /// <summary>
        /// Reads one channel's four settings floats (16 bytes) in field order. The caller reads
        /// four of these, for voltage, current, aux_1 and aux_2.
        /// </summary>
        private wdm_data read_wdm_data(ref BinaryReader br)
        {
            wdm_data point = new wdm_data();
            point.minor_filter  = br.ReadSingle();
            point.minor_allow   = br.ReadSingle();
            point.major_allow   = br.ReadSingle();
            point.flatness      = br.ReadSingle();
            return point;
        }


        public void ReadSignatureFile(string FullFileName, ref WDM_Data_Converter.WDM_Signature_Points wdmSignaturePoints)
		{
			BinaryReader br = null;
			try
			{
				// The list is cleared before the file is opened, so a missing or unreadable file
				// leaves it empty. wdm_settings is not reset here and keeps its earlier values
				// unless a settings record is read.
				wdmSignaturePoints.Clear();
				FileStream fs      = File.OpenRead(FullFileName);
				br                 = new BinaryReader(fs);
				System.Text.StringBuilder filetype = new System.Text.StringBuilder();
                char verify;
                int nbr_of_bytes;
				bool done = true;

				if (br.PeekChar()>=0)   // If not end of file
				{
					do
					{
						nbr_of_bytes = 0;
						filetype.Remove(0, filetype.Length);   // Clear the string
						do
						{
							// Collects the type name up to its zero terminator. The terminator is
							// counted but not appended, and nbr_of_bytes counts one per character
							// read.
							verify = br.ReadChar();
							nbr_of_bytes = nbr_of_bytes + 1;
							if (verify > '\0')
								filetype.Append(verify);
						} while(verify > '\0');

						// Pads the name field to 16 bytes. For wdm_sig_data, 12 letters plus the
						// terminator make 13, so 3 more bytes are read. A name of 16 or more
						// characters gets no padding.
						if (nbr_of_bytes < 16)
						{
							for (int i = nbr_of_bytes; i < 16; i++)
							{
								br.ReadByte();
								nbr_of_bytes = nbr_of_bytes + 1;
							}
						}
                        
						if(filetype.ToString() == "wdm_sig_data")
						{
                            WDM_Data_Converter.wdm_sig_point sig_point = new WDM_Data_Converter.wdm_sig_point();
							// After skipping 19 bytes, reads 35 floats: 2 header values, 9 arc
							// values and 4 channels of 6.
							br.ReadBytes(19);
							sig_point.sample_dist = br.ReadSingle();
                            sig_point.segm_number = br.ReadSingle();
                            sig_point.arc_data = read_arcdata(ref br);  /* arc_data */
                            sig_point.voltage = read_wdm_data_point(ref br);    /* vol_data */
                            sig_point.current = read_wdm_data_point(ref br);    /* cur_data */
                            sig_point.aux_1 = read_wdm_data_point(ref br);  /* aux_1_data */
                            sig_point.aux_2 = read_wdm_data_point(ref br);  /* aux_2_data */
                            wdmSignaturePoints.Add(sig_point);
                        }
						else if((filetype.ToString() == "wdmsignature")||( filetype.ToString() == "wdm_settings"))
						{
							// Both names share one layout: the same 19-byte skip, then two floats
							// and four 4-float channel blocks, 18 floats in all. A later settings
							// record overwrites an earlier one.
							br.ReadBytes(19);
							wdmSignaturePoints.wdm_settings.learn_cycles = br.ReadSingle();
                            wdmSignaturePoints.wdm_settings.quality = br.ReadSingle();
                            wdmSignaturePoints.wdm_settings.voltage = read_wdm_data(ref br);
                            wdmSignaturePoints.wdm_settings.current = read_wdm_data(ref br);
                            wdmSignaturePoints.wdm_settings.aux_1 = read_wdm_data(ref br);
                            wdmSignaturePoints.wdm_settings.aux_2 = read_wdm_data(ref br);
                        }
						else
						{
							// Any other name stops the loop without reading its body, because the
							// length of an unknown record is not known. Points read so far are
							// kept.
							Console.WriteLine("unrecognized type: " + filetype.ToString());
							done = false;
						}
						if(done)
						{
							// This byte after each record must be consumed before the next type
							// name is read.
							br.ReadByte();   /* is byte (1) */

							try
							{
								// PeekChar returns -1 at end of stream. Any exception while
								// peeking is treated the same way and ends the loop.
								int peek = br.PeekChar();
								if(peek ==  -1)  // EOF
									done = false;
							}
							catch
							{
								done = false;
							}
						} // if done

					} while(done);
				} // End reading
			}
			catch(Exception )
			{
			}
			finally
			{
				// Closed on every path, so a failed read does not keep the file open.
				if (br != null)
					br.Close();
			}
		}

		/// <summary>
		/// Does not clear the collection. The n-th wdm_meas record updates the n-th point already
		/// loaded by ReadSignatureFile: it replaces the distance, segment number and arc data and
		/// sets each channel's sample_value.
		/// </summary>
		public void ReadResultsFile(string FullFileName, ref WDM_Data_Converter.WDM_Signature_Points wdmSignaturePoints)
		{
			BinaryReader br = null;
			try
			{
				FileStream fs      = File.OpenRead(FullFileName);
				br                 = new BinaryReader(fs);
				System.Text.StringBuilder filetype = new System.Text.StringBuilder();
                char verify;
                int nbr_of_bytes;
				bool done = true;
                // Position of the next point to update. It advances only when a record is stored.
                int index=0;

				if (br.PeekChar()>=0)   // If not end of file
				{
					do
					{
						nbr_of_bytes = 0;
						filetype.Remove(0, filetype.Length);   // Clear the string
						do
						{
							verify = br.ReadChar();
							nbr_of_bytes = nbr_of_bytes + 1;
							if (verify > '\0')
								filetype.Append(verify);
						} while(verify > '\0');

						// Same 16-byte name framing. wdm_meas is 8 letters plus the terminator, so
						// 7 padding bytes follow.
						if (nbr_of_bytes < 16)
						{
							for (int i = nbr_of_bytes; i < 16; i++)
							{
								br.ReadByte();
								nbr_of_bytes = nbr_of_bytes + 1;
							}
						}
                        
						if(filetype.ToString() == "wdm_meas")
						{
							br.ReadBytes(19);
                            if (index < wdmSignaturePoints.Count)
                            {
                                // Reads 15 floats: 2 header values, 9 arc values and one sample
                                // per channel. The limit fields loaded from the signature file are
                                // left unchanged.
                                wdmSignaturePoints[index].sample_dist = br.ReadSingle();
                                wdmSignaturePoints[index].segm_number = br.ReadSingle();
                                wdmSignaturePoints[index].arc_data = read_arcdata(ref br);

                                wdmSignaturePoints[index].voltage.sample_value = br.ReadSingle();
                                wdmSignaturePoints[index].current.sample_value = br.ReadSingle();
                                wdmSignaturePoints[index].aux_1.sample_value = br.ReadSingle();
                                wdmSignaturePoints[index].aux_2.sample_value = br.ReadSingle();
                                index++;
                            }
                        }
						else
						{
							// Only wdm_meas records are accepted here, so a settings or signature
							// record in this file ends reading.
							Console.WriteLine("unrecognized type: " + filetype.ToString());
							done = false;
						}
						if(done)
						{
							br.ReadByte();   /* is byte (1) */

							try
							{
								int peek = br.PeekChar();
								if(peek ==  -1)  // EOF
									done = false;
							}
							catch
							{
								done = false;
							}
						} // if done

					} while(done);
				} // End reading
			}
			catch(Exception )
			{
			}
			finally
			{
				// Closed on every path, so a failed read does not keep the file open.
				if (br != null)
					br.Close();
			}
		}

        /// <summary>
        /// Reads the nine arc parameters (36 bytes) in the order of the arcdata fields. Both record
        /// kinds use this helper.
        /// </summary>
        private arcdata read_arcdata(ref BinaryReader br)
        {
            arcdata arc = new arcdata();
            arc.sched       = br.ReadSingle();
            arc.mode        = br.ReadSingle();
            arc.voltage     = br.ReadSingle();
            arc.wirefeed    = br.ReadSingle();
            arc.control     = br.ReadSingle();
            arc.current     = br.ReadSingle();
            arc.voltage2    = br.ReadSingle();
            arc.wirefeed2   = br.ReadSingle();
            arc.control2    = br.ReadSingle();
            return arc;
        }
    }
}
