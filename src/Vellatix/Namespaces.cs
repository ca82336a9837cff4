// Namespaces that PhotonUtils imports; they hold no types the scripts use.
namespace Vellatix.Data
{
}

namespace Vellatix.Localization
{
}
