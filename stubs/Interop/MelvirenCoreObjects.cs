// Stand-in for the host's core COM interfaces (Melmedex.Common.Interop.MelvirenCoreObjects):
// the called members only.
namespace Melmedex.Common.Interop.MelvirenCoreObjects
{
    public interface IMelvirenEnumerator
    {
        bool MoveNext();
        object Current { get; }
    }

    public interface IMelvirenEnumerable
    {
        IMelvirenEnumerator GetEnumerator();
    }

    public interface IMelvirenBSTRColl
    {
        uint Count { get; }
        /// <summary>1-based.</summary>
        object this[uint index] { get; }
    }

    public interface IMelvirenTransform
    {
        /// <summary>Row 0-2, column 0-3 of the 3x4 matrix; column 3 is the translation.</summary>
        double get_At(int row, int col);
    }
}
