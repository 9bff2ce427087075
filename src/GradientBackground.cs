using System.Collections;
using UnityEngine;

/// <summary>
/// Draws a two-colour gradient behind everything by adding a second camera that renders only one
/// layer. Must sit on a camera; Awake builds the plane and camera.
/// </summary>
public class GradientBackground : MonoBehaviour
{

	private GameObject gradientPlane;
	private Mesh mesh;
	public Color topColor = Color.blue;
	public Color bottomColor = Color.white;
	/// <summary>
	/// Used as a bit shift on culling masks, so Awake clamps it to Unity's 0..31 layer range.
	/// </summary>
	public int gradientLayer = 7;

	private void Awake()
	{
		// Keep gradient layer within bounds
		gradientLayer = Mathf.Clamp(gradientLayer, 0, 31);

		// get the camera and tell it to render only to the chosen layer
		if (!GetComponent<Camera>())
		{
			Debug.LogError("Must attach GradientBackground script to the camera");
			return;
		}
		else
		{
			// Clearing only depth lets the gradient camera's output, drawn first, show through.
			GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;

			// we need to tell the camera not to render the gradient layer because the gradient camera will do that
			GetComponent<Camera>().cullingMask &= ~(1 << gradientLayer);
		}

		// create a camera that will draw the gradient
		Camera gradientCamera = new GameObject("Gradient Cam", typeof(Camera)).GetComponent<Camera>();
		// One below this camera's depth makes the gradient camera render first, so it always stays
		// behind.
		gradientCamera.depth = GetComponent<Camera>().depth - 1;// set depth so gradient camera is always behind
		gradientCamera.cullingMask = 1 << gradientLayer;// only draw the chosen layer
		gradientCamera.clearFlags = CameraClearFlags.SolidColor;
		gradientCamera.backgroundColor = topColor;// set the background to the top color just in case the camera can't see the plane for some reason
		gradientCamera.useOcclusionCulling = false;
		gradientCamera.allowHDR = false;
		gradientCamera.allowMSAA = false;

		// build the mesh
		mesh = new Mesh();
		// Wide quad at z = 1 spanning y from -0.577 to 0.577; with the default 60° field of view
		// that height matches the visible frustum at that distance.
		mesh.vertices = new Vector3[]{new Vector3(-100, 0.577f, 1), new Vector3(100, 0.577f, 1),
			new Vector3(-100, -0.577f, 1), new Vector3(100, -0.577f, 1)}; //dont need to know the specifics but thats how you get an infinite plane

		// The two bottom vertices take bottomColor, so the gradient runs from top to bottom.
		mesh.colors = new Color[]{topColor, topColor, bottomColor, bottomColor};
		mesh.triangles = new int[]{0, 1, 2, 1, 3, 2};// build the triangles

		//grab the gradient shader
		Material gradientMat = new Material(Shader.Find("BackgroundGradient"));

		// create the gameobject that we will draw with
		gradientPlane = new GameObject("Gradient Plane", typeof(MeshFilter), typeof(MeshRenderer));
		((MeshFilter)gradientPlane.GetComponent(typeof(MeshFilter))).mesh = mesh;
		gradientPlane.GetComponent<Renderer>().material = gradientMat;

		gradientPlane.layer = gradientLayer;// make sure it's only on the gradient layer
	}

	/// <summary>
	/// Runs about one second of game time. Lerp starts from the already-moved bottomColor each
	/// frame, so the approach speeds up and the colour reaches newColor once time passes 1.
	/// </summary>
	IEnumerator FadeBackgroundColor(Color newColor)
	{
		float time = 0;
		while (time <= 1.0f)
		{
			time += Time.deltaTime;
			bottomColor = Color.Lerp(bottomColor, newColor, time); //lerp from old bg color to new bg color
			mesh.colors = new Color[]{topColor, topColor, bottomColor, bottomColor}; //assign top and bottom colors of background to the lerped color
			((MeshFilter)gradientPlane.GetComponent(typeof(MeshFilter))).mesh = mesh; // change the mesh itself
			// Waits per physics step, while time advances by frame deltaTime.
			yield return new WaitForFixedUpdate();
		}
		// make sure all the colors get set at the end
		mesh.colors = new Color[]{topColor, topColor, bottomColor, bottomColor};
		((MeshFilter)gradientPlane.GetComponent(typeof(MeshFilter))).mesh = mesh;
	}

	/// <summary>
	/// Each call starts another coroutine; overlapping fades all write bottomColor.
	/// </summary>
	public void ChangeBackgroundColor(Color newColor)
	{
		StartCoroutine(FadeBackgroundColor(newColor));
	}
}
