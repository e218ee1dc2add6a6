/*
 * A serializable two-float vector that converts implicitly to and from Unity's Vector2. Alongside
 * value-returning operators it has in-place helpers that normalize, clamp or set length, rotate
 * and lerp. Those helpers assign to this, so they change the variable they are called on, while
 * properties like normalized return new values. Swizzle methods lift it into a ZS_Vector3 by
 * adding one component.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

[Serializable]
public struct ZS_Vector2
{
	public float x;
	public float y;

	public float magnitude
	{
		get { return Mathf.Sqrt(sqrMagnitude); }
	}

	public float sqrMagnitude
	{
		get { return x * x + y * y; }
	}

	public ZS_Vector2(float _x, float _y)
	{
		x = _x;
		y = _y;
	}

	public ZS_Vector2(Vector2 v)
	{
		x = v.x;
		y = v.y;
	}

	/// <summary>
	/// A zero vector divides 0 by 0 here and gets NaN components; Normalize, SetLength and
	/// ClampMagnitude inherit this.
	/// </summary>
	public ZS_Vector2 normalized
	{
		get
		{
			float length = magnitude;
			return new ZS_Vector2(x / length, y / length);
		}
	}

	public float area
	{
		get { return x * y; }
	}

	public void Normalize()
	{
		float length = magnitude;
		x /= length;
		y /= length;
	}

	/// <summary>
	/// The vector's y moves to z and the argument fills the middle slot; for example, (2,5).XZY(1)
	/// gives (2,1,5).
	/// </summary>
	public ZS_Vector3 XZY(float y)
	{
		return new ZS_Vector3(x, y, this.y);
	}

	public ZS_Vector3 XYZ(float z)
	{
		return new ZS_Vector3(x, y, z);
	}

	/// <summary>
	/// The argument becomes x and the vector's components shift right; for example, (2,5).ZXY(1)
	/// gives (1,2,5).
	/// </summary>
	public ZS_Vector3 ZXY(float x)
	{
		return new ZS_Vector3(x, this.x, y);
	}

	/// <summary>
	/// Leaves the vector alone when its length is within [min, max]; otherwise it rescales the
	/// vector to just inside the nearer bound. For (3,4), whose length is 5, ClampMagnitude(0, 2)
	/// gives length 1.99999, about (1.2, 1.6).
	/// </summary>
	public void ClampMagnitude(float min, float max)
	{
		float magnitude = this.magnitude;

		if (magnitude < min || magnitude > max)
		{
			const float epsilon = 0.00001f;
			// The epsilon keeps the result strictly inside the bounds, so a repeated call finds it
			// in range and does nothing.
			magnitude = Mathf.Clamp(this.magnitude, min + epsilon, max - epsilon);

			this = normalized * magnitude;
		}
	}
    
	/// <summary>
	/// Mathf.Lerp clamps perc to [0, 1], so values outside that range give the endpoints.
	/// </summary>
	public void Lerp(ZS_Vector2 target, float perc)
	{
		x = Mathf.Lerp(x, target.x, perc);
		y = Mathf.Lerp(y, target.y, perc);
	}

	public void SetLength(float lenght)
	{
		// For example, (3,4).SetLength(10) divides by 5 and then multiplies by 10, giving (6,8).
		float currLenger = magnitude;
		this = (this / (currLenger));
		this = (this * (lenght));
	}

	public void RotateByDeg(float deg)
	{
		this = ZS_Utilities.RotateVectorDeg(this, deg);
	}

	public void RotateByRad(float rad)
	{
		this = ZS_Utilities.RotateVectorRad(this, rad);
	}

	/// <summary>
	/// Both conversions are implicit, which is why the mixed ZS_Vector2/Vector2 operators below
	/// exist: they fix the result type and avoid an ambiguous call.
	/// </summary>
	public static implicit operator ZS_Vector2(Vector2 rhs)
	{
		ZS_Vector2 lhs;

		lhs.x = rhs.x;
		lhs.y = rhs.y;

		return lhs;
	}

	public static implicit operator Vector2(ZS_Vector2 rhs)
	{
		Vector2 lhs;

		lhs.x = rhs.x;
		lhs.y = rhs.y;

		return lhs;
	}

	public override string ToString()
	{
		return string.Format("ZS_Vector2{{x:{0}, y:{1}}}", x, y);
	}
		
	#region Operator Method

	public static ZS_Vector2 operator *(ZS_Vector2 lhs, float rhs)
	{
		return new ZS_Vector2(lhs.x * rhs, lhs.y * rhs);
	}

	// Division
	public static ZS_Vector2 operator /(ZS_Vector2 lhs, float rhs)
	{
		return new ZS_Vector2(lhs.x / rhs, lhs.y / rhs);
	}

	// Subtract
	public static ZS_Vector2 operator -(ZS_Vector2 lhs, ZS_Vector2 rhs)
	{
		return new ZS_Vector2(lhs.x - rhs.x, lhs.y - rhs.y);
	}

	// Subtract
	public static ZS_Vector2 operator -(ZS_Vector2 lhs, Vector2 rhs)
	{
		return new ZS_Vector2(lhs.x - rhs.x, lhs.y - rhs.y);
	}

	// Subtract
	public static ZS_Vector2 operator -(Vector2 rhs, ZS_Vector2 lhs)
	{
		// Returns the first operand minus the second, whatever the parameter names suggest.
		return new ZS_Vector2(rhs.x - lhs.x, rhs.y - lhs.y);
	}

	// Addition
	public static ZS_Vector2 operator +(ZS_Vector2 lhs, ZS_Vector2 rhs)
	{
		return new ZS_Vector2(lhs.x + rhs.x, lhs.y + rhs.y);
	}

	// Addition
	public static ZS_Vector2 operator +(ZS_Vector2 lhs, Vector2 rhs)
	{
		return new ZS_Vector2(lhs.x + rhs.x, lhs.y + rhs.y);
	}

	// Addition
	public static ZS_Vector2 operator +(Vector2 rhs, ZS_Vector2 lhs)
	{
		return new ZS_Vector2(lhs.x + rhs.x, lhs.y + rhs.y);
	}

	// Equals
	public static bool operator ==(ZS_Vector2 lhs, ZS_Vector2 rhs)
	{
		// Equality is exact per component, so results of separate calculations that differ by
		// rounding compare unequal.
		return lhs.x == rhs.x && lhs.y == rhs.y;
	}

	// Equals
	public static bool operator ==(Vector2 lhs, ZS_Vector2 rhs)
	{
		return lhs.x == rhs.x && lhs.y == rhs.y;
	}

	// Equals
	public static bool operator ==(ZS_Vector2 lhs, Vector2 rhs)
	{
		return lhs.x == rhs.x && lhs.y == rhs.y;
	}

	// Not Equals
	public static bool operator !=(ZS_Vector2 lhs, ZS_Vector2 rhs)
	{
		return lhs.x != rhs.x || lhs.y != rhs.y;
	}

	// Not Equals
	public static bool operator !=(Vector2 lhs, ZS_Vector2 rhs)
	{
		return lhs.x != rhs.x || lhs.y != rhs.y;
	}

	// Not Equals
	public static bool operator !=(ZS_Vector2 lhs, Vector2 rhs)
	{
		return lhs.x != rhs.x || lhs.y != rhs.y;
	}

	#endregion

	/// <summary>
	/// Builds a new value on each read, unlike ZS_Vector3, which keeps static readonly fields.
	/// </summary>
	public static ZS_Vector2 zero
	{
		get
		{
			return new ZS_Vector2(0, 0);
		}
	}

	public static ZS_Vector2 one
	{
		get
		{
			return new ZS_Vector2(1.0f, 1.0f);
		}
	}

	#region Helpers

	[Conditional("BUILD_DEVELOPMENT")]
	public void Assert_Normilized()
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

	[Conditional("BUILD_DEVELOPMENT")]
	public void Assert_Valid()
	{
	}
	#endregion

	/// <summary>
	/// The static form returns a new vector and leaves both inputs unchanged.
	/// </summary>
	public static ZS_Vector2 Lerp(ZS_Vector2 lhs, ZS_Vector2 rhs, float perc)
	{
		return new ZS_Vector2(Mathf.Lerp(lhs.x, rhs.x, perc), Mathf.Lerp(lhs.y, rhs.y, perc));
	}
}
