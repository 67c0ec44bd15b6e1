/*
 * Builds closed outlines made of axis-aligned edges from a list of edge lengths by searching left
 * and right turns after each edge. gen walks the lengths recursively, pushing Vectors onto the
 * shared stack. evaluate prunes partial walks, and finalEvaluate accepts complete ones, which are
 * copied into vectors. calc replays each accepted sequence with addPoint into a Path, snaps the
 * closing vertex onto an axis and drops self-crossing ones. getPoints turns the rest into point
 * lists tagged with their area and sorts them. The static helpers compute area, centroid and
 * containment for such lists.
 */
using System;
using System.Collections;

namespace SC
{
	/// <summary>
	/// Chart generator.
	/// </summary>
	class ChartGenerator
	{
		/// <summary>
		/// Finally evaluate.
		/// </summary>
		private static float EVALUATE_FINAL_START_END_DISTANCE = 0.3f;
		
		/// <summary>
		/// Finally evaluate.
		/// </summary>
		private static float EVALUATE_FINAL_MIN_AREA = 0.1f;

		/// <summary>
		/// Evaluate.
		/// </summary>
		private static int EVALUATE_START_END_DISTANCE = 25;
		
		/// <summary>
		/// Evaluate.
		/// </summary>
		private static int EVALUATE_SAME_DIR = 6;
		
		/// <summary>
		/// Evaluate.
		/// </summary>
		private static int EVALUATE_NOT_SAME_DIR = 6;
		
		/// <summary>
		/// Lengths.
		/// </summary>
		private float[] lengths;
		
		/// <summary>
		/// Stack.
		/// </summary>
		private ArrayList stack = new ArrayList();
		
		/// <summary>
		/// Vector list.
		/// </summary>
		private ArrayList vectors = new ArrayList();

		/// <summary>
		/// Gets the points.
		/// </summary>
		/// <returns>The points.</returns>
		/// <param name="lengths">Lengths.</param>
		public ArrayList getPoints(float[] lengths)
		{
			this.lengths = lengths;
			ArrayList outlines = new ArrayList();
			ArrayList paths = calc(lengths);
			for (int i = 0; i < paths.Count; i++)
			{
				Path path = (Path)paths[i];
				ArrayList outline = new ArrayList();
				outlines.Add(outline);
				// Stops one short, so the final point, which calc leaves near the origin, is
				// dropped and the outline closes implicitly.
				for (int j = 0; j < path.points.Count - 1; j++)
				{
					Point item = (Point)path.points[j];
					outline.Add(item);
				}
				float area = calcArea(outline);
				// Appends the signed area as a Point (area, 0). PathAreaComparer reads it, so
				// callers must not treat this last entry as a vertex.
				outline.Add(new Point(area, 0f));
			}

			outlines.Sort(new ChartGenerator.PathAreaComparer());
			// The list is sorted smallest area first. With seven or more outlines, positions 0 and
			// 1 swap with 5 and 6, so areas 1 to 7 become 6,7,3,4,5,1,2.
			if (outlines.Count > 6) {
				object tmp = outlines[0];
				outlines[0] = outlines[5];
				outlines[5] = tmp;

				tmp = outlines[1];
				outlines[1] = outlines[6];
				outlines[6] = tmp;
			} 

			return outlines;
		}
		/// <summary>
		/// Calcs the area.
		/// </summary>
		/// <returns>The area.</returns>
		/// <param name="points">Points.</param>
		public static float calcArea(ArrayList points)
		{
			int index = 0;
			float twiceArea = 0f;
			// Shoelace sum in the form (x1-x2)(y1+y2), including the closing edge from last to
			// first. It is positive when the outline runs counterclockwise with y up:
			// (0,0),(1,0),(1,1),(0,1) sums to 2 and returns 1. An empty list throws on points[0].
			while (index < (points.Count - 1))
			{
				Point point = (Point)points[index];
				Point point2 = (Point)points[index + 1];
				twiceArea += (point.x - point2.x) * (point.y + point2.y);
				index++;
			}
			Point point3 = (Point)points[index];
			Point point4 = (Point)points[0];
			twiceArea += (point3.x - point4.x) * (point3.y + point4.y);
			return (twiceArea / 2f);
		}

		/// <summary>
		/// Gets the centroid.
		/// </summary>
		/// <returns>The centroid.</returns>
		/// <param name="points">Points.</param>
		public static Point getCentroid(ArrayList points)
		{
			Point point = (Point)points[0];
			Point point2 = (Point)points[points.Count - 1];
			// Closes an open outline by appending its first point, which changes the caller's list
			// in place.
			if ((point.x != point2.x) || (point.y != point2.y))
			{
				points.Add(point);
			}
			float twiceArea = 0f;
			float xSum = 0f;
			float ySum = 0f;
			int count = points.Count;
			int index = 0;
			int i = count - 1;
			// Polygon centroid: each edge from the previous vertex i to index adds its cross
			// product to twice the area and weights the coordinate sums. The reversed vertex order
			// flips every term and the area alike, so the ratio is unchanged. Zero area yields NaN
			// or infinity.
			while (index < count)
			{
				Point point3 = (Point)points[index];
				Point point4 = (Point)points[i];
				float cross = (point3.x * point4.y) - (point4.x * point3.y);
				twiceArea += cross;
				xSum += (point3.x + point4.x) * cross;
				ySum += (point3.y + point4.y) * cross;
				i = index++;
			}
			float sixArea = twiceArea * 3f;
			return new Point(xSum / sixArea, ySum / sixArea);
		}
		
		/// <summary>
		/// Determines whether this instance is inside the specified points point.
		/// </summary>
		/// <returns><c>true</c> if this instance is inside the specified points point; otherwise, <c>false</c>.</returns>
		/// <param name="points">Points.</param>
		/// <param name="point">point.</param>
		public static bool isInside(ArrayList points, Point point)
		{
			int crossings = 0;
			float prevX = ((Point)points[points.Count - 1]).x;
			float prevY = ((Point)points[points.Count - 1]).y;
			float curX;
			float curY;
			// Even-odd test along a ray from the point toward +x. Horizontal edges and edges
			// wholly left of the point are skipped, edges wholly right within the y range count
			// directly, and the rest compare x at that height.
			for (int j = 0;j < points.Count; prevX = curX, prevY = curY, j++)
			{
				curX = ((Point)points[j]).x;
				curY = ((Point)points[j]).y;
				if (curY != prevY)
				{
					float minX;
					if (curX < prevX)
					{
						if (point.x >= prevX) 
							continue;
						minX = curX;
					}
					else
					{
						if (point.x >= curX) 
							continue;
						minX = prevX;
					}
					double dx;
					double dy;
					if (curY < prevY)
					{
						// The half-open y range counts a vertex shared by two edges only once.
						if ((point.y < curY) || (point.y >= prevY)) 
							continue;
						if (point.x < minX) 
						{
							crossings++;
							continue;
						}
						dx = point.x - curX;
						dy = point.y - curY;
					}
					else
					{
						if ((point.y < prevY) || (point.y >= curY)) 
							continue;
						if (point.x < minX)
						{
							crossings++;
							continue;
						}
						dx = point.x - prevX;
						dy = point.y - prevY;
					}
					// The edge's x offset from its lower endpoint at the point's height is dy
					// times its inverse slope. The ray crosses when the point lies left of that.
					if (dx < ((dy / (prevY - curY)) * (prevX - curX))) crossings++;
				}
			}

			return ((crossings & 1) != 0);
		}
		
		/// <summary>
		/// Calc the specified lengths.
		/// </summary>
		/// <returns>The calc.</returns>
		/// <param name="lengths">Lengths.</param>
		private ArrayList calc(float[] lengths)
		{
			ArrayList paths = new ArrayList();
			// Fills vectors with every accepted turn sequence of these lengths, first turn left, then
			// first turn right.
			vectors.Clear();
			gen("l", lengths);
			gen("r", lengths);
			for (int i = 0; i < vectors.Count; i++)
			{
				ArrayList turns = (ArrayList)vectors[i];
				Path path = new Path();
				for (int j = 0; j < turns.Count; j++)
				{
					Vector vector = (Vector)turns[j];
					addPoint(path, vector.len, vector.lor);
				}
				// Only sequences 0 to 32 are processed; index 33 ends the loop.
				if (i > 32)
				{
					break;
				}
				// Zeroes the smaller coordinate of the vertex before the end, so the closing edge
				// runs along an axis to the origin; (3, 0.2) becomes (3, 0). Point is shared by
				// reference with both adjoining lines, so intersect already sees the snapped
				// vertex.
				Point point = (Point)path.points[path.points.Count - 2];
				if (Math.Abs(point.x) < Math.Abs(point.y))
				{
					point.x = 0f;
				}
				else
				{
					point.y = 0f;
				}
                if (intersect(path.lines))
                {
                    continue;
                }
				((Line)path.lines[path.lines.Count - 2]).endPoint = point;
				((Line)path.lines[path.lines.Count - 1]).startPoint = point;
				((Line)path.lines[path.lines.Count - 1]).endPoint = path.starPoint;
				path.points[path.points.Count - 2] = point;
				paths.Add(path);
            }

			return paths;
		}
		
		/// <summary>
		/// Finals the evaluate.
		/// </summary>
		/// <returns>The evaluate.</returns>
		private int finalEvaluate()
		{
			Path path = new Path();
			for (int i = 0; i < stack.Count; i++)
			{
				Vector vector = (Vector)stack[i];
				addPoint(path, vector.len, vector.lor);
			}
			// The end must lie within 0.4 of the start (0.3 plus 0.1).
			if (ChartGenerator.EVALUATE_FINAL_START_END_DISTANCE + 0.1f < distance(path.endPoint.x, path.endPoint.y, path.starPoint.x, path.starPoint.y))
			{
				return -10;
			}
			// Requires area above 0.1, so the outline must run counterclockwise with y up.
			if (ChartGenerator.calcArea(path.points) <= ChartGenerator.EVALUATE_FINAL_MIN_AREA)
			{
				return -10;
			}
			// Each l counts -1 and each r +1, and more lefts than rights rejects. Lengths 1,1,1,1
			// with turns r,r,r,l trace (0,-1),(1,-1),(1,0),(0,0): gap 0, area 1, balance 2,
			// accepted.
			int turnBalance = 0;
			for (int j = 0; j < stack.Count; j++)
			{
				Vector vector2 = (Vector)stack[j];
				
				if ("l"== (vector2.lor))
				{
					turnBalance--;
				}
				else if ("r"== (vector2.lor))
				{
					turnBalance++;
				}
			}
			if (turnBalance < 0)
			{
				return -10;
			}
			if (intersect(path.lines))
			{
				return -10;
			}
			if (0 > calcArea(path.points))
			{
				return -10;
			}
			return 1;
		}
		
		/// <summary>
		/// Evaluate this instance.
		/// </summary>
		/// <returns>The evaluate.</returns>
		private int evaluate()
		{
			Path path = new Path();
			for (int i = 0; i < stack.Count; i++)
			{
				Vector vector = (Vector)stack[i];
				addPoint(path, vector.len, vector.lor);
			}
			ArrayList lines = path.lines;
			Line line = (Line)lines[lines.Count - 1];
			if (lines.Count > 4)
			{
				for (int j = 1; j < (lines.Count - 2); j++)
				{
					Line line2 = (Line)lines[j];
					if (intersect0(line2.startPoint, line2.endPoint, line.startPoint, line.endPoint))
					{
						return -10;
					}
				}
			}
			// Prunes walks that have drifted more than 25 units from the origin.
			if (ChartGenerator.EVALUATE_START_END_DISTANCE < distance(path.endPoint.x, path.endPoint.y, path.starPoint.x, path.starPoint.y))
			{
				return -10;
			}
			// sameDirCount counts repeats of the previous turn, and notSameDirCount counts
			// consecutive changes, with the first turn counting as a change. Eight equal turns in
			// a row reach 7 and are rejected, as are seven alternating turns from the start.
			string lastLor = string.Empty;
			int sameDirCount = 0;
			int notSameDirCount = 0;
			for (int k = 0; k < stack.Count; k++)
			{
				Vector vector2 = (Vector)stack[k];
				if (lastLor.Equals(vector2.lor))
				{
					sameDirCount++;
					notSameDirCount = 0;
				}
				else
				{
					sameDirCount = 0;
					notSameDirCount++;
				}
				if ((sameDirCount > ChartGenerator.EVALUATE_SAME_DIR) || (notSameDirCount > ChartGenerator.EVALUATE_NOT_SAME_DIR))
				{
					return -10;
				}
				lastLor = vector2.lor;
			}

			return 1;
		}
		
		/// <summary>
		/// Gen the specified lor and lengths.
		/// </summary>
		/// <param name="lor">Lor.</param>
		/// <param name="lengths">Lengths.</param>
		private void gen(string lor, float[] lengths)
		{
			// Pushes, prunes, recurses and pops, so the shared stack leaves each call as it
			// entered. An empty lengths array throws here.
			stack.Add(new Vector(lengths[0], lor));
			if (0 > evaluate())
			{
				stack.RemoveAt(stack.Count - 1);
				return;
			}
			if (lengths.Length == 1)
			{
				if (0 < finalEvaluate())
				{
					// A snapshot of the stack is stored, because the stack itself keeps changing.
					vectors.Add(new ArrayList(stack));
				}
				stack.RemoveAt(stack.Count - 1);
			}
			else
			{
				float[] restLengths = new float[lengths.Length - 1];
				Array.ConstrainedCopy(lengths, 1, restLengths, 0, lengths.Length - 1);
				gen("l", restLengths);
				// With more lengths before it, the last length is tried only with l. That turn
				// moves no point and only enters the balance and run counts.
				if (restLengths.Length > 1)
				{
					gen("r", restLengths);
				}
				stack.RemoveAt(stack.Count - 1);
			}
		}
		
		/// <summary>
		/// Adds the point.
		/// </summary>
		/// <param name="path">Path.</param>
		/// <param name="len">Length.</param>
		/// <param name="lor">Lor.</param>
		private void addPoint(Path path, float len, string lor)
		{
			Point point = path.endPoint;
			int dir = path.dir;
			Point point2 = new Point(0f, 0f);
			// Direction 1 is +x, 2 is +y, 3 is -x and 4 is -y. The edge is drawn first; then l
			// cycles 1,4,3,2 and r cycles 1,2,3,4.
			switch (dir)
			{
				case 1:
				{
					point2.x = point.x + len;
					point2.y = point.y;
					path.dir = 
						("l" == lor) ? 4 : 2;
					break;
				}
				case 2:
				{
					point2.x = point.x;
					point2.y = len + point.y;
					path.dir = 
						("l" == lor) ? 1 : 3;
					break;
				}
				case 3:
				{
					point2.x = point.x - len;
					point2.y = point.y;
					path.dir = 
						("l" == lor) ? 2 : 4;
					break;
				}
				case 4:
				{
					point2.x = point.x;
					point2.y = point.y - len;
					path.dir = 
						("l" == lor) ? 3 : 1;
					break;
				}
			}
			path.lines.Add(new Line(point, point2));
			path.points.Add(point2);
			// The new Point becomes the next edge's start, so neighbouring lines share one object.
			path.endPoint = point2;
		}
		
		/// <summary>
		/// Intersect the specified lines.
		/// </summary>
		/// <param name="lines">Lines.</param>
		private static bool intersect(ArrayList lines)
		{
			for (int i = 0; i < lines.Count; i++)
			{
				Line line = (Line)lines[i];
				for (int j = 0; j < lines.Count; j++)
				{
					// Skips neighbours, and the first and last count as neighbours because the
					// outline is closed. Neighbours share an endpoint, which intersect0 reports as
					// a hit.
					if (((j == (i - 1)) || (j == i)) || (j == (i + 1)))
					{
						continue;
					}
					if ((((i == (lines.Count - 1)) && (j == 0)) || ((j == (lines.Count - 1)) && (i == 0))))
					{
						continue;
					}
					Line line2 = (Line)lines[j];
					if (intersect0(line.startPoint, line.endPoint, line2.startPoint, line2.endPoint))
					{
						return true;
					}
				}
			}

			return false;
		}
		
		/// <summary>
		/// Distance the specified x1, y1, x2 and y2.
		/// </summary>
		/// <param name="x1">X1.</param>
		/// <param name="y1">Y1.</param>
		/// <param name="x2">X2.</param>
		/// <param name="y2">Y2.</param>
		private static float distance(float x1, float y1, float x2, float y2)
		{
			x1 -= x2;
			y1 -= y2;
			return (float)System.Math.Sqrt((x1 * x1) + (y1 * y1));
		}
		
		/// <summary>
		/// Intersect0 the specified p1, p2, p3 and p4.
		/// </summary>
		/// <param name="p1">P1.</param>
		/// <param name="p2">P2.</param>
		/// <param name="p3">P3.</param>
		/// <param name="p4">P4.</param>
		private static bool intersect0(Point p1, Point p2, Point p3, Point p4)
		{
			// A zero orientation means an endpoint touches the other segment, which counts as a
			// hit. Otherwise each segment's endpoints must straddle the other.
			int d1 = relativeCCW(p1.x, p1.y, p2.x, p2.y, p3.x, p3.y);
			if (d1 == 0)
			{
				return true;
			}
			int d2 = relativeCCW(p1.x, p1.y, p2.x, p2.y, p4.x, p4.y);
			if (d2 == 0)
			{
				return true;
			}
			int d3 = relativeCCW(p3.x, p3.y, p4.x, p4.y, p1.x, p1.y);
			if (d3 == 0)
			{
				return true;
			}
			int d4 = relativeCCW(p3.x, p3.y, p4.x, p4.y, p2.x, p2.y);
			if (d4 == 0)
			{
				return true;
			}
			return ((((d1 * d2) < 0) && ((d3 * d4) < 0)));

		}
		
		/// <summary>
		/// Relatives the C.C.W.
		/// </summary>
		/// <returns>The C.C.W.</returns>
		/// <param name="x1">X1.</param>
		/// <param name="y1">Y1.</param>
		/// <param name="x2">X2.</param>
		/// <param name="y2">Y2.</param>
		/// <param name="px">Px.</param>
		/// <param name="py">Py.</param>
		private static int relativeCCW(float x1, float y1, float x2, float y2, float px, float py)
		{
			x2 -= x1;
			y2 -= y1;
			px -= x1;
			py -= y1;
			// Gives the sign of p against the segment; for a collinear p it gives -1 behind the
			// start, 1 past the end and 0 on it. For the segment (0,0)-(2,0), (1,1) gives -1,
			// (1,0) gives 0 and (3,0) gives 1.
			float ccw = (px * y2) - (py * x2);
			if (ccw == 0)
			{
				ccw = (px * x2) + (py * y2);
				if (ccw > 0)
				{
					px -= x2;
					py -= y2;
					ccw = (px * x2) + (py * y2);
					if (ccw < 0)
					{
						ccw = 0f;
					}
				}
			}
			return ((ccw < 0) ? -1 : ((ccw > 0) ? 1 : 0));
		}
		
		/// <summary>
		/// Path area comparer.
		/// </summary>
		public class PathAreaComparer : IComparer
		{
			/// <summary>
			/// Compare the specified x and y.
			/// </summary>
			/// <param name="x">The x coordinate.</param>
			/// <param name="y">The y coordinate.</param>
			int IComparer.Compare(object x, object y)
			{
				ArrayList list = (ArrayList)x;
				ArrayList list2 = (ArrayList)y;
				Point point = (Point)list[list.Count - 1];
				Point point2 = (Point)list2[list2.Count - 1];

                // Ascending by the area getPoints appended as the last Point.
                return point.x.CompareTo(point2.x);
			}
		}
	}
}
