/*
 * Orders controllers of any VirtualController subtype by ascending bus number, so sorting puts bus
 * 0 before buses 1, 2 and 3.
 */
using System.Collections.Generic;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VirtualControllerComparer<TVirtualController> : IComparer<TVirtualController>
        where TVirtualController : VirtualController
    {
        public int Compare(TVirtualController x, TVirtualController y)
        {
            return x.busNumber.CompareTo(y.busNumber);
        }
    }
}
