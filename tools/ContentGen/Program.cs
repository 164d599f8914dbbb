// Usage: dotnet run --project tools/ContentGen -- <Content folder>
// The effect parameters and techniques are those the game sets and selects (see the README).
var content = args.Length > 0 ? args[0] : "005_SpaceMiner/Content";
// The world, view and projection matrix names shared by the 3-D effects. The "textured" shader
// specs below list them in the same order, and the vertex shader multiplies by them in that order.
const string WVP = "xWorld xView xProjection";
// Tags each space-separated name as a matrix parameter, e.g. "xWorld xView" becomes "xWorld:M
// xView:M".
string Mats(string m) => string.Join(" ", m.Split(' ').Select(n => n + ":M"));
// Writes content/name.xnb. Parameters are "name:kind" pairs separated by spaces, and techniques
// are names separated by spaces. The shader spec is "kind:matrices:texture", or just "sprite".
void Effect(string name, string pars, string techs, string shader) => Effects.Write(Path.Combine(content, name + ".xnb"), pars, techs, shader);

// The vertex shader uses a constant buffer of the three matrices, and the pixel shader samples
// xTexture. The other parameters are declared only so the game can set them.
Effect("Skyeffects", $"blendAmount:f {Mats(WVP)} xTexture:T time:f", "Sky", "textured:xWorld,xView,xProjection:xTexture");
// With one matrix and no texture named, the pixel shader writes vec4(0.0), so this effect draws
// nothing visible.
Effect("AtmosphereEffects", "WorldViewProj:M v3LightDir:v3 v3CameraPos:v3 v3InvWavelength:v3 fCameraHeight:f fCameraHeight2:f fInnerRadius:f fInnerRadius2:f fOuterRadius:f fOuterRadius2:f KrESun:f KmESun:f Kr4PI:f Km4PI:f g:f g2:f fScale:f fScaleDepth:f fScaleOverScaleDepth:f fSkydomeRadius:f numSamples:i samples:i",
    "Atmosphere", "none:WorldViewProj");
Effect("planeteffects", $"xTexture:T xTexture2:T LightDir:v3 {Mats(WVP)}", "Planet Ring", "textured:xWorld,xView,xProjection:xTexture");
Effect("Auroraeffects", $"{Mats(WVP)} xTexture:T blendAmount:f colorNoise:f wiggleNoise:f auroracolor1:v4 auroracolor2:v4 alphaAmount:f fTimer:f", "AuroraGlow", "textured:xWorld,xView,xProjection:xTexture");
// All seven techniques share the same single pass "P0" and the same shader pair. Only their names
// differ, matching what the game selects.
Effect("hudEffects", $"{Mats(WVP)} xTexture:T xTextureNorm:T xGlowThreshold:f xGlowColor:v4 LightDirection:v3 sineOffset:f sineFreq:f xTexture2:T doNoise:b minimalHud:b fNoiseAmount:f fTimer:f prAmount:f LightColor:v4 AmbientColor:v4",
    "Textured HudSphere StatusBar SineWave Trace TexturedGlow NormalMap", "textured:xWorld,xView,xProjection:xTexture");
// A "sprite" effect has no matrices, so it gets no vertex shader and no constant buffer. A
// SpriteTexture parameter is added for the texture SpriteBatch binds.
Effect("PostProcessEffects", "fNoiseAmount:f fTimer:f iSeed:i", "PostProcessNoise PostProcessWiggle", "sprite");
Effect("MinimapEffect", "Viewport:v2", "Technique1", "sprite");
Effect("RadiationBar", "value:f", "RadiationBar", "sprite");
Console.WriteLine("effects written to " + content);

// The XACT set: one cue per SoundType member (NULL_SND too) plus the music moods passed by name (GameEmotion).
const string Cues = "NULL_SND Accept ActionDenied Alien_BackgroundChit0 Alien_BiteAttack Alien_ResponseNoise1 Alien_ResponseNoise2 Alien_RoarBreath ambientEnvironment Blaster_LightA Blaster_LightB Blaster_StrongA Blaster_StrongB BlockCrack BotHum ButtonFilledItemClick_27Type ChargingButtonEyes CraftOk DeathStatic Decline DieButtonEyes DigUp DOORGEAR DOORGEARBLOCKEDEND DOORGEARBLOCKEDSTART EnergyEmpty_ish EquipWeapon FireCannon FireCannonImpact FireConNoTarget FixGun1 Foley_Metal FX_SCANNING gameScreenMusic GatherItem genericPain HudHealthbeat InventoryLoop IventoryBlockZoom JetpackBLASTER JetpackSTUTTER JETPACK_THRUST jumpPackCue LaserGunSound LayZaNoPowerSound LayZNoAmmoSound lowAirWaring MarkerOut Medipac Menu30 MenuBack MenuForward MenuMove MenuMoved MenuReject MenuShift miningPickaxeImpact Music NanotekRad NETWORK_HOST_STOPPED noAir NoBlast NoPowerBeep openInventory Ouch POWER_FIELD_ACTIVATING Primary radLevelWarning Recharge RotatedOxygen ScannerPositive SCORABLE_EVENT_SELECTED Secondary ShieldImpact Shoot Shot1 Shot2 Switch tabLeftOrRight TankRecharge TerminalTyping_13Type toggleFlashlight UI_Button UI_RadioBtnB Venator VenatorDeath VenatorGrowl VenatorIdle VENATOR_ACTIVE VENATOR_DESTROY VENATOR_SHOOT VENATOR_SPAWN veryLowAirWarning MorningTwilight Zenith Sunset Nadir Calm";
// The cue string is split on spaces into one cue name each, and the set is written under the
// content folder's Audio directory.
Xact.Write(Path.Combine(content, "Audio"), "Norrira", Cues.Split(' '));
Console.WriteLine("XACT set written to " + Path.Combine(content, "Audio"));
