using System;
using System.Collections.Generic;

namespace eIDSigner.Shared.Protocol
{
    /// <summary>
    /// The message classes that Unmarshaller may produce.
    /// </summary>
    public interface IProtocolMessageCatalog
    {
        IEnumerable<Type> GetCatalogClasses();
    }
}
