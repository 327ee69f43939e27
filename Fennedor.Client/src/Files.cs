using ServiceStack;

namespace Fennedor.Client
{
}
