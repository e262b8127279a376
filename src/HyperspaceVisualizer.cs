using UnityEngine;

/// <summary>
/// Class that will visualize Hyperspace Routes.
/// </summary>

public class HyperspaceVisualizer : MonoBehaviour
{
	public Material laneMaterial;

	float mLineWidth = 0.25f;

	static Color mVisited = Color.white;
	static Color mHidden = Color.black;

	/// <summary>
	/// Draw all routes as quads after the camera has finished rendering.
	/// </summary>

	void OnPostRender()
	{
		// OnPostRender is only called on a script attached to a camera.
		laneMaterial.SetPass(0);

		GL.Begin(GL.QUADS);

		for (int i = 0; i < HyperspaceRoute.list.size; ++i)
		{
			DrawLine(HyperspaceRoute.list[i]);
		}

		GL.End();
	}

	void DrawLine(HyperspaceRoute route)
	{
		StarSystem from = route.s1;
		StarSystem to = route.s2;
		float lw = mLineWidth;

		// Adjust the line width based on the route's size
		int size = route.size;
		if (size == 1) lw *= 2f;
		else if (size == -1) lw *= 0.5f;

		Vector3 pos0 = from.position;
		Vector3 pos1 = to.position;
		Vector3 delta = pos1 - pos0;
		float dist = delta.magnitude;

		// Sideways offset in the XZ plane. The quad ends up 2 × lw wide.
		Vector3 dir = Vector3.Cross(delta * (1f / dist), Vector3.up) * lw;

		// Texture repeat along the lane. For example, length 8 runs V from 0 to 2, so the texture
		// tiles twice.
		dist *= 0.25f;

		// Each end is coloured by its own system's alpha, so a lane fades between visited and
		// hidden.
		GL.Color(Color.Lerp(mHidden, mVisited, from.playerRouteAlpha));
		GL.TexCoord2(1, dist);
		GL.Vertex(pos0 + dir);
		GL.TexCoord2(0, dist);
		GL.Vertex(pos0 - dir);
		GL.Color(Color.Lerp(mHidden, mVisited, to.playerRouteAlpha));
		GL.TexCoord2(0, 0);
		GL.Vertex(pos1 - dir);
		GL.TexCoord2(1, 0);
		GL.Vertex(pos1 + dir);
	}
}
