/*
 * A serializable three-float vector that converts implicitly to and from Unity's Vector3, so it
 * can be passed straight to engine APIs such as physics queries. It adds component access by enum
 * and 2D projections into ZS_Vector2. Mixed operators with Vector3 make expressions combining the
 * two types resolve to ZS_Vector3. Instance Lerp and Normalize mutate the variable, while
 * SetComponent and AddComponent return a changed copy.
 */
using System;
using System.Diagnostics;
using UnityEngine;

[Serializable]
public struct ZS_Vector3
{
	public float x;
	public float y;
	public float z;

	public enum Component
	{
		X,
		Y,
		Z
	}

	public float magnitude
	{
		get { return Mathf.Sqrt(sqrMagnitude); }
	}

	public float sqrMagnitude
	{
		get { return x * x + y * y + z * z; }
	}

	/// <summary>
	/// Fills all three components with the same value; for example, ZS_Vector3(2) is (2,2,2).
	/// </summary>
	public ZS_Vector3(float val)
	{
		x = y = z = val;
	}

	public ZS_Vector3(Vector3 v)
	{
		x = v.x;
		y = v.y;
		z = v.z;
	}

	public ZS_Vector3(float _x, float _y, float _z)
	{
		x = _x;
		y = _y;
		z = _z;
	}

	/// <summary>
	/// A zero-length vector gives NaN components here and in Normalize, so callers must check for
	/// near-zero length before normalizing.
	/// </summary>
	public ZS_Vector3 normalized
	{
		get
		{
			float length = magnitude;
			return new ZS_Vector3(x / length, y / length, z / length);
		}
	}

	public void Normalize()
	{
		float length = magnitude;
		x /= length;
		y /= length;
		z /= length;
	}

	/// <summary>
	/// Each projection drops one component; XZ is the ground-plane pair under Unity's y-up
	/// convention.
	/// </summary>
	public ZS_Vector2 XY
	{
		get { return new ZS_Vector2(x, y); }
	}

	public ZS_Vector2 YZ
	{
		get { return new ZS_Vector2(y, z); }
	}

	public ZS_Vector2 XZ
	{
		get { return new ZS_Vector2(x, z); }
	}

	public float GetComponent(Component component)
	{
		switch (component)
		{
			case Component.X:
				return x;
			case Component.Y:
				return y;
			case Component.Z:
				return z;
		}

		// This is reached only for an integer cast to Component outside X, Y and Z.
		throw new Exception(string.Format("Unknown component enum {0}", component));
	}

	/// <summary>
	/// Works on a copy and returns it, so a call whose result is unused leaves the vector
	/// unchanged. For example, SetComponent(Component.Y, 0) on (1,2,3) returns (1,0,3).
	/// </summary>
	public ZS_Vector3 SetComponent(Component component, float value)
	{
		ZS_Vector3 cached = this;

		switch (component)
		{
			case Component.X:
				cached.x = value;
				break;
			case Component.Y:
				cached.y = value;
				break;
			case Component.Z:
				cached.z = value;
				break;
			default:
				throw new Exception(string.Format("Unknown component enum {0}", component));
		}

		return cached;
	}

	/// <summary>
	/// Follows the same copy rule as SetComponent; for example, (1,2,3).AddComponent(Component.X,
	/// 4) returns (5,2,3).
	/// </summary>
	public ZS_Vector3 AddComponent(Component component, float value)
	{
		ZS_Vector3 cached = this;

		switch (component)
		{
			case Component.X:
				cached.x += value;
				break;
			case Component.Y:
				cached.y += value;
				break;
			case Component.Z:
				cached.z += value;
				break;
			default:
				throw new Exception(string.Format("Unknown component enum {0}", component));
		}

		return cached;
	}

	/// <summary>
	/// These are static readonly fields, so a mutating method such as Normalize called on one of
	/// them works on a temporary copy and leaves the field as it is.
	/// </summary>
	public static readonly ZS_Vector3 zero = new ZS_Vector3(0.0f, 0.0f, 0.0f);
	public static readonly ZS_Vector3 one = new ZS_Vector3(1.0f, 1.0f, 1.0f);
	public static readonly ZS_Vector3 up = new ZS_Vector3(0.0f, 1.0f, 0.0f);
	public static readonly ZS_Vector3 down = new ZS_Vector3(0.0f, -1.0f, 0.0f);


	/// <summary>
	/// Moves this vector toward position by delta, which Mathf.Lerp clamps to [0,1]; delta 0.5 from
	/// (0,0,0) toward (2,4,6) leaves (1,2,3).
	/// </summary>
	public void Lerp(ZS_Vector3 position, float delta)
	{
		x = Mathf.Lerp(x, position.x, delta);
		y = Mathf.Lerp(y, position.y, delta);
		z = Mathf.Lerp(z, position.z, delta);
	}

	/// <summary>
	/// The conversion is implicit in both directions, so a ZS_Vector3 can be passed wherever a
	/// Vector3 is expected, and back.
	/// </summary>
	public static implicit operator ZS_Vector3(Vector3 rhs)
	{
		ZS_Vector3 lhs;

		lhs.x = rhs.x;
		lhs.y = rhs.y;
		lhs.z = rhs.z;

		return lhs;
	}

	public static implicit operator Vector3(ZS_Vector3 rhs)
	{
		Vector3 lhs;

		lhs.x = rhs.x;
		lhs.y = rhs.y;
		lhs.z = rhs.z;

		return lhs;
	}

	#region Operator Method

	//// Multiplication
	public static ZS_Vector3 operator *(ZS_Vector3 lhs, float rhs)
	{
		return new ZS_Vector3(lhs.x * rhs, lhs.y * rhs, lhs.z * rhs);
	}

	/// <summary>
	/// Lets scalar-first products such as 2 * v work by reusing the vector-first operator.
	/// </summary>
	public static ZS_Vector3 operator *(float lhs, ZS_Vector3 rhs)
	{
		return rhs * lhs;
	}

	//// Subtract
	public static ZS_Vector3 operator -(ZS_Vector3 lhs, ZS_Vector3 rhs)
	{
		return new ZS_Vector3(lhs.x - rhs.x, lhs.y - rhs.y, lhs.z - rhs.z);
	}

	// Subtraction
	public static ZS_Vector3 operator -(ZS_Vector3 lhs, Vector3 rhs)
	{
		// Mixed overloads like this one return ZS_Vector3 and keep the two implicit conversions
		// from making mixed expressions ambiguous.
		return new ZS_Vector3(lhs.x - rhs.x, lhs.y - rhs.y, lhs.z - rhs.z);
	}

	// Subtraction
	public static ZS_Vector3 operator -(Vector3 lhs, ZS_Vector3 rhs)
	{
		return new ZS_Vector3(lhs.x - rhs.x, lhs.y - rhs.y, lhs.z - rhs.z);
	}

	//// Addition
	public static ZS_Vector3 operator +(ZS_Vector3 lhs, ZS_Vector3 rhs)
	{
		return new ZS_Vector3(lhs.x + rhs.x, lhs.y + rhs.y, lhs.z + rhs.z);
	}

	//// Addition
	public static ZS_Vector3 operator +(ZS_Vector3 lhs, Vector3 rhs)
	{
		return new ZS_Vector3(lhs.x + rhs.x, lhs.y + rhs.y, lhs.z + rhs.z);
	}

	//// Addition
	public static ZS_Vector3 operator +(Vector3 lhs, ZS_Vector3 rhs)
	{
		// Addition is commutative, so this mixed order just swaps the operands.
		return rhs + lhs;
	}

	//// Division
	public static ZS_Vector3 operator /(ZS_Vector3 lhs, int rhs)
	{
		// The int is converted to float for each component, so dividing by 0 gives infinities or
		// NaN instead of throwing DivideByZeroException.
		return new ZS_Vector3(lhs.x / rhs, lhs.y / rhs, lhs.z / rhs);
	}

	//// Division
	public static ZS_Vector3 operator /(ZS_Vector3 lhs, float rhs)
	{
		return new ZS_Vector3(lhs.x / rhs, lhs.y / rhs, lhs.z / rhs);
	}

	//// equality
	public static bool operator ==(ZS_Vector3 lhs, ZS_Vector3 rhs)
	{
		// Floats are compared exactly, so nearly equal vectors from different calculations compare
		// unequal.
		return lhs.x == rhs.x && lhs.y == rhs.y && lhs.z == rhs.z;
	}

	//// difference
	public static bool operator !=(ZS_Vector3 lhs, ZS_Vector3 rhs)
	{
		return lhs.x != rhs.x || lhs.y != rhs.y || lhs.z != rhs.z;
	}

	// equality
	public static bool operator ==(ZS_Vector3 lhs, Vector3 rhs)
	{
		return lhs.x == rhs.x && lhs.y == rhs.y && lhs.z == rhs.z;
	}

	// difference
	public static bool operator !=(ZS_Vector3 lhs, Vector3 rhs)
	{
		return lhs.x != rhs.x || lhs.y != rhs.y || lhs.z != rhs.z;
	}

	// equality
	public static bool operator ==(Vector3 lhs, ZS_Vector3 rhs)
	{
		return lhs.x == rhs.x && lhs.y == rhs.y && lhs.z == rhs.z;
	}

	// difference
	public static bool operator !=(Vector3 lhs, ZS_Vector3 rhs)
	{
		return lhs.x != rhs.x || lhs.y != rhs.y || lhs.z != rhs.z;
	}

	#endregion

	public override string ToString()
	{
		return string.Format("ZS_Vector3{{x:{0}, y:{1}, z:{2}}}", x, y, z);
	}

	public string ToString(int precision)
	{
		return string.Format("ZS_Vector3[x:{0}, y:{1}, z:{2}]", x, y, z);
	}

	#region Helpers

	[Conditional("BUILD_DEVELOPMENT")]
	public void Assert_Normilized()
	{
	}

	[Conditional("BUILD_DEVELOPMENT")]
	public void Assert_NormilizedOrZero()
	{
	}

	[Conditional("BUILD_DEVELOPMENT")]
	public void Assert_NotNormilized()
	{
	}

	[Conditional("BUILD_DEVELOPMENT")]
	public void Assert_WithinRange(float min = 0.0f, float max = 1.0f, bool inclusive = true)
	{
	}
	#endregion

	/// <summary>
	/// Returns a new vector without changing either input; perc is clamped to [0,1].
	/// </summary>
	public static ZS_Vector3 Lerp(ZS_Vector3 lhs, ZS_Vector3 rhs, float perc)
	{
		return new ZS_Vector3(Mathf.Lerp(lhs.x, rhs.x, perc), Mathf.Lerp(lhs.y, rhs.y, perc), Mathf.Lerp(lhs.z, rhs.z, perc));
	}
}
