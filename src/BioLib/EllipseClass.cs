/*
 * Tests whether a point lies inside an axis-aligned ellipse given by its bounding rectangle. It
 * uses the two-focus rule: a point is inside when its distances to the two foci add up to no more
 * than the length of the major axis.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BioLib
{
	public class EllipseClass
	{
		private Point m_Focus1;
		private Point m_Focus2;
		private int m_2a;
		private int m_Left;
		private int m_Right;

		// the axis-aligned ellipse inscribed in r, as System.Drawing draws an ellipse from its bounding rectangle
		public EllipseClass(Rectangle r)
		{
			double a=Math.Max(r.Width, r.Height)/2.0;
			double b=Math.Min(r.Width, r.Height)/2.0;
			// Example: a 10x6 rectangle at the origin gives a=5, b=3, c=4, foci (1,3) and (9,3),
			// and m_2a=10. The point (5,0) is 5 from each focus, a sum of 10, so it counts as
			// inside.
			int c=Convert.ToInt32(Math.Sqrt(a*a-b*b));
			int centreX=r.X+r.Width/2;
			int centreY=r.Y+r.Height/2;

			if (r.Width>=r.Height)
			{
				m_Focus1=new Point(centreX-c, centreY);
				m_Focus2=new Point(centreX+c, centreY);
			}
			else
			{
				m_Focus1=new Point(centreX, centreY-c);
				m_Focus2=new Point(centreX, centreY+c);
			}
			m_2a=Math.Max(r.Width, r.Height);
			m_Left=r.Left;
			m_Right=r.Right;
		}
		
		public bool PointInEllipse(int x, int y)
		{
			int dist1;
			int dist2;
			
			dist1=GetDistance(x,y,m_Focus1.X, m_Focus1.Y);
			dist2=GetDistance(x,y,m_Focus2.X, m_Focus2.Y);
			return (dist1+dist2)<=m_2a;

		}

		public int Left()
		{
			return (m_Left);
		}

		public int Right()
		{
			return (m_Right);
		}

		private int GetDistance(int x1, int y1, int x2, int y2)
		{
			// Distances are rounded to whole pixels, so points right at the edge can fall on
			// either side.
			return (Convert.ToInt32(Math.Sqrt(Math.Pow(x1-x2,2)+Math.Pow(y1-y2,2))));
		}
	}
}
