// Stand-in for the host's part manager COM interfaces (Melmedex.Common.Interop.DSPartMgr).
using Melmedex.Common.Interop.MelvirenCoreObjects;

namespace Melmedex.Common.Interop.DSPartMgr
{
    public interface IPmPart
    {
        IMelvirenTransform Transform { get; }
    }

    public interface IPmPartMgr
    {
        IPmPart get_PartById(uint partId);
    }
}
