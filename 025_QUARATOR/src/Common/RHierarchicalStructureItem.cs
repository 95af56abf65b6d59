using QUARATOR.Interfaces;

namespace QUARATOR.Common
{
}
