using System.Collections.Generic;
using Xbim.Common;
using Xbim.Presentation;
using static Xbim.Presentation.DrawingControlGlobalCaches;

namespace XbimXplorer.Controls
{
    /// <summary>
    /// The custom argument of the storey tree: the working storeys and the parking data of the
    /// drawing control's cache.
    /// </summary>
    public class IfcTreeStoreyParkingArgs
    {
        public ParkingData ParkingData;
        public Dictionary<IPersistEntity, StoreyDataItem> StoreyData;
    }
}
