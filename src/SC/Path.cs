/*
 * Walk state for addPoint: it starts at the origin heading in direction 4 (negative y), with the
 * origin as its first point.
 */
using System.Collections;

namespace SC
{
	/// <summary>
	/// Path.
	/// </summary>
	class Path
	{
		public int dir = 4;
		public ArrayList lines = new ArrayList();
		public ArrayList points = new ArrayList();
		public Point starPoint = new Point(0f, 0f);
		public Point endPoint = new Point(0f, 0f);

		public Path()
		{
			points.Add(new Point(0f, 0f));
		}
	}
}
