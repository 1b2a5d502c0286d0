// Stand-in for the chart control (a renderer that can't be had here). It keeps each series' points and
// paints them: every series as a line through its points within the bottom axis range, the left axis
// fitted to the points, a dot a point in that point's colour where the pointer is visible, and the axis
// titles. The bottom axis can be set and scrolled.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Steema.TeeChart.Styles;

namespace Steema.TeeChart.Drawing
{
	public class ChartPen
	{
		public Color Color { get; set; }
	}
}

namespace Steema.TeeChart.Styles
{
	public enum PointerStyles
	{
		Circle
	}

	public class Series
	{
		public string Title { get; set; }
		public Color Color { get; set; }
		public readonly List<double> XValues = new List<double>();
		public readonly List<double> YValues = new List<double>();
		public readonly List<Color> Colors = new List<Color>();

		public int Count
		{
			get { return XValues.Count; }
		}

		/// <summary>
		/// The text argument is dropped here, whereas TeeChart keeps it as the point's label.
		/// </summary>
		public int Add(double x, double y, string text, Color color)
		{
			XValues.Add(x);
			YValues.Add(y);
			Colors.Add(color);
			return Count - 1;
		}
	}

	public class SeriesPointer
	{
		public bool Visible { get; set; }
		public int HorizSize { get; set; }
		public int VertSize { get; set; }
		public PointerStyles Style { get; set; }
		public readonly Steema.TeeChart.Drawing.ChartPen Pen = new Steema.TeeChart.Drawing.ChartPen();
	}

	public class Line : Series
	{
		public bool ColorEach { get; set; }
		public bool ColorEachLine { get; set; }
		public readonly SeriesPointer Pointer = new SeriesPointer();
	}
}

namespace Steema.TeeChart.Pocket
{
	public class TChart : Control
	{
		private const int MarginLeft = 60, MarginRight = 10, MarginTop = 10, MarginBottom = 40;

		public TChart()
		{
			Series = new SeriesCollection(this);
			Axes = new ChartAxes(this);
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
		}

		public readonly SeriesCollection Series;
		public readonly ChartAxes Axes;
		public readonly ChartPanel Panel = new ChartPanel();
		public readonly Visibility Header = new Visibility(), Legend = new Visibility();
		public readonly ChartZoom Zoom = new ChartZoom();
		public readonly ChartAspect Aspect = new ChartAspect();

		internal Rectangle PlotArea
		{
			get { return Rectangle.FromLTRB(MarginLeft, MarginTop, Math.Max(MarginLeft + 1, Width - MarginRight), Math.Max(MarginTop + 1, Height - MarginBottom)); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(Panel.Color);
			Rectangle area = PlotArea;
			g.DrawRectangle(Pens.Gray, area);
			List<Series> shown = Series.Where(s => s.Count > 0).ToList();
			if (shown.Count == 0)
				return;
			double bottomMin = Axes.Bottom.Minimum, bottomMax = Axes.Bottom.Maximum;
			if (Axes.Bottom.Automatic)
			{
				bottomMin = shown.Min(s => s.XValues.Min());
				bottomMax = shown.Max(s => s.XValues.Max());
			}
			// The left axis is always fitted to the points with a margin of a twentieth of their
			// spread at each end, even after Axes.Left.SetMinMax, which TeeChart honours.
			double leftMin = shown.Min(s => s.YValues.Min()), leftMax = shown.Max(s => s.YValues.Max());
			double margin = leftMax > leftMin ? (leftMax - leftMin) / 20 : 1;
			leftMin -= margin;
			leftMax += margin;
			if (bottomMax <= bottomMin)
				bottomMax = bottomMin + 1;
			Func<double, double, PointF> toPixel = (x, y) => new PointF(
				(float)(area.Left + (x - bottomMin) * area.Width / (bottomMax - bottomMin)),
				(float)(area.Bottom - (y - leftMin) * area.Height / (leftMax - leftMin)));

			using (Font font = new Font(FontFamily.GenericSansSerif, 8f))
			{
				g.DrawString(leftMax.ToString("0.##"), font, Brushes.Black, 2, area.Top);
				g.DrawString(leftMin.ToString("0.##"), font, Brushes.Black, 2, area.Bottom - 12);
				g.DrawString(bottomMin.ToString("0.##"), font, Brushes.Black, area.Left, area.Bottom + 2);
				string max = bottomMax.ToString("0.##");
				g.DrawString(max, font, Brushes.Black, area.Right - g.MeasureString(max, font).Width, area.Bottom + 2);
				g.DrawString(Axes.Left.Title.Text, font, Brushes.Black, 2, area.Top + area.Height / 2 - 6);
				SizeF title = g.MeasureString(Axes.Bottom.Title.Text, font);
				g.DrawString(Axes.Bottom.Title.Text, font, Brushes.Black, area.Left + (area.Width - title.Width) / 2, area.Bottom + 20);
			}

			g.SetClip(area);
			foreach (Series series in shown)
			{
				List<int> visible = Enumerable.Range(0, series.Count)
					.Where(i => series.XValues[i] >= bottomMin && series.XValues[i] <= bottomMax).ToList();
				PointF[] points = visible.Select(i => toPixel(series.XValues[i], series.YValues[i])).ToArray();
				if (points.Length > 1)
					using (Pen pen = new Pen(series.Color))
						g.DrawLines(pen, points);
				Line line = series as Line;
				if (line == null || !line.Pointer.Visible)
					continue;
				for (int k = 0; k < points.Length; k++)
					using (Brush brush = new SolidBrush(line.ColorEach ? series.Colors[visible[k]] : series.Color))
						g.FillEllipse(brush, points[k].X - line.Pointer.HorizSize, points[k].Y - line.Pointer.VertSize,
							2 * line.Pointer.HorizSize, 2 * line.Pointer.VertSize);
			}
		}
	}

	public class SeriesCollection : IEnumerable<Series>
	{
		private readonly List<Series> list = new List<Series>();
		private readonly Control chart;

		internal SeriesCollection(Control chart)
		{
			this.chart = chart;
		}

		public Series this[int index]
		{
			get { return list[index]; }
		}

		public int Count
		{
			get { return list.Count; }
		}

		public void Add(Series series)
		{
			list.Add(series);
			chart.Invalidate();
		}

		public void Clear()
		{
			list.Clear();
			chart.Invalidate();
		}

		public IEnumerator<Series> GetEnumerator()
		{
			return list.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}

	public class ChartAxes
	{
		internal ChartAxes(TChart chart)
		{
			Bottom = new Axis(chart);
			Left = new Axis(chart);
		}

		public Axis Bottom { get; private set; }
		public Axis Left { get; private set; }
	}

	public class Axis
	{
		private readonly TChart chart;

		internal Axis(TChart chart)
		{
			this.chart = chart;
			Automatic = true;
		}

		public readonly AxisTitle Title = new AxisTitle();
		public bool Automatic { get; private set; }
		public double Minimum { get; private set; }
		public double Maximum { get; private set; }

		public void SetMinMax(double min, double max)
		{
			Automatic = false;
			Minimum = min;
			Maximum = max;
			chart.Invalidate();
		}

		/// <summary>Moves the shown range by delta axis units.</summary>
		public void Scroll(double delta, bool checkLimits)
		{
			// checkLimits is ignored, so the range always moves by the full delta, whereas
			// TeeChart, when checkLimits is true, stops the scroll at the series' limits.
			SetMinMax(Minimum + delta, Maximum + delta);
		}

		/// <summary>The axis value at pixel x of the chart for the current range and width.</summary>
		public double CalcPosPoint(int x)
		{
			Rectangle area = chart.PlotArea;
			// While the axis is automatic, Minimum and Maximum are still 0, so every x gives 0
			// here, whereas TeeChart maps x against the range it last drew.
			return Minimum + (x - area.Left) * (Maximum - Minimum) / area.Width;
		}
	}

	public class AxisTitle
	{
		public string Text { get; set; }
		public int Angle { get; set; }

		public string Caption
		{
			get { return Text; }
			set { Text = value; }
		}
	}

	public class ChartPanel
	{
		public Color Color { get; set; }
		public int BevelWidth { get; set; }
	}

	public class Visibility
	{
		public bool Visible { get; set; }
	}

	public class ChartZoom
	{
		public bool Allow { get; set; }
	}

	public class ChartAspect
	{
		public bool View3D { get; set; }
	}
}
