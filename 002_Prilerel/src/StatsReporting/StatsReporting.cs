// Prilerel.StatsReporting: the engine's reporting of player statistics to a platform service. There is no such
// service on the PC, so the namespace holds nothing; the game imports it (GameWorld) and keeps its stats in
// PlayerLogger and the save files.
namespace Prilerel.StatsReporting {
}
