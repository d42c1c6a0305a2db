/*
 * Spins a material's texture about its centre at rotateSpeed degrees per second by passing a
 * matrix to the shader's _Rotation property.
 */
using UnityEngine;

public class RotateTexture: MonoBehaviour
{
	public float rotateSpeed = 60;

	Matrix4x4 preTranslate;
	Matrix4x4 postTranslate;

	public void Start()
	{
		preTranslate = Matrix4x4.TRS(
			new Vector3(-0.5f, -0.5f, 0),
			Quaternion.identity,
			new Vector3(1, 1, 1));

		postTranslate = Matrix4x4.TRS(
			new Vector3(0.5f, 0.5f, 0),
			Quaternion.identity,
			new Vector3(1, 1, 1));
	}

	public void Update()
	{
		Quaternion rot = Quaternion.Euler(0, 0, Time.time * rotateSpeed);

		// Compose rotation matrix and apply pre and post translations
		Matrix4x4 rotation = Matrix4x4.TRS(
			Vector3.zero,
			rot,
			new Vector3(1, 1, 1));

		// Matrices apply right to left, so UVs are shifted to centre on the origin, rotated and
		// then shifted back.
		renderer.material.SetMatrix("_Rotation", postTranslate * rotation * preTranslate);
	}
}
