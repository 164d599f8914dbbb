// Prilerel.Helpers: imported by the game (GameWorld, Player, the tools and weapons, DoorFrame) but nothing of it is used (RayTarget and DirectionCodeDecoder are in Prilerel.Primitive), so it holds nothing.
namespace Prilerel.Helpers {
}
