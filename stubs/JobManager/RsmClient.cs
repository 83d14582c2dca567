// Stand-in for the remote solve manager's client library (Melmedex.Rsm.Client.*): job ids and
// their XML form, <JobIds><JobId>id</JobId>...</JobIds>.
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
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
            return new Interaction();
        }

        class Interaction : IInteraction
        {
            public IPersistableId ParseId(string id)
            {
                return new PersistableId(id);
            }
        }

        /// <summary>A job id; ToString gives the id.</summary>
        class PersistableId : IPersistableId
        {
            readonly string id;

            public PersistableId(string id)
            {
                this.id = id;
            }

            public override string ToString()
            {
                return id;
            }
        }
    }
}

namespace Melmedex.Rsm.Client.Unmanaged
{
    public static class UnmanagedCompatibilityUtilities
    {
        public static string CreateSerializedUnmanagedJobId(ReadOnlyCollection<IPersistableId> ids)
        {
            return new XElement("JobIds", ids.Select(id => new XElement("JobId", id.ToString()))).ToString();
        }

        public static ReadOnlyCollection<string> ExtractPersistableIds(string xml)
        {
            return XElement.Parse(xml).Elements("JobId").Select(e => e.Value).ToList().AsReadOnly();
        }
    }
}
