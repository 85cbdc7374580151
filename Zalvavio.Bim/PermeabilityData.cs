/*
 * Converts one JSON object into PermeabilityData. It reads the site area figures, an optional
 * permeable-area mesh of positions and indices, and an optional error list.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Zalvavio.Bim
{
    public class PermeabilityData
    {
        public double SiteTotalArea;
        public double SiteNonPermeableArea;
        public double SitePermeableArea;
        public double RainwaterCatchmentPercentage;
        public double RainwaterTankVolume;
        public List<Point3D> SitePermeableAreaGeometryPositions;
        public List<int> SitePermeableAreaGeometryIndices;
        public List<Error> Errors;

        public static PermeabilityData FromJson(string permeabilityDataJson)
        {
            PermeabilityData permeabilityData = new PermeabilityData();
            // Empty input or the literal text "null" yields an instance with zero areas and null
            // lists, not null.
            if (string.IsNullOrEmpty(permeabilityDataJson) || permeabilityDataJson == "null")
            {
                return permeabilityData;
            }

            JObject permeabilityJSON = JsonConvert.DeserializeObject<JObject>(permeabilityDataJson);
            // The empty instance created above is replaced here, so none of its values carry over.
            permeabilityData = new PermeabilityData
            {
                SiteTotalArea = permeabilityJSON.Value<double>("siteTotalArea"),
                SiteNonPermeableArea = permeabilityJSON.Value<double>("siteNonPermeableArea"),
                SitePermeableArea = permeabilityJSON.Value<double>("sitePermeableArea"),
                RainwaterCatchmentPercentage = permeabilityJSON.Value<double>("rainwaterCatchmentPercentage"),
                RainwaterTankVolume = permeabilityJSON.Value<double>("rainwaterTankVolume"),

            };

            JToken sitePermeableAreaGeometry = permeabilityJSON.SelectToken("sitePermeableAreaGeometry");
            // The mesh is read only when sitePermeableAreaGeometry exists. Both positions and
            // indices must then be present, because a missing key makes the foreach over a null
            // token throw NullReferenceException.
            if (sitePermeableAreaGeometry != null)
            {
                JToken positions = sitePermeableAreaGeometry.SelectToken("positions");
                permeabilityData.SitePermeableAreaGeometryPositions = new List<Point3D>();
                foreach (JToken position in positions)
                {
                    permeabilityData.SitePermeableAreaGeometryPositions.Add(new Point3D(
                        (double)position[0],
                        (double)position[1],
                        (double)position[2])
                        );
                }

                JToken indeces = sitePermeableAreaGeometry.SelectToken("indices");
                permeabilityData.SitePermeableAreaGeometryIndices = new List<int>();
                foreach (JToken index in indeces)
                {
                    // Indices are kept as a flat integer list in input order, without any check
                    // against the number of positions.
                    permeabilityData.SitePermeableAreaGeometryIndices.Add((int)index);
                }
            }

            // Error entries use the same [code, message] pairs as in FrontletData. Errors stays
            // null when the key is absent, and so do both mesh lists when no geometry was given.
            JToken errors = permeabilityJSON.SelectToken("errors");
            if (errors != null)
            {
                permeabilityData.Errors = new List<Error>();
                foreach (JToken error in errors)
                {
                    permeabilityData.Errors.Add(new Error { ErrorCode = (int)error[0], ErrorMessage = (string)error[1] });
                }
            }

            return permeabilityData;
        }
    }
}
