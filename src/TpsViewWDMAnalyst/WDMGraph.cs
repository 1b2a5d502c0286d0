/*
 * Displays one channel of a loaded WDM signature as a line chart along the seam. The constructor
 * stores the channel name, creates a chart sized to the control, and hooks resize and mouse
 * handlers. FillChart then rebuilds six series from a WDM_Signature_Points collection: the x value
 * is the cumulative sample distance, and each sample is coloured by the limit band it falls in. A
 * press followed by a release on the chart scrolls the bottom axis by the dragged distance. The
 * total seam length from the last fill is exposed through SeamLength.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Steema.TeeChart.Pocket;
using Steema.TeeChart.Drawing;

using ABB.Robotics.Tps.Windows.Forms;

using System.Resources;
using ABB.Robotics.Tps.Resources;
using ABB.Robotics.Taf.Base;


namespace TpsViewWDMAnalyst
{
	/// <summary>
	/// Summary description for WDMView.
	/// </summary>
	public class WDMGraph : TpsControl
	{
		
		// Fields
        ABB.Robotics.Tps.Resources.TpsResourceManager resourceManager = new ABB.Robotics.Tps.Resources.TpsResourceManager("TpsViewWDMAnalyst.strings", TafAssembly.Load("TpsViewWDMAnalystTexts.dll"));
		/// <summary>
		/// Created by InitChart during construction. DisposeChart disposes it and sets it to null.
		/// </summary>
		private Steema.TeeChart.Pocket.TChart chart;
		/// <summary>
		/// Selects which wdm_data_point of each sample FillChart plots: voltage, current, aux_1 or
		/// aux_2. Any other value falls back to voltage.
		/// </summary>
		private string channel;
        /// <summary>
        /// Running sum of sample_dist, so after FillChart it holds the total seam length. A null or
        /// empty collection leaves the previous value in place.
        /// </summary>
        private double distance;
        /// <summary>
        /// Cumulative x value of each plotted sample: index i holds the distance up to and
        /// including sample i. Used to set the visible axis range.
        /// </summary>
        private double[] distance_array;
        /// <summary>
        /// Pixel coordinates of the last mouse press (0) and release (1) on the chart.
        /// </summary>
        private int myX0, myX1, myY0, myY1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		// Constructors

		public WDMGraph(string Channel)
		{
			channel = Channel;
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			// Add a handler for resizing
			this.Resize += new System.EventHandler(WDMGraph_Resize);

			// Initiate chart
			InitChart();

            // Add a handler for mouse events
            InitScrolling();
		}

        private void InitScrolling()
        {
            chart.MouseDown += new MouseEventHandler(chart_MouseDown);
            chart.MouseUp += new MouseEventHandler(chart_MouseUp);
        }

		public void Dispose()
		{
			// The chart is disposed before the base. DisposeChart sets chart to null, so a later
			// call to it from Dispose(bool) does nothing.
			DisposeChart();

			base.Dispose();
		}

		private void WDMGraph_Resize(object sender, EventArgs e)
		{
			// Keeps the chart filling the whole control after every resize.
			chart.Size = this.Size;
		}

		private void InitChart()
		{
			// Create chart
			chart = new TChart();
			chart.Size = this.Size;
			ClearChart();

			// Setup panel
			chart.Panel.Color = Color.White;
			chart.Panel.BevelWidth = 0;

			// Disable display of header
			chart.Header.Visible = false;

			// Disable display of legend
			chart.Legend.Visible = false;

			// DIsable zoom
			chart.Zoom.Allow = false;

			// Add chart to control
			Controls.Add(chart);
		}


		public void ClearChart()
		{
			chart.Series.Clear();
		}

		private void DisposeChart()
		{
			if (chart != null)
			{
				chart.Dispose();
				chart = null;
			}
		}

        private void chart_MouseDown(object sender, MouseEventArgs e)
        {
            // Records where a drag starts, in pixels. The scroll is applied on release.
            myX0 = e.X;
            myY0 = e.Y;
         }

        private void chart_MouseUp(object sender, MouseEventArgs e)
        {
            myX1 = e.X;
            myY1 = e.Y;
            // CalcPosPoint turns each pixel x into a bottom-axis value. Scrolling by start minus
            // end makes the view follow the pointer: a leftward drag spanning 5 distance units
            // shows 5 units further along the seam.
            chart.Axes.Bottom.Scroll(chart.Axes.Bottom.CalcPosPoint(myX0) - chart.Axes.Bottom.CalcPosPoint(myX1),true);
        }

        public double SeamLength
        {
            get { return distance; }
        }

		/// <summary>
		/// Does nothing for a null or empty collection; otherwise it replaces every series. Series
		/// 0 holds the samples, and series 1 to 5 hold the mean, minor max, minor min, major max
		/// and major min, in the index order the loop relies on. Any exception is swallowed, which
		/// can leave the chart partly built.
		/// </summary>
		public void FillChart(WDM_Data_Converter.WDM_Signature_Points wdmSignaturePoints, WDM_Data_Converter.WdmAppSettings appSettings)
		{
			try
			{
				if(wdmSignaturePoints != null)
				{
					if(wdmSignaturePoints.Count > 0)
					{
						// Disable display of header
						chart.Header.Visible = false;

						// Disable display of legend
						chart.Legend.Visible = false;

						// Reset chart
						chart.Series.Clear();

						// Turn 3D off
						chart.Aspect.View3D = false;

						// Setup axes
						chart.Axes.Bottom.Title.Text = resourceManager.GetString("graph_axis_distance");


						// Setup left axis
						chart.Axes.Left.Title.Angle = 0;
						// Only voltage and current set a left-axis caption here. For any other
						// channel the caption is not changed.
						switch (channel)
						{
							case "voltage":
                                chart.Axes.Left.Title.Caption = resourceManager.GetString("graph_axis_voltage");
                                break;
							case "current":
                                chart.Axes.Left.Title.Caption = resourceManager.GetString("graph_axis_current");
                                break;
						}

                        // Add series
                        Steema.TeeChart.Styles.Line seriesSample = new Steema.TeeChart.Styles.Line();

                        // Chart preferences
                        seriesSample.Color = Color.Green;
                        // ColorEach makes each sample point use the colour passed to Add in the
                        // loop below.
                        seriesSample.ColorEach = true;

                        // Pointers
                        seriesSample.Pointer.Visible = true;
                        seriesSample.Pointer.HorizSize = 3;
                        seriesSample.Pointer.VertSize = 3;
                        seriesSample.Pointer.Pen.Color = Color.Transparent;
                        seriesSample.Pointer.Style = Steema.TeeChart.Styles.PointerStyles.Circle;

                        // Line
                        seriesSample.ColorEachLine = false;
                        seriesSample.Title = resourceManager.GetString("Sample");

                        // Add series to the chart
                        chart.Series.Add(seriesSample);
						

                        // Five plain lines for the limit curves. They must be added after the
                        // sample series so that their indexes are 1 to 5.
                        chart.Series.Add(new Steema.TeeChart.Styles.Line());
                        chart.Series.Add(new Steema.TeeChart.Styles.Line());
                        chart.Series.Add(new Steema.TeeChart.Styles.Line());
                        chart.Series.Add(new Steema.TeeChart.Styles.Line());
                        chart.Series.Add(new Steema.TeeChart.Styles.Line());
                        chart.Series[1].Title = resourceManager.GetString("Mean");
                        chart.Series[1].Color = Color.LightBlue;
						chart.Series[2].Title = resourceManager.GetString("Minor_Maximum");
                        chart.Series[2].Color = Color.CornflowerBlue;
						chart.Series[3].Title = resourceManager.GetString("Minor_Minimum");
                        chart.Series[3].Color = Color.CornflowerBlue;
						chart.Series[4].Title = resourceManager.GetString("Major_Maximum");
                        chart.Series[4].Color = Color.Blue;
						chart.Series[5].Title = resourceManager.GetString("Major_Minimum");
                        chart.Series[5].Color = Color.Blue;

                        // Plot data in all series
                        distance = 0.0f;
                        WDM_Data_Converter.wdm_data_point point;
                        distance_array = new double[wdmSignaturePoints.Count];
                        for (int i = 0; i < wdmSignaturePoints.Count; ++i)
						{
							switch (channel)
							{
								case "voltage":
                                    point = wdmSignaturePoints[i].voltage;
                                    break;
								case "current":
                                    point = wdmSignaturePoints[i].current;
                                    break;
								case "aux_1":
                                    point = wdmSignaturePoints[i].aux_1;
                                    break;
								case "aux_2":
                                    point = wdmSignaturePoints[i].aux_2;
                                    break;
                                default:
                                    point = wdmSignaturePoints[i].voltage;
							        break;
							}

                            // x advances by each sample's sample_dist. For example, distances 2,
                            // 2, 3 put the points at 2, 4 and 7.
                            distance = distance + wdmSignaturePoints[i].sample_dist;
                            distance_array[i] = distance;
                            // Major limits are tested first, so a value outside them is red even
                            // though it is also outside the minor band. With a minor band of 2..8
                            // and a major band of 0..10, a sample of 9 is orange, 11 is red and 7
                            // is green.
                            if ((point.sample_value > point.major_max) || (point.sample_value < point.major_min))
                                chart.Series[0].Add(distance, point.sample_value, "", Color.Red);
                            else if ((point.sample_value > point.minor_max) || (point.sample_value < point.minor_min))
                                chart.Series[0].Add(distance, point.sample_value, "", Color.Orange);
                            else
                                chart.Series[0].Add(distance, point.sample_value, "", Color.Green);
							
							// Each limit series gets one point per sample, at the same x as the
							// sample.
							chart.Series[1].Add(distance, point.mean_value,"",Color.LightBlue);
							chart.Series[2].Add(distance, point.minor_max,"",Color.CornflowerBlue);
							chart.Series[3].Add(distance, point.minor_min,"",Color.CornflowerBlue);
							chart.Series[4].Add(distance, point.major_max,"",Color.Blue);
							chart.Series[5].Add(distance, point.major_min,"",Color.Blue);

						}

                        // With few samples the axis extends one more step past the last point; for
                        // 2, 4, 7 that gives 7 + 7 - 4 = 10. With one sample the step is from 0.
                        // Otherwise the view shows the first AxisMax + 1 samples, and dragging
                        // scrolls the rest into view.
                        if (wdmSignaturePoints.Count <= appSettings.AxisMax)
                            chart.Axes.Bottom.SetMinMax(0, distance + distance_array[distance_array.Length - 1] - (distance_array.Length > 1 ? distance_array[distance_array.Length - 2] : 0));
                        else
                            chart.Axes.Bottom.SetMinMax(0, distance_array[appSettings.AxisMax]);
					}
				}
			}
			catch (Exception)	{} 
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// InitializeComponent always creates components, so when disposing is true the chart
			// is released here as well.
			if( disposing )
			{
				if( components != null )
				{
					DisposeChart();
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		}
		#endregion

    }
}
