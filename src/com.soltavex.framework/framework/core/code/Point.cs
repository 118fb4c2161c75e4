using System;
using UnityEngine;

namespace SoltaVex.Core
{
	/// <summary>
	/// Stores a pair of integer 2D coordinates.
	/// </summary>
	[Serializable]
	public struct Point : IEquatable<Point> {
		/// <summary>
		/// The x.
		/// </summary>
		public int x;
		/// <summary>
		/// The y.
		/// </summary>
		public int y;
		/// <summary>
		/// Initializes a new instance of the <see cref="SoltaVex.Core.Point"/> struct.
		/// </summary>
		/// <param name="posX">Position x.</param>
		/// <param name="posY">Position y.</param>
		public Point(int posX, int posY) {
			this.x = posX;
			this.y = posY;
		}
		/// <summary>
		/// Gets the distance between two Points.
		/// </summary>
		/// <returns>The distance to the specified Point.</returns>
		/// <param name="coord">Specified point.</param>
		public int DistanceTo(Point coord) {
			int distance = 0;
			Point temp = new Point(x, y);
			while (temp != coord) {
				if(temp.x > coord.x)
					temp.x--;
				else if(temp.x < coord.x)
					temp.x++;
				
				if(temp.y > coord.y)
					temp.y--;
				else if(temp.y < coord.y)
					temp.y++;
				distance++;
			}
			return distance;
		}
		/// <summary>
		/// Gets a Point to the right based on the coordinates of the current Point
		/// </summary>
		/// <returns>The right coordinates.</returns>
		public Point GetRight() {
			if(x == 0)
				return new Point(y, 0);

			if(y == 0)
				return new Point(0, -x);

			if(x * y > 0)
				return new Point(x, -y);

			return new Point(-x, y);
		}
		/// <summary>
		/// Gets as vector the coordinates.
		/// </summary>
		/// <returns>The vector3 of the coordinates.</returns>
		public Vector3 GetVectorForward() {
            return new Vector3(x, 0, y).normalized;
		}
		/// <summary>
		/// Gets the right current as vector3
		/// </summary>
		/// <returns>The right.</returns>
		public Vector3 GetVectorRight() {
            return Quaternion.AngleAxis(90, Vector3.up) * new Vector3(x, 0, y);
		}
		/// <summary>
		/// Clamps as x -1, 0 or 1 and also y -1, 0 or 1
		/// </summary>
		public void Normalize() {
			this.x = Math.Max(this.x, -1);
			this.x = Math.Min(this.x, 1);
			this.y = Math.Max(this.y, -1);
			this.y = Math.Min(this.y, 1);
		}
		/// <summary>
		/// Current point normalized
		/// </summary>
		/// <value>The normalized.</value>
		public Point normalized {
			get {
				Point coord = new Point(x, y);
				coord.Normalize();

				return coord;
			}
		}
		/// <summary>
		/// Gets Point (0,0)
		/// </summary>
		/// <value>The zero.</value>
		public static Point zero { get { return new Point(0, 0); } }

		/// <summary>
		/// Compares the equivalence of the two Points using ==
		/// </summary>
		/// <param name="coord1">Coord1.</param>
		/// <param name="coord2">Coord2.</param>
		public static bool operator ==(Point coord1, Point coord2) {
			return coord1.x == coord2.x && coord1.y == coord2.y;
		}
		/// <summary>
		/// Compares the equivalence of the two Points using !=
		/// </summary>
		/// <param name="coord1">Coord1.</param>
		/// <param name="coord2">Coord2.</param>
		public static bool operator !=(Point coord1, Point coord2) {
			return coord1.x != coord2.x || coord1.y != coord2.y;
		}
		/// <summary>
		/// Checks if the coordinates are before in the board
		/// </summary>
		/// <param name="coord1">Coord1.</param>
		/// <param name="coord2">Coord2.</param>
		public static bool operator <=(Point coord1, Point coord2) {
			return coord1.x <= coord2.x && coord1.y <= coord2.y;
		}
		/// <summary>
		/// Compares x or y to and integer and returns if coordinates are valid
		/// </summary>
		/// <param name="coord1">Coord1.</param>
		/// <param name="num">Number.</param>
		public static bool operator <=(Point coord1, int num) {
			return coord1.x <= num && coord1.y <= num;
		}
		/// <summary>
		/// Checks if the coordinates are after in the board
		/// </summary>
		/// <param name="coord1">Coord1.</param>
		/// <param name="coord2">Coord2.</param>
		public static bool operator >=(Point coord1, Point coord2) {
			return coord1.x >= coord2.x && coord1.y >= coord2.y;
		}
		/// <summary>
		/// Compares x or y to an integer and returns if the coordinates are valid
		/// </summary>
		/// <param name="coord1">Coord1.</param>
		/// <param name="num">Number</param>
		public static bool operator >=(Point coord1, int num) {
			return coord1.x >= num && coord1.y >= num;
		}
		/// <summary>
		/// Checks if the coordinates are before in the board, but not just one of the axis.
		/// </summary>
		/// <param name="coord1">Coord1.</param>
		/// <param name="coord2">Coord2.</param>
		public static bool operator <(Point coord1, Point coord2) {
			return coord1.x < coord2.x && coord1.y < coord2.y;
		}
		/// <summary>
		/// Compares x and y to an integer and returns if both are smaller
		/// </summary>
		/// <param name="coord1">Coord1.</param>
		/// <param name="num">Number</param>
		public static bool operator <(Point coord1, int num) {
			return coord1.x < num && coord1.y < num;
		}
		/// <summary>
		/// Checks if the coordinates are after in the board, but not just one of the axis.
		/// </summary>
		/// <param name="coord1">Coord1.</param>
		/// <param name="coord2">Coord2.</param>
		public static bool operator >(Point coord1, Point coord2) {
			return coord1.x > coord2.x && coord1.y > coord2.y;
		}
		/// <summary>
		/// Compares x and y to an integer and returns if both are larger
		/// </summary>
		/// <param name="coord1">Coord1.</param>
		/// <param name="num">Number</param>
		public static bool operator >(Point coord1, int num) {
			return coord1.x > num && coord1.y > num;
		}

		/// <summary>
		/// Adds a Point to a Point
		/// </summary>
		/// <param name="coord1">Coord1.</param>
		/// <param name="coord2">Coord2.</param>
		public static Point operator +(Point coord1, Point coord2) {
			return new Point(coord1.x + coord2.x, coord1.y + coord2.y);
		}
		/// <summary>
		/// Adds integer to x and y
		/// </summary>
		/// <param name="coord">Coord.</param>
		/// <param name="integer">Integer.</param>
		public static Point operator +(Point coord, int integer) {
			return new Point(coord.x + integer, coord.y + integer);
		}
		/// <summary>
		/// Invert the current point
		/// </summary>
		/// <param name="coord">Coord.</param>
		public static Point operator -(Point coord) {
			return new Point(-coord.x, -coord.y);
		}
		/// <summary>
		/// Subtract the specified coord2.
		/// </summary>
		/// <param name="coord1">Coord1.</param>
		/// <param name="coord2">Coord2.</param>
		public static Point operator -(Point coord1, Point coord2) {
			return new Point(coord1.x - coord2.x, coord1.y - coord2.y);
		}
		/// <summary>
		/// Subtract integer to x and y
		/// </summary>
		/// <param name="coord">Coord.</param>
		/// <param name="integer">Integer.</param>
		public static Point operator -(Point coord, int integer) {
			return new Point(coord.x - integer, coord.y - integer);
		}
		/// <summary>
		/// Multiply x by x and y by y
		/// </summary>
		/// <param name="coord1">Coord1.</param>
		/// <param name="coord2">Coord2.</param>
		public static Point operator *(Point coord1, Point coord2) {
			return new Point(coord1.x * coord2.x, coord1.y * coord2.y);
		}
		/// <summary>
		/// Multiply x by an integer and y by the same integer
		/// </summary>
		/// <param name="coord">Coord.</param>
		/// <param name="num">Number</param>
		public static Point operator *(Point coord, int num) {
			return new Point(coord.x * num, coord.y * num);
		}

		public override string ToString() {
			return "(" + x + ", " + y + ")";
		}

		#region Object overrides

		public override bool Equals(object obj) {
			if(obj is Point) {
				Point otherPoint = (Point)obj;
				return this.x == otherPoint.x && this.y == otherPoint.y;
			}
			return false;
		}

		public override int GetHashCode() {
			unchecked {
				int hash = 269;
				hash = (hash * 47) + this.x.GetHashCode();
				hash = (hash * 47) + this.y.GetHashCode();

				return hash;
			}
		}

		#endregion

		#region IEquatable implementation

		public bool Equals(Point coord) {
			return this == coord;
		}

		#endregion
	}
}
