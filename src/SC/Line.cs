/*
 * Edge between two Points; addPoint shares each vertex with the neighbouring line.
 */
namespace SC
{
	/// <summary>
	/// Line.
	/// </summary>
	class Line
	{
		public Point startPoint;
		public Point endPoint;

		public Line(Point startPoint, Point endPoint)
		{
			this.startPoint = startPoint;
			this.endPoint = endPoint;
		}
	}
}
