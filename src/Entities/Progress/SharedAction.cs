/*
 * Names the auxiliary step kinds used for progress: batches, pre- and post-scripts, network source
 * mapping, VSS service and snapshot steps, and unzipping or deleting files and folders. None means
 * no step is running.
 */
using System;
using DalnoVan.Reflection.Serialization;
using DalnoVan.Entities.Logging.Groups;

namespace DalnoVan.Entities.Progress
{
    [Serializable]
    public enum SharedAction
    {
        None,
        Batch,
        BatchRestore,
        ShadowCopy,
        PreScript,
        PostScript,
        MapNetworkSource,
        UnmapNetworkSource,
        VssServiceStart,
        VssSnapshotCreate,
        VssSnapshotDelete,
        RepatchingResource,
        UnzippingFile,
        DeletingFolder,
        DeletingFile,
    }
}
