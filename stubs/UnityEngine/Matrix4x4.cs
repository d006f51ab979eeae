// Stand-in for Unity's Matrix4x4 (column vectors, as Unity's).
using System;

namespace UnityEngine
{
	public struct Matrix4x4
	{
		readonly float[] m; // row-major m[row * 4 + col]
		Matrix4x4(float[] v) { m = v; }
		float[] M { get { return m ?? new float[16]; } }
		public float this[int row, int col] { get { return M[row * 4 + col]; } set { if (m != null) m[row * 4 + col] = value; } }
		public static Matrix4x4 zero { get { return new Matrix4x4(new float[16]); } }
		public static Matrix4x4 identity { get { var r = new float[16]; r[0] = r[5] = r[10] = r[15] = 1f; return new Matrix4x4(r); } }
		public static Matrix4x4 TRS(Vector3 t, Quaternion q, Vector3 s)
		{
			Vector3 x = q * new Vector3(s.x, 0f, 0f), y = q * new Vector3(0f, s.y, 0f), z = q * new Vector3(0f, 0f, s.z);
			return new Matrix4x4(new[] { x.x, y.x, z.x, t.x, x.y, y.y, z.y, t.y, x.z, y.z, z.z, t.z, 0f, 0f, 0f, 1f });
		}
		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			var r = new float[16]; float[] A = a.M, B = b.M;
			for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) { float s = 0f; for (int k = 0; k < 4; k++) s += A[i * 4 + k] * B[k * 4 + j]; r[i * 4 + j] = s; }
			return new Matrix4x4(r);
		}
		public Vector3 MultiplyPoint(Vector3 p) { var a = M; float w = a[12] * p.x + a[13] * p.y + a[14] * p.z + a[15]; if (w == 0f) w = 1f; return MultiplyPoint3x4(p) / w; }
		public Vector3 MultiplyPoint3x4(Vector3 p) { var a = M; return new Vector3(a[0] * p.x + a[1] * p.y + a[2] * p.z + a[3], a[4] * p.x + a[5] * p.y + a[6] * p.z + a[7], a[8] * p.x + a[9] * p.y + a[10] * p.z + a[11]); }
		public Vector3 MultiplyVector(Vector3 p) { var a = M; return new Vector3(a[0] * p.x + a[1] * p.y + a[2] * p.z, a[4] * p.x + a[5] * p.y + a[6] * p.z, a[8] * p.x + a[9] * p.y + a[10] * p.z); }
		public Matrix4x4 inverse
		{
			get
			{
				var a = (float[])M.Clone(); var inv = identity.M; 
				for (int c = 0; c < 4; c++)
				{
					int p = c; for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r * 4 + c]) > Math.Abs(a[p * 4 + c])) p = r;
					if (Math.Abs(a[p * 4 + c]) < 1e-12f) return zero;
					for (int k = 0; k < 4; k++) { (a[c * 4 + k], a[p * 4 + k]) = (a[p * 4 + k], a[c * 4 + k]); (inv[c * 4 + k], inv[p * 4 + k]) = (inv[p * 4 + k], inv[c * 4 + k]); }
					float d = a[c * 4 + c]; for (int k = 0; k < 4; k++) { a[c * 4 + k] /= d; inv[c * 4 + k] /= d; }
					for (int r = 0; r < 4; r++) if (r != c) { float f = a[r * 4 + c]; for (int k = 0; k < 4; k++) { a[r * 4 + k] -= f * a[c * 4 + k]; inv[r * 4 + k] -= f * inv[c * 4 + k]; } }
				}
				return new Matrix4x4(inv);
			}
		}
	}
}
