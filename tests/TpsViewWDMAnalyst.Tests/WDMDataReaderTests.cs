/*
 * Tests that WDMDataReader keeps the whole records it read before a file ends mid-record or hits
 * an unknown record, and that it drops results beyond the signature's point count. Each test
 * builds its bytes with WdmFile and reads them through Read.
 */
using System.IO;
using System.Linq;
using WDM_Data_Converter;
using Xunit;

namespace TpsViewWDMAnalyst.Tests
{
	/// <summary>How the reader treats files that don't end where a record ends.</summary>
	public class WDMDataReaderTests
	{
		static WDM_Signature_Points Read(byte[] signature, byte[] results = null)
		{
			// One temp file serves both reads: the results bytes overwrite the signature bytes, so
			// the signature must be read first.
			string file = Path.GetTempFileName();
			WDM_Signature_Points points = new WDM_Signature_Points();
			WDMDataReader reader = new WDMDataReader();
			File.WriteAllBytes(file, signature);
			reader.ReadSignatureFile(file, ref points);
			if (results != null)
			{
				File.WriteAllBytes(file, results);
				reader.ReadResultsFile(file, ref points);
			}
			File.Delete(file);
			return points;
		}

		[Fact]
		public void ATruncatedSignatureKeepsTheSamplesBeforeTheCut()
		{
			byte[] file = WdmFile.Settings().Concat(WdmFile.SignaturePoint()).Concat(WdmFile.SignaturePoint()).ToArray();
			// Cutting 10 bytes leaves the second point incomplete, so only the first point
			// survives, while the settings still load.
			WDM_Signature_Points points = Read(file.Take(file.Length - 10).ToArray());
			Assert.Equal(1, points.Count);
			Assert.Equal(5f, points.wdm_settings.learn_cycles);
		}

		[Fact]
		public void AnUnknownRecordEndsReading()
		{
			byte[] file = WdmFile.Settings().Concat(WdmFile.SignaturePoint()).Concat(WdmFile.Record("wdm_other", 1, 2)).Concat(WdmFile.SignaturePoint()).ToArray();
			// The point after the unknown record is never read.
			Assert.Equal(1, Read(file).Count);
		}

		[Fact]
		public void ResultsBeyondTheSignatureAreDropped()
		{
			byte[] signature = WdmFile.Settings().Concat(WdmFile.SignaturePoint()).Concat(WdmFile.SignaturePoint()).ToArray();
			WDM_Signature_Points points = Read(signature, Enumerable.Range(0, 3).SelectMany(WdmFile.Measurement).ToArray());
			Assert.Equal(2, points.Count);
			Assert.Equal(WdmFile.Mean(0) + WdmFile.Offset(1), points[1].voltage.sample_value);
		}
	}
}
