/*
 * Collects instance IDs registered for shutdown in a list.
 */
using System.Collections.Generic;

namespace PdfManagerLib
{
    partial class DLL
    {
        List<int> shutDownList;

        public void RegisterForShutdown(int instanceID)
        {
            // No duplicate check, so repeated IDs are stored again.
            shutDownList.Add(instanceID);
        }
    }
}
