/*
 * The data contract the module uses to load and save project data as DataSets. LoadData takes
 * parallel arrays of items, project ids and parameters, one entry per item.
 */
using System;
using System.Data;

namespace HostServices
{
    public interface IHostServices
    {
        DataSet LoadData(Guid operationId, DataSet dataSet, DataItem[] items, string[] projGids, object[] prms,
            ObjectUseMode useMode = ObjectUseMode.fmView, object context = null);

        void SaveData(Guid operationId, DataSet dataSet, object[] contents = null, string[] projGids = null,
            object[] prms = null, bool lockMod = false, bool refresh = false);
    }
}
