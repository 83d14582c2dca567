// Stand-in for the remote solve manager's client library (Melmedex.Rsm.Client.*): job ids and
// their XML form.
using System;
using System.Collections.ObjectModel;
using Melmedex.Rsm.Client.Core.Data.Runtime;

namespace Melmedex.Rsm.Client.Core.Data.Runtime
{
    public interface IPersistableId
    {
    }
}

namespace Melmedex.Rsm.Client.Core
{
    /// <summary>Parses job ids into persistable ids.</summary>
    public interface IInteraction
    {
        IPersistableId ParseId(string id);
    }

    public static class InteractionFactory
    {
        public static IInteraction CreateAuto()
        {
            throw new NotSupportedException("[jobs] is not resolved yet");
        }
    }
}

namespace Melmedex.Rsm.Client.Unmanaged
{
    public static class UnmanagedCompatibilityUtilities
    {
        public static string CreateSerializedUnmanagedJobId(ReadOnlyCollection<IPersistableId> ids)
        {
            throw new NotSupportedException("[jobs] is not resolved yet");
        }

        public static ReadOnlyCollection<string> ExtractPersistableIds(string xml)
        {
            throw new NotSupportedException("[jobs] is not resolved yet");
        }
    }
}
