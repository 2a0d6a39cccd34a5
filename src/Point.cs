using System;

namespace galnerix
{
	namespace Document
	{
		/// <summary>
		/// Represents a point by its coordinates as integer.
		/// </summary>
		[Serializable]
		public struct Point : System.IEquatable<Point>
		{
			/// <included/>
			public System.Int32 X;

			/// <included/>
			public System.Int32 Y;

			/// <included/>
			public Point(int x, int y)
			{
				// Coordinates are stored as given with no range check, and negative values are
				// kept.
				X = x;

				Y = y;
			}

			/// <summary>
			/// Initializes a new instance of the Point struct to replicate the specified Point instance.
			/// </summary>
			/// <param name="point">The Point instance</param>
			public Point(Point point)
			{
				X = point.X;

				Y = point.Y;
			}

			/// <summary>
			/// Determines whether the specified Point represents the same point as the current Point instance.
			/// </summary>
			/// <param name="point">The Point instance to test for equality</param>
			/// <returns>True if the specified Point is equal to the current Point instance; otherwise, false.</returns>
			public bool Equals(Point point)
			{
				// Equality is by value on both coordinates: (3, 4) equals (3, 4) but not (4, 3).
				return ((X == point.X) && (Y == point.Y));
			}
		}
}
}
