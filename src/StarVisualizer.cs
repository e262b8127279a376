/*
 * Renders every star system in StarSystem.list each frame from OnPostRender with immediate-mode GL
 * quads, one material pass per layer. The passes run in a fixed order: nebulae, visited plasma,
 * four other visited anomaly kinds, auras, protection rings, stars, then highlights. The static
 * helpers DrawQuad, DrawAnomaly and DrawStar build the quads. The star pass also blends each
 * star's stored color toward its owner's faction color, so drawing changes shared star state.
 */
using UnityEngine;
using TNet;

/// <summary>
/// The visualizer will create quad meshes for every visible star. Automatic instantiation and destruction
/// is used in order to allow for changing the visible star count over time.
/// </summary>

public class StarVisualizer : MonoBehaviour
{
	/// <summary>
	/// Half-widths in world units: each helper spans pos ± size, so a star of size 1 is about 2.84
	/// across.
	/// </summary>
	const float mStarSize = 1.42f;
	const float mAuraSize = 1.55f;
	const float mProtSize = 1.35f;
	const float mHighlightSize = 1.5f;

	public Material starMaterial;
	public Material auraMaterial;
	public Material protectionMaterial;
	public Material highlightMaterial;
	public Material wormhole;
	public Material nebula;
	public Material ionCloud;
	public Material asteroidBelt;
	public Material comets;
	public Material vortex;
	public Material plasma;

	/// <summary>
	/// Fully transparent black: the highlight pass lerps from it to the star color, fading color
	/// and alpha together.
	/// </summary>
	static Color mHidden = new Color(0f, 0f, 0f, 0f);

	/// <summary>
	/// Scratch bounds shared by DrawQuad and DrawStar, overwritten on every call.
	/// </summary>
	static float x0, x1, z0, z1;

	// GL drawing must be done in OnPostRender
	void OnPostRender ()
	{
		float time = Time.timeSinceLevelLoad;

		if (nebula != null)
		{
			nebula.SetPass(0);
			GL.Begin(GL.QUADS);
			var size = StarSystem.list.size;
			for (int i = 0; i < size; ++i)
			{
				var star = StarSystem.list[i];
				if (star.anomaly == StarSystem.Anomaly.Nebula)
				{
					GL.Color(star.starColor);
					// Nebulae take the star's own color and are drawn even for unvisited systems,
					// unlike the other anomalies.
					DrawAnomaly(star.cachedTransform.position, 2f, -3f, time);
				}
			}
			GL.End();
		}

		if (plasma != null)
		{
			plasma.SetPass(0);
			GL.Begin(GL.QUADS);
			var size = StarSystem.list.size;
			for (int i = 0; i < size; ++i)
			{
				var star = StarSystem.list[i];
				if (star.anomaly == StarSystem.Anomaly.Plasma && star.visitedByPlayer)
				{
					var pos = star.cachedTransform.position;
					// Brightness wobbles between 0.65 and 1.05, since sine plus cosine adds at
					// most ±0.2 after scaling.
					var noise = (0.85f + 0.1f * (Mathf.Sin(time * 3.0f + pos.x - pos.z) + Mathf.Cos(time * 1.9234f - pos.x + pos.z)));
					GL.Color(new Color(noise, noise, noise, 1f));
					DrawAnomaly(pos, 2.25f, -3f, time * 0.15f);
				}
			}
			GL.End();
		}

		// The time factor sets rotation speed: asteroid belts turn at half the base rate and
		// comets at one and a half times it.
		DrawAnomalies(StarSystem.Anomaly.GasCloud, ionCloud, 2f, time * 0.25f);
		DrawAnomalies(StarSystem.Anomaly.AsteroidBelt, asteroidBelt, 1.35f, time * 0.5f);
		DrawAnomalies(StarSystem.Anomaly.Comets, comets, 1.7f, time * 1.5f);
		DrawAnomalies(StarSystem.Anomaly.Vortex, vortex, 2.5f, time * 0.5f);

		// Draw auras
		auraMaterial.SetPass(0);
		GL.Begin(GL.QUADS);
		{
			var size = StarSystem.list.size;
			for (int i = 0; i < size; ++i)
			{
				StarSystem star = StarSystem.list[i];
				Color c = star.auraColor;

				if (c.a > 0.01f)
				{
					GL.Color(c);
					DrawQuad(star.cachedTransform.position, mAuraSize, -2f);
				}
			}
		}
		GL.End();

		#region Protection
		// Draw protection rings
		protectionMaterial.SetPass(0);
		GL.Begin(GL.QUADS);
		{
			var size = StarSystem.list.size;
			for (int i = 0; i < size; ++i)
			{
				StarSystem star = StarSystem.list[i];
				Color c = star.protColor;

				if (c.a > 0.01f)
				{
					GL.Color(c);
					Vector3 pos = star.cachedTransform.position;
					// The ring pulses ±0.1 around the aura size and shrinks with alpha. With alpha
					// 0.5 and no pulse, the half-width is 1.55 × 0.5 = 0.775.
					var s = mAuraSize + 0.05f * (Mathf.Sin(time * 2.314f + pos.x - pos.z) + Mathf.Cos(time * 1.2623f - pos.x + pos.z));

					DrawQuad(pos, (s * c.a), -1f);
				}
			}
		}
		GL.End();
		#endregion

		#region Stars
		starMaterial.SetPass(0);
		GL.Begin(GL.QUADS);
		{
			var size = StarSystem.list.size;
			for (int i = 0; i < size; ++i)
			{
				StarSystem star = StarSystem.list[i];
				
				// Nebula system stars are drawn elsewhere
				if (star.anomaly != StarSystem.Anomaly.Nebula)
				{
					// Star color blending
					star.starColor = Color.Lerp(star.starColor, (star.owner != null) ? star.owner.faction.color : Color.white, Time.deltaTime * 8f);
					// starColor has just moved 8 × deltaTime of the way toward the faction color,
					// or toward white when unowned. At 60 fps that is about 13% of the gap per
					// frame.
					GL.Color(star.starColor);
					DrawStar(star.cachedTransform.position, mStarSize * star.size, 0f, time);
				}
			}
		}
		GL.End();
		#endregion

		#region Highlight
		highlightMaterial.SetPass(0);
		GL.Begin(GL.QUADS);
		{
			var size = StarSystem.list.size;
			for (int i = 0; i < size; ++i)
			{
				StarSystem star = StarSystem.list[i];
				float alpha = star.highlightAlpha;

				if (alpha > 0.01f)
				{
					Vector3 pos = star.position;
					GL.Color(Color.Lerp(mHidden, star.starColor, alpha));
					// Size grows with the square root of alpha: alpha 0.25 gives lerp(0.75, 1.5,
					// 0.5) = 1.125.
					DrawQuad(pos, Mathf.Lerp(0.75f, mHighlightSize, Mathf.Sqrt(alpha)), 0.1f);
				}
			}
		}
		GL.End();
		#endregion
	}

	/// <summary>
	/// Anomaly kinds drawn here are white and appear only in visited systems. A null material skips
	/// the kind.
	/// </summary>
	void DrawAnomalies(StarSystem.Anomaly anomaly, Material mat, float size, float time)
	{
		if (mat != null)
		{
			mat.SetPass(0);
			GL.Begin(GL.QUADS);
			{
				var count = StarSystem.list.size;
				for (int i = 0; i < count; ++i)
				{
					StarSystem star = StarSystem.list[i];
					if (star.anomaly == anomaly && star.visitedByPlayer)
					{
						GL.Color(Color.white);
						DrawAnomaly(star.cachedTransform.position, size, -3f, time);
					}
				}
			}
			GL.End();
		}
	}

	// Draw a regular quad in the X/Z space
	static void DrawQuad (Vector3 pos, float baseSize, float zOffset)
	{
		// The quad lies flat at height zOffset and ignores pos.y. Pos (10, y, 5) with size 1.55
		// spans x 8.45 to 11.55.
		x0 = pos.x - baseSize;
		x1 = pos.x + baseSize;
		z0 = pos.z + baseSize;
		z1 = pos.z - baseSize;

		GL.TexCoord2(0, 1);
		GL.Vertex3(x0, zOffset, z0);
		GL.TexCoord2(1, 1);
		GL.Vertex3(x1, zOffset, z0);
		GL.TexCoord2(1, 0);
		GL.Vertex3(x1, zOffset, z1);
		GL.TexCoord2(0, 0);
		GL.Vertex3(x0, zOffset, z1);
	}

	// Draw a slowly-rotating anomaly
	static void DrawAnomaly(Vector3 pos, float baseSize, float zOffset, float time)
	{
		// The yaw mixes position with time, so neighbors start at different angles. Height here is
		// pos.y + zOffset.
		var q = Quaternion.Euler(0, pos.x - pos.z * 1.2345f + time * 5f, 0);

		GL.TexCoord2(0, 1);
		GL.Vertex(pos + q * new Vector3(-baseSize, zOffset, baseSize));
		GL.TexCoord2(1, 1);
		GL.Vertex(pos + q * new Vector3(baseSize, zOffset, baseSize));
		GL.TexCoord2(1, 0);
		GL.Vertex(pos + q * new Vector3(baseSize, zOffset, -baseSize));
		GL.TexCoord2(0, 0);
		GL.Vertex(pos + q * new Vector3(-baseSize, zOffset, -baseSize));
	}

	// Draw a star
	static void DrawStar (Vector3 pos, float baseSize, float zOffset, float time)
	{
		// Vertices sit at the edge midpoints, which makes a diamond. The half-width breathes by up
		// to ±0.2, and the height follows pos.y.
		float noise = baseSize + 0.1f * (Mathf.Sin(time * 3.0f + pos.x - pos.z) + Mathf.Cos(time * 1.9234f - pos.x + pos.z));

		x0 = pos.x - noise;
		x1 = pos.x + noise;
		z0 = pos.z + noise;
		z1 = pos.z - noise;
		zOffset += pos.y;

		GL.TexCoord2(0, 1);
		GL.Vertex3(pos.x, zOffset, z0);
		GL.TexCoord2(1, 1);
		GL.Vertex3(x1, zOffset, pos.z);
		GL.TexCoord2(1, 0);
		GL.Vertex3(pos.x, zOffset, z1);
		GL.TexCoord2(0, 0);
		GL.Vertex3(x0, zOffset, pos.z);
	}
}
