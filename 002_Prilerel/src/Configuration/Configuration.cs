// Prilerel.Configuration: imported by the game (ItemNames) but nothing of it is used, so it holds nothing.
namespace Prilerel.Configuration {
}
