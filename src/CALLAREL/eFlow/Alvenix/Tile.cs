/*
 * Before collections are put, stamps each available collection with the named user tag "IDOT" set
 * to the current user name. It then calls the base handler with the same bCanPut flag.
 */
using System;
using System.Security.Authentication;
using TiS.Core.eFlowAPI;

using TiS.Core.eFlowAPI.Events;


namespace CALLAREL.eFlow.Alvenix
{
    public class Tile : EventsAdapterTile
    {
        public override void OnPrePutCollections(ITisClientServicesModule oCSM, ref bool bCanPut)
        {
            foreach (TisCollectionData Col in oCSM.Dynamic.AvailableCollections)
            {
                Col.set_NamedUserTags("IDOT", Environment.UserName);
            }
            base.OnPrePutCollections(oCSM, ref bCanPut);
        }
    }
}
