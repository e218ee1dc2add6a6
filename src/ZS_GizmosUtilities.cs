/*
 * Draws gizmos in a local frame: sets the colour and a translate-rotate matrix, runs the callback,
 * then restores the previous matrix.
 */
using UnityEngine;

public static class ZS_GizmosUtilities
{
	public static void Draw(Color color, ZS_Vector3 position, ZS_Vector3 rotation, System.Action draw)
	{
		// Rotation is given as Euler angles in degrees.
		Draw(color, position, Quaternion.Euler(rotation), draw);
	}

	public static void Draw(Color color, ZS_Vector3 position, Quaternion rotation, System.Action draw)
	{
		Matrix4x4 cached = Gizmos.matrix;
		Gizmos.color = color;
		Gizmos.matrix = Matrix4x4.TRS(position, rotation, Vector3.one);

		draw();

		// Only the matrix is restored; Gizmos.color stays set for later drawing.
		Gizmos.matrix = cached;
	}
}
