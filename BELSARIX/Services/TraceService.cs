/*
 * Writes every trace message to the console with a fixed prefix. Outside production it also keeps
 * each message in memory, exposed through DebugMessages.
 */
using System;
using System.Collections.Generic;

namespace BELSARIX.Services
{
    public class TraceService : ITraceService
    {
        List<string> _messages; 
        string _environment;
        public TraceService(string environment)       
        {
            _environment = environment;
            _messages = new List<string>();
        }

        /// <summary>
        /// Exposes the live list itself, so callers see messages added later.
        /// </summary>
        public IList<string> DebugMessages => _messages; 

        public void Trace(string message)
        {
            Console.WriteLine("GVMT: " + message); 

            if (!IsProduction)
                _messages.Add(message);
        }

        /// <summary>
        /// Production is an exact, case-sensitive match of the environment string passed to the
        /// constructor.
        /// </summary>
        bool IsProduction => _environment == Config.PRODUCTION;
    }
}
