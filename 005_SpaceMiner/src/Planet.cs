/*
 * Renders a large, distant planet with a flat ring, using only static members shared by the whole
 * game. LoadContent must run once before Draw. It loads the sphere model, shader and textures,
 * caches the shader parameters, and then builds the noise texture and the ring mesh from them.
 * Draw sets the planet technique and a world matrix that spins the sphere with the in-game hour.
 * It then switches to the ring technique and draws the ring fan with the world, view and
 * projection values that the planet loop left in the effect.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.GameObjects;
using Prilerel.Network;

namespace SpaceMiner
{
	class Planet
	{
		/// <summary>
		/// Number of rim vertices and of fan triangles; the vertex array holds one more for the
		/// centre.
		/// </summary>
		private static int ringPoints = 40;

		public static Model ms_planet;
		public static Matrix[] ms_planetTransforms;
		public static VertexPositionNormalTexture[] _ringVerts;
		public static short[] _ringIndices;
		public static GraphicsDevice m_graphicsDevice;
		public static Effect m_planetEffect;
		public static EffectParameter m_bandTexture;
		public static EffectParameter m_noiseTexture;
		public static EffectParameter m_lightDir;
		private static Texture2D bandLookup;
		private static Texture2D ringLookup;
		private static Texture2D noiseImage;
		private static float Scale = 750f;

		public static void LoadContent(GraphicsDevice graphicsDevice, ContentManager content)
		{
			ms_planet = content.Load<Model>(@"SkySphere\sphere");
			ms_planetTransforms = new Matrix[ms_planet.Bones.Count];
			ms_planet.CopyAbsoluteBoneTransformsTo(ms_planetTransforms);
			m_planetEffect = content.Load<Effect>("planeteffects");
			bandLookup = content.Load<Texture2D>(@"SkySphere\JupiterTextureLarge");
			ringLookup = content.Load<Texture2D>(@"SkySphere\ringTexture");
			EffectParameterCollection parameters = m_planetEffect.Parameters;
			m_bandTexture = parameters["xTexture"];
			m_noiseTexture = parameters["xTexture2"];
			m_lightDir = parameters["LightDir"];
			m_graphicsDevice = graphicsDevice;
			// Order matters here: m_graphicsDevice and m_noiseTexture are assigned above, and
			// CreateStaticNoise uses both.
			CreateStaticNoise();
			BuildRing();
		}

		private static void BuildRing()
		{
			double segmentLength = ((2.0f * (float)Math.PI) / ((float)ringPoints));

			//build out ring
			_ringVerts = new VertexPositionNormalTexture[ringPoints + 1];
			// Vertex 0 is the fan centre at the origin, with texture coordinate (1,1), while every
			// rim vertex gets (0,0).
			_ringVerts[0] = new VertexPositionNormalTexture(Vector3.Zero, Vector3.Up, new Vector2(1));

			// Rim vertices 1..40 lie on a radius-2 circle in the XZ plane; e.g. i=10 gives angle
			// π/2, so the vertex is (2, 0, 0). Rounding to 4 places turns values such as sin(2π)
			// into exactly 0, so vertex 40 lands on (0, 0, -2).
			for (int i = 1; i <= ringPoints; ++i)
				_ringVerts[i] = new VertexPositionNormalTexture(new Vector3((float)Math.Round(Math.Sin(segmentLength * (double)i), 4) * 2, 0, -1 * (float)Math.Round(Math.Cos(segmentLength * (double)i), 4) * 2), Vector3.Up, new Vector2(0));

			_ringIndices = new short[ringPoints * 3];
			// Triangle i is (0, i+1, i+2). For the last one, i=39, the third index would be 41,
			// one past the vertex array, and the step after the loop replaces it with 1 so the fan
			// closes as (0, 40, 1).
			for (int i = 0; i < ringPoints; ++i)
			{
				_ringIndices[(i * 3)] = 0;
				_ringIndices[(i * 3) + 1] = (short)(i + 1);
				_ringIndices[(i * 3) + 2] = (short)(i + 2);
			}

			//close out the ring point
			_ringIndices[(ringPoints * 3) - 1] = 1;
		}

		private static void CreateStaticNoise()
		{
			const int size = 128;
			Random random = new Random();
			Color[] colorArray = new Color[(size * size)];

			for (int y = 0; y < size; y++)
			{
				for (int x = 0; x < size; x++)
				{
					// Each texel gets a random red value from 0.000 to 0.999 in steps of 0.001.
					// The generator is unseeded, so the pattern differs on each run.
					colorArray[x + (y * size)] = new Color(new Vector3(((float)random.Next(1000)) / 1000.0f, 0.0f, 0.0f));
				}
			}

			//we have to fake tiling on the z-axis for this to work
			for (int i = 0; i < size; ++i)
			{
				// Copies the last row into row 0, so the top and bottom edges match.
				colorArray[i] = colorArray[i + ((size - 1) * size)];
			}

			for (int i = 0; i < size; ++i)
			{
				// Likewise copies column 127 into column 0, so the left and right edges match.
				colorArray[i * size] = colorArray[(size - 1) + (i * size)];
			}

			// No mipmaps. The texture is bound to xTexture2 once, here, and Draw never rebinds it.
			noiseImage = new Texture2D(m_graphicsDevice, size, size, false, SurfaceFormat.Color);
			noiseImage.SetData(colorArray);
			m_noiseTexture.SetValue(noiseImage);
		}

		public static void Draw(PlayerController player, float hour)
		{
			//just draw this before the rest of everything

			//draw the planet

			m_graphicsDevice.BlendState = BlendState.NonPremultiplied;
			m_graphicsDevice.DepthStencilState = DepthStencilState.Default;
			m_planetEffect.CurrentTechnique = m_planetEffect.Techniques["Planet"];
			m_lightDir.SetValue(GameWorld.GAMEWORLD.LightDir);
			m_bandTexture.SetValue(bandLookup);

			foreach (ModelMesh mesh in ms_planet.Meshes)
			{
				//This is where the mesh orientation is set
				foreach (ModelMeshPart part in mesh.MeshParts)
				{
					part.Effect = m_planetEffect;
					// Applied left to right: scale by 750, then spin about Y by hour/24·8π (hour 6
					// gives 2π, one full turn, so four turns per 24 hours). Next come two fixed
					// tilts, the mesh's bone transform, and placement at (0, 400, -1600).
					m_planetEffect.Parameters["xWorld"].SetValue(Matrix.CreateScale(Scale) * Matrix.CreateRotationY((hour / 24f) * (MathHelper.Pi * 8)) * Matrix.CreateRotationX(-0.3f) * Matrix.CreateRotationY(1.6f) * ms_planetTransforms[mesh.ParentBone.Index] * Matrix.CreateTranslation(new Vector3(0, 400, -1600)));
					m_planetEffect.Parameters["xView"].SetValue(player.Camera.viewMatrix);
					m_planetEffect.Parameters["xProjection"].SetValue(player.Camera.projectionMatrix);
				}
				//Draw the mesh, using the effects set above.
				mesh.Draw();
			}

			//draw the ring

			m_planetEffect.CurrentTechnique = m_planetEffect.Techniques["Ring"];
			// The ring reuses the band texture slot for the ring image. It keeps the xWorld, xView
			// and xProjection values last set in the mesh loop.
			m_bandTexture.SetValue(ringLookup);

			foreach (EffectPass effectPass in m_planetEffect.CurrentTechnique.Passes)
			{
				effectPass.Apply();
				// Draws 40 triangles over 41 vertices straight from the arrays built in BuildRing.
				m_graphicsDevice.DrawUserIndexedPrimitives<VertexPositionNormalTexture>(PrimitiveType.TriangleList, _ringVerts, 0, ringPoints + 1, _ringIndices, 0, ringPoints);
			}
		}
	}
}
