/*
 * Loads each game mesh at startup and registers it with BaseModel.AddModel under a string key.
 * Every entry follows the same steps: create a model, load it with an asset path, a blend state
 * and the default depth state, usually remap it, then add it under its key. The shared effects are
 * loaded before any model, so LoadContent needs a ready graphics device and content manager.
 */
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Primitive;
using Prilerel.Primitive.Animated;
using Microsoft.Xna.Framework.Content;

namespace SpaceMiner
{
    /// <summary>
    /// Contains all models utilized during the game, for better memory management.
    /// </summary>
    public class GameModels
    {
        /// <summary>
        /// Premultiplied-alpha blending: colour and alpha both become source + destination × (1 −
        /// source alpha), with the source taken as is. A source colour 0.5 at alpha 0.5 over a
        /// destination of 1.0 gives 0.5 + 1.0 × 0.5 = 1.0. BlendState.NonPremultiplied would first
        /// scale the source by its alpha and give 0.25 + 0.5 = 0.75, so textures drawn with this
        /// state need their colours already multiplied by alpha.
        /// </summary>
        static BlendState BlendPreMult = new BlendState
        {
            ColorSourceBlend = Blend.One,
            ColorDestinationBlend = Blend.InverseSourceAlpha,
            ColorBlendFunction = BlendFunction.Add,
            AlphaSourceBlend = Blend.One,
            AlphaDestinationBlend = Blend.InverseSourceAlpha,
            AlphaBlendFunction = BlendFunction.Add 
        };

        /// <summary>
        /// Models are loaded one after another with no error handling. An exception from any load
        /// stops every model after it from being registered.
        /// </summary>
        public static void LoadContent(GraphicsDevice graphicsDevice, ContentManager content)
        {
            BaseModel.LoadEffects(content);
            BaseModel model;

            // The one local is reused. Each block assigns a fresh instance, so a model already
            // passed to AddModel is not touched again.
            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, "Objects\\Plasma Cannon\\plasma cannon", BlendState.NonPremultiplied, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("PLASMA_CANNON", model);

            model = new BaseModel();
            // The pistol is the only weapon loaded with the premultiplied blend state. The other
            // weapons use BlendState.NonPremultiplied.
            model.LoadContent(graphicsDevice, content, "Objects\\Pistol\\light-pistol_mesh", BlendPreMult, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("WEAPON_PISTOL", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, "Objects\\SniperRifle\\sniper-rifle_mesh", BlendState.NonPremultiplied, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("WEAPON_SNIPER_RIFLE", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, "Objects\\MachineGun\\machine-gun_mesh", BlendState.NonPremultiplied, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("WEAPON_MACHINE_GUN", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, "Objects\\RocketLauncher\\rocket-launcher_mesh", BlendState.NonPremultiplied, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("WEAPON_ROCKET_LAUNCHER", model);

            // VENATOR is the only AnimatedModel here. It is stored through the BaseModel variable
            // and prepared with remapSkinnedModel instead of remapModel.
            model = new AnimatedModel();
            model.LoadContent(graphicsDevice, content, "Objects\\Aliens\\Alien1\\alien_anim_XNA_FBX", BlendState.NonPremultiplied, DepthStencilState.Default);
            model.remapSkinnedModel();
            BaseModel.AddModel("VENATOR", model);

            // NESTSWARMER, BOT, LIGHT_DISK and CONTAINMENT are registered straight after loading,
            // with no remap call.
            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, "Objects\\Aliens\\NestSwarmer\\horror_lod", BlendState.NonPremultiplied, DepthStencilState.Default);
            BaseModel.AddModel("NESTSWARMER", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, "Objects\\Suit\\space_full", BlendPreMult, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("NETWORKPLAYERS", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, "Objects\\Bot\\Bot_x", BlendPreMult, DepthStencilState.Default);
            BaseModel.AddModel("BOT", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, "Objects\\Light\\Light1", BlendPreMult, DepthStencilState.Default);
            BaseModel.AddModel("LIGHT_DISK", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, "Objects\\altSolar\\altSolar_x", BlendState.NonPremultiplied, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("SOLAR_PANEL", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, "Objects\\Core\\Core", BlendState.NonPremultiplied, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("CORE", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, "Objects\\ContainmentUnit\\ContainmentUnit", BlendPreMult, DepthStencilState.Default);
            BaseModel.AddModel("CONTAINMENT", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, "Objects\\Centriforge\\Plasma_Genorator", BlendPreMult, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("CENTRIFORGE", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, "Objects\\altRelay\\Relay", BlendState.NonPremultiplied, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("RELAY", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, "Objects\\newAntiGrav\\space_port", BlendPreMult, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("GRAVPAD", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, "Objects\\Crate\\box", BlendPreMult, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("CRATE", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, "Objects\\Flare\\Flare", BlendPreMult, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("FLARE", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, "Objects\\Cryobed\\cryo simplified", BlendPreMult, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("CRYOBED", model);

            // The water pump mesh is registered under the key SWITCH, not under a name taken from
            // its asset path.
            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, "Objects\\Water Pump\\Water Pump", BlendPreMult, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("SWITCH", model);
        }
    }
}
