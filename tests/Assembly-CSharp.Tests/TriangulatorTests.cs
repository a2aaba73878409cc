/*
 * Triangulates an L-shaped hexagon and checks the triangle count, that every triangle winds
 * clockwise, and that their areas sum to the polygon's area.
 */
using UnityEngine;
using Xunit;

public class TriangulatorTests
{
	[Fact]
	public void ClipsAConcavePolygonIntoClockwiseTrianglesCoveringIt()
	{
		Vector2[] lShape =
		{
			new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1),
			new Vector2(1, 1), new Vector2(1, 2), new Vector2(0, 2)
		};

		int[] indices = new Triangulator(lShape).Triangulate(false);

		// Six vertices give four triangles, so twelve indices.
		Assert.Equal(12, indices.Length);
		float covered = 0f;
		for (int i = 0; i < indices.Length; i += 3)
		{
			Vector2 a = lShape[indices[i]], b = lShape[indices[i + 1]], c = lShape[indices[i + 2]];
			float signedArea = ((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) * 0.5f;
			Assert.True(signedArea < 0f);
			covered -= signedArea;
		}
		// The L is a 2 by 2 square minus a 1 by 1 corner, so its area is 3.
		Assert.Equal(3f, covered, 4);
	}
}
