/*
 * A circle given by center and radius, with overlap and containment tests that compare squared
 * distances and so need no square root.
 */
using UnityEngine;

namespace TinyArmies
{
	public class Circle
	{
		public Vector2 Center;
		public float Radius;

		public Circle()
		{

		}

		public bool Intersects(Circle circle)
		{
			var x = Center.x - circle.Center.x;
			var y = Center.y - circle.Center.y;

			var d = circle.Radius + Radius;

			return x * x + y * y <= d * d;
		}

		public bool Contains(Circle circle)
		{
			if (circle.Radius > Radius)
			{
				return false;
			}

			var x = Center.x - circle.Center.x;
			var y = Center.y - circle.Center.y;

			// With radii 5 and 2, the centers may be at most 3 apart. The earlier radius check
			// keeps d from going negative.
			var d = Radius - circle.Radius;

			return x * x + y * y <= d * d;
		}
	}
}
