/*
 * Mutable 2D coordinate; getPoints also stores an outline's area in x.
 */
namespace SC
{
	/// <summary>
	/// Point.
	/// </summary>
	class Point
	{
		public float x;
		public float y;

		public Point(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}
}
