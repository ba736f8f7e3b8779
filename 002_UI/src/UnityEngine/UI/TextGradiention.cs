/*
 * UI mesh effect that recolors text vertices between a bottom and a top color. ModifyMesh returns
 * early while the component is inactive and otherwise hands the VertexHelper to ModifyVertices,
 * which walks the vertices in groups of four.
 */
namespace UnityEngine.UI
{
	[AddComponentMenu ("UI/Effects/Custom/TextGradiention", 14)]
	public class TextGradiention : BaseMeshEffect
	{
		/// <summary>
		/// Added to each vertex's blend before Lerp. Color32.Lerp clamps, so an Offset of 0.5
		/// leaves top vertices at TopColor and turns bottom ones halfway.
		/// </summary>
		[SerializeField]
		[Range (-1.5f, 1.5f)]
		public float Offset = 0;

		[SerializeField]
		private Color32 TopColor = Color.white;

		[SerializeField]
		private Color32 BottomColor = Color.black;

		protected TextGradiention()
		{}

		public void SetTopColor (Color setColor)
		{
			TopColor = setColor;
		}

		public Color GetTopColor ()
		{
			return TopColor;
		}

		public void SetBottomColor (Color setColor)
		{
			BottomColor = setColor;
		}

		public Color GetBottomColor ()
		{
			return BottomColor;
		}

		private void ModifyVertices (VertexHelper vh)
		{
			UIVertex vert = new UIVertex ();

			float blend = 0;

			int count = 0;
			for (var i = 0; i < vh.currentVertCount; ++i) {
				
				vh.PopulateUIVertex (ref vert, i);

				// In each group of four, the first two vertices get blend 1 (TopColor) and the
				// last two get blend 0; for example, vertices 0, 1, 4, 5 are top and 2, 3, 6, 7
				// are bottom.
				if (count == 0 || count == 1) {
					blend = 1;
				} else {
					blend = 0;
				}

				count += 1;
				// Resetting count at 4 keeps the pattern aligned to each group.
				if (count >= 4) {
					count = 0;
				}

				vert.color = Color32.Lerp (BottomColor, TopColor, blend + Offset);
				// vert is a local copy, so the new color only reaches the mesh through
				// SetUIVertex.
				vh.SetUIVertex (vert, i);
			}
		}

		public override void ModifyMesh (VertexHelper vh)
		{
			if (!IsActive ()) {
				return;
			}
			ModifyVertices (vh);
		}
	}
}
