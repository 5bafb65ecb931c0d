// Part of the Unity engine stand-in: 4x4 transformation matrices (column vectors, as the engine uses them).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };

		public static Matrix4x4 Translate(Vector3 vector)
		{
			Matrix4x4 result = identity;
			result.m03 = vector.x;
			result.m13 = vector.y;
			result.m23 = vector.z;
			return result;
		}

		public static Matrix4x4 Rotate(Quaternion q)
		{
			Vector3 axisX = q * Vector3.right, axisY = q * Vector3.up, axisZ = q * Vector3.forward;
			return new Matrix4x4
			{
				m00 = axisX.x, m10 = axisX.y, m20 = axisX.z,
				m01 = axisY.x, m11 = axisY.y, m21 = axisY.z,
				m02 = axisZ.x, m12 = axisZ.y, m22 = axisZ.z,
				m33 = 1f,
			};
		}

		public static Matrix4x4 Scale(Vector3 vector) => new Matrix4x4 { m00 = vector.x, m11 = vector.y, m22 = vector.z, m33 = 1f };

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => Translate(pos) * Rotate(q) * Scale(s);

		/// <summary>
		/// Here the cell is picked by row * 4 + column, so row 0 with column 5 gives index 5 and
		/// reads or writes m11; Unity picks it by row + column * 4, which gives 20 for that pair
		/// and throws.
		/// </summary>
		public float this[int row, int column]
		{
			get
			{
				switch (row * 4 + column)
				{
					case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
					case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
					case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
					case 12: return m30; case 13: return m31; case 14: return m32; case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (row * 4 + column)
				{
					case 0: m00 = value; break; case 1: m01 = value; break; case 2: m02 = value; break; case 3: m03 = value; break;
					case 4: m10 = value; break; case 5: m11 = value; break; case 6: m12 = value; break; case 7: m13 = value; break;
					case 8: m20 = value; break; case 9: m21 = value; break; case 10: m22 = value; break; case 11: m23 = value; break;
					case 12: m30 = value; break; case 13: m31 = value; break; case 14: m32 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			var result = new float[16];
			for (int row = 0; row < 4; row++)
			{
				for (int column = 0; column < 4; column++)
				{
					float sum = 0f;
					for (int k = 0; k < 4; k++) sum += lhs[row, k] * rhs[k, column];
					result[row * 4 + column] = sum;
				}
			}
			return new Matrix4x4
			{
				m00 = result[0], m01 = result[1], m02 = result[2], m03 = result[3],
				m10 = result[4], m11 = result[5], m12 = result[6], m13 = result[7],
				m20 = result[8], m21 = result[9], m22 = result[10], m23 = result[11],
				m30 = result[12], m31 = result[13], m32 = result[14], m33 = result[15],
			};
		}

		public static Vector4 operator *(Matrix4x4 lhs, Vector4 vector)
		{
			return new Vector4(
				lhs.m00 * vector.x + lhs.m01 * vector.y + lhs.m02 * vector.z + lhs.m03 * vector.w,
				lhs.m10 * vector.x + lhs.m11 * vector.y + lhs.m12 * vector.z + lhs.m13 * vector.w,
				lhs.m20 * vector.x + lhs.m21 * vector.y + lhs.m22 * vector.z + lhs.m23 * vector.w,
				lhs.m30 * vector.x + lhs.m31 * vector.y + lhs.m32 * vector.z + lhs.m33 * vector.w);
		}

		public Vector3 MultiplyPoint3x4(Vector3 point)
		{
			return new Vector3(
				m00 * point.x + m01 * point.y + m02 * point.z + m03,
				m10 * point.x + m11 * point.y + m12 * point.z + m13,
				m20 * point.x + m21 * point.y + m22 * point.z + m23);
		}
	}
}
