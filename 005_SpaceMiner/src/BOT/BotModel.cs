/*
 * Draws every bot in a BotContainer with the shared "BOT" model, then draws a glow cube over each
 * voxel a bot is targeting. The static colour vectors and the lazily built glow cube are shared by
 * all calls. The centre and crack alphas are rewritten from each bot's progress fraction just
 * before its glow is drawn.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using Prilerel.Ui.Common.Screens;
using Prilerel;
using Prilerel.Network;
using static Prilerel.Network.PrilerelNetworkHandler;
using Prilerel.Primitive;

using Prilerel.World;
using Prilerel.Chunker;
using Prilerel.Chunker.GPU;
using Prilerel.Chunker.CPU;
using Prilerel.Chunker.MultiThreaded;
using SpaceMiner.EffectVoxMap;
using SpaceMiner.GameObjects;

namespace SpaceMiner.BOT
{
  public class BotModel
  {
    public BotModel()
    {

    }

    static GlowCube _gcube = null;
    static Vector4 _edgeGlowColor = new Vector4(0.9f, 0.1f, 0.1f, 1f);
    static Vector4 _centerGlowColor = new Vector4(0.9f, 0.5f, 0.1f, 1f);
    static Vector4 _crackColor = new Vector4(1f, 1f, 0f, 1f);
    static Vector3 _glowFaceAll = new Vector3(2f, 0f, 0f);
    public static void RenderBots(Matrix mView, Matrix mProjection,
                                  BotContainer bots, Vector3 cameraPosition, GameTime gameTime)
    {
      // Looked up once per call and reused for every bot.
      Prilerel.Primitive.BaseModel model = Prilerel.Primitive.BaseModel.GetModel("BOT");

      Vector3 adjust = new Vector3(.5f, .5f, .5f);
      for (int i = 0; i < bots.BotCount; i++)
      {
        Bot bot = bots.GetBot(i);

        // Scale, then Y rotation, then translation, so the model turns about its own origin.
        // Subtracting the camera position makes the world matrix camera-relative. The half-unit
        // adjust shifts the model on all three axes.
        Matrix finalScale = Matrix.CreateScale(model.ScaleNorm / 2f)
                            * Matrix.CreateRotationY(bot.rotation)
                            * Matrix.CreateTranslation(bot.Position - cameraPosition + adjust);

        model.Render(mView, mProjection, finalScale);
      }

      // Created on first use, since it needs the screen manager's graphics device, and then kept
      // for later frames.
      if (_gcube == null)
        _gcube = new GlowCube(Prilerel.GlobalHelpers.screenManager.GraphicsDevice);

      for (int i = 0; i < bots.BotCount; i++)
      {
        Bot bot = bots.GetBot(i);
        // Bots with no target voxel get no glow.
        if (!bot.targetVoxel.HasValue)
          continue;

        float fraction = bot.derexFraction;
        _gcube.Position = bot.targetVoxel.Value.asVector3();
        // For example, a fraction of 0.5 gives a centre alpha of 0.375 and a crack alpha of 0.125.
        // Cracks stay invisible until the fraction passes 0.25.
        _centerGlowColor.W = Math.Max(0f, fraction - 0f) * .75f;
        _crackColor.W = Math.Max(0f, fraction - .25f) * .5f;

        EffectsHelper.RenderGlowCube(mView, mProjection, cameraPosition, _gcube,
                                     1.02f, _glowFaceAll,
                                     Vector4.Zero, _edgeGlowColor, _centerGlowColor, _crackColor);
      }
    }
  }
}
