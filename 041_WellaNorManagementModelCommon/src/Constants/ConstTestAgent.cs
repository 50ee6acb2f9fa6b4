/*
 * Exposes the fixed set of interface type names that test agents support, as a read-only
 * collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WellaNor.ManagementModel.Common.Constants
{
    public class ConstTestAgent
    {
        //Test agents supported interface types
        public static ReadOnlyCollection<string> SupportedInterfaceTypes
        {
            get
            {
                // Each get builds a new list and wrapper, so callers never share one instance and
                // cannot change the set.
                return new ReadOnlyCollection<string>(new List<string>
                                                          {
                                                              "CitrixXen",
                                                              "HyperV",
                                                              "vSphere"
                                                          });
            }
        }
    }
}
