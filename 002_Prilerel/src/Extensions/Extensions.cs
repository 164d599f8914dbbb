// Prilerel.Extensions: imported by the game (GameWorld) but nothing of it is used (the extension methods are in Prilerel), so it holds nothing.
namespace Prilerel.Extensions {
}
