using System.Globalization;
using System.Linq;
using EvteTo.vSphere;

namespace WellaNor.EvteToModel
{
    /// <summary>Reads the outcome of a storage DRS placement query.</summary>
    public static class SDRSRecommendationHelper
    {
        /// <summary>
        /// The reason no placement was recommended, or null when there is a recommendation.
        /// </summary>
        public static string GetPlacementError(StoragePlacementResult placementResult, string machineName, string placementType)
        {
            if (placementResult != null && placementResult.recommendations != null && placementResult.recommendations.Length > 0)
            {
                return null;
            }

            var reason = placementResult != null && placementResult.drsFault != null
                ? placementResult.drsFault.localizedMessage
                : "no datastore was recommended";
            return string.Format(CultureInfo.InvariantCulture, "Storage DRS could not place machine {0} ({1}): {2}", machineName, placementType, reason);
        }

        /// <summary>The keys of the recommendations, best rated first.</summary>
        public static string[] GetRecommendations(StoragePlacementResult placementResult)
        {
            return placementResult.recommendations.OrderByDescending(r => r.rating).Select(r => r.key).Take(1).ToArray();
        }
    }
}
