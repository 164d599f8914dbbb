// Prilerel.Graphics: imported by the game (BotScript) but nothing of it is used, so it holds nothing.
namespace Prilerel.Graphics {
}
