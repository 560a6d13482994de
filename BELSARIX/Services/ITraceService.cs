/*
 * Collects trace messages, readable back through DebugMessages.
 */
using System.Collections.Generic;

namespace BELSARIX.Services
{
    public interface ITraceService
    {
        IList<string> DebugMessages { get; }
        void Trace(string message);
    }
}
