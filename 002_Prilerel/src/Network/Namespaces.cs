// Namespaces that game files import but take no type from. Declaring them lets those using lines stand.
namespace Prilerel.Network.Info {
}

namespace Prilerel.Network.XNA {
}

namespace Prilerel.Networking.NetworkMessages {
}

namespace Prilerel.Messaging {
}
