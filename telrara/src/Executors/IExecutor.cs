/*
 * Module that runs queries against its model for the operation codes it reports, and accepts an
 * int-to-int redirection table of query codes.
 */
using System.Collections.Generic;
using telrara.Model;
using telrara.Modules;

namespace telrara.Executors
{
    public interface IExecutor : ITelraraModule
    {
        IModel Model { get; set; }

        int[] getOperationCodes();
        void execute(IQuery query);
        void updateRedirectionQueryTable(Dictionary<int, int> redirectionQueryTable);
    }
}
