/*
 * Helpers that build transforms mapping coordinates in one frame onto another, plus a vector
 * normalizing extension and a generic swap.
 */
using Autodesk.AutoCAD.Geometry;

namespace Telrarex.Helpers
{
	internal static class Geo
	{
		internal static Matrix3d CSToWorld(Point3d ptO, Vector3d vX, Vector3d vY)
		{
			// Z is derived as vX × vY, so vX and vY need to be perpendicular unit vectors for an
			// unskewed right-handed frame.
			return Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, ptO, vX, vY, vX.CrossProduct(vY));
		}

		internal static Matrix3d CSToWorld(Point3d ptO, Vector3d vX, Vector3d vY, Vector3d vZ)
		{
			return Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, ptO, vX, vY, vZ);
		}

		internal static Matrix3d AlignCS(CoordinateSystem3d csFrom, CoordinateSystem3d csTo)
		{
			return Matrix3d.AlignCoordinateSystem(csFrom.Origin, csFrom.Xaxis, csFrom.Yaxis, csFrom.Zaxis, csTo.Origin, csTo.Xaxis, csTo.Yaxis, csTo.Zaxis);
		}

		internal static CoordinateSystem3d WCS
		{
			get
			{
				return new CoordinateSystem3d(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);
			}
		}

		internal static Vector3d Normalize(this Vector3d vec)
		{
			// Divides each component by the length rather than calling GetNormal.
			return vec / vec.Length;
		}

		internal static void Swap<T>(ref T A, ref T B)
		{
			T tmp = A;
			A = B;
			B = tmp;
		}
	}
}
