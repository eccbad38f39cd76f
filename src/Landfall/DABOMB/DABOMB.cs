// The bomb mode's namespace. DABOMBTAG, RigidBodyIndex and ServerCommander import it; none of
// the types they use is missing, so it holds no type yet.
namespace Landfall.DABOMB
{
}
