// Stand-in for the host's tabular data interfaces (Melviren.TabularData) of the material library.
namespace Melviren.TabularData
{
    public interface ISheetInfo
    {
        string Name { get; }
    }

    public interface ISheet
    {
    }

    public interface ISheetInfoIter
    {
        bool MoveNext();
        ISheetInfo Current { get; }
    }

    public interface IVariableInfo
    {
        string Name { get; }
    }

    public interface IVariableInfoIter
    {
        bool MoveNext();
        IVariableInfo Current { get; }
    }

    public interface IVariableDataIter
    {
        bool MoveNext();
        object Current { get; }
    }

    public interface ITabularData
    {
        ISheetInfoIter GetSheetInfoIter();
        IVariableInfoIter GetVariableInfoIter(ISheetInfo sheet);
        IVariableDataIter GetVariableDataIter(ISheetInfo sheet, IVariableInfo variable);
    }
}
