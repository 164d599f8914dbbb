// Prilerel.Factories: imported by the game (Player) but nothing of it is used, so it holds nothing.
namespace Prilerel.Factories {
}
