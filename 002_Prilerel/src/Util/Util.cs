// Prilerel.Util: imported by the game (NestSwarmerMob, Repeater) but nothing of it is used, so it holds nothing.
namespace Prilerel.Util {
}
