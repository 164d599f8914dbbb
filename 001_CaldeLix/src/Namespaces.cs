// Namespaces that files import but take no type from. Declaring them lets those using lines stand.
namespace CaldeLix.Particles
{
}

namespace CaldeLix.Audio
{
}

namespace CaldeLix.WorldSpace
{
}

namespace CaldeLix.WorldModel.Helpers
{
}

namespace CaldeLix.WorldModel.MenuSystem
{
}
