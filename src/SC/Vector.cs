/*
 * An edge length plus the turn, l or r, made after it.
 */
namespace SC
{
	/// <summary>
	/// Vector.
	/// </summary>
	class Vector
	{
		public float len;
		public string lor;

		public Vector(float len, string lor)
		{
			this.len = len;
			this.lor = lor;
		}
	}
}
