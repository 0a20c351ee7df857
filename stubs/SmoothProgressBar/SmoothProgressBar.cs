// Stand-in for the SmoothProgressBar control, which can't be had here: a small UserControl that
// paints the filled share of its width in ProgressBarColor.
using System.Drawing;
using System.Windows.Forms;

namespace SmoothProgressBar
{
	public class SmoothProgressBar : UserControl
	{
		private int m_minimum = 0;
		private int m_maximum = 100;
		private int m_value = 0;
		private Color m_progressBarColor = Color.Blue;

		public int Minimum
		{
			get { return m_minimum; }
			set { m_minimum = value; Value = m_value; }
		}

		public int Maximum
		{
			get { return m_maximum; }
			set { m_maximum = value; Value = m_value; }
		}

		public int Value
		{
			get { return m_value; }
			set
			{
				m_value = System.Math.Max(m_minimum, System.Math.Min(m_maximum, value));
				Invalidate();
			}
		}

		public Color ProgressBarColor
		{
			get { return m_progressBarColor; }
			set { m_progressBarColor = value; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (m_maximum <= m_minimum)
			{
				return;
			}
			int width = (int)((long)ClientRectangle.Width * (m_value - m_minimum) / (m_maximum - m_minimum));
			using (SolidBrush brush = new SolidBrush(m_progressBarColor))
			{
				e.Graphics.FillRectangle(brush, 0, 0, width, ClientRectangle.Height);
			}
		}
	}
}
