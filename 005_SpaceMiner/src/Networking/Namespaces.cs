// Namespaces that game files import but take no type from. Declaring them lets those using lines stand.
namespace SpaceMiner.Network
{
}

namespace SpaceMiner.Networking.Framework
{
}

namespace SpaceMiner.Networking.Abstract
{
}
