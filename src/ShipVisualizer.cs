/*
 * After the camera renders, draws every ship in hyperspace as a flat textured quad on the XZ
 * plane, in one GL.QUADS batch with one material.
 */
using UnityEngine;

public class ShipVisualizer : MonoBehaviour
{
	const float mShipSize = 0.15f;
	public Material material;

	static float x0, x1, z0, z1;

	void DrawQuad (float x, float z, float size)
	{
		x0 = x - size;
		x1 = x + size;
		z0 = z + size;
		z1 = z - size;
		GL.TexCoord2(0f, 1f);
		GL.Vertex3(x0, 0f, z0);
		GL.TexCoord2(1f, 1f);
		GL.Vertex3(x1, 0f, z0);
		GL.TexCoord2(1f, 0f);
		GL.Vertex3(x1, 0f, z1);
		GL.TexCoord2(0f, 0f);
		GL.Vertex3(x0, 0f, z1);
	}

	void OnPostRender ()
	{
		uint faction = 0;
		Color cachedColor = Color.white;
		uint pfID = (GameFaction.playerControlled != null) ? GameFaction.playerControlled.uid : 0;
		bool multiUser = (GameManager.gameType == GameManager.GameType.Hotseat);

		material.SetPass(0);

		GL.Begin(GL.QUADS);

		for (int i = 0; i < Hyperspace.ships.size; ++i)
		{
			var sh = Hyperspace.ships[i];

			uint fc = sh.factionID;

			// The color is looked up only when the faction differs from the previous ship's, so
			// consecutive ships of one faction share a lookup.
			if (faction != fc)
			{
				faction = fc;
				cachedColor = GameFaction.GetByID(fc).color;
			}

			float factor = (Time.time - sh.startTime) / sh.travelTime;
			// Hotseat games and the player's own ships are fully opaque; other ships fade between
			// the endpoints' playerShipAlpha values, scaled by faction alpha.
			float alpha = multiUser || sh.factionID == pfID ? 1f :
				Mathf.Lerp(sh.from.playerShipAlpha, sh.to.playerShipAlpha, factor) * sh.faction.alpha;

			if (alpha > 0.01f)
			{
				cachedColor.a = alpha;
				GL.Color(cachedColor);
				Vector3 pos = Vector3.Lerp(sh.from.position, sh.to.position, factor);

				// Half-size is 0.45 above size 10; otherwise it grows from 0.15 to 0.30 as size
				// goes from 0 to 4, so size 2 gives 0.225.
				float size = sh.size > 10f ? mShipSize * 3f : Mathf.Lerp(mShipSize, mShipSize * 2f, Mathf.Clamp01(sh.size / 4f));
				DrawQuad(pos.x, pos.z, size);
			}
		}
		GL.End();
	}
}
